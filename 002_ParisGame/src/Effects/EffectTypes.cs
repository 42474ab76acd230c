/*
 * Motion trail and weather types: a trail filter supplies a shader, its data and a color for each
 * trail item from its index and the item count, and MotionTrailItem keeps one snapshot of sprite
 * position, animation frame, flip and rotation.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Shaders;

namespace Paris.Game.Effects
{
    public interface IMotionTrailFilter
    {
        IShader Shader { get; }
        IShaderData ShaderData { get; }
        Color GetColor(MotionTrail trail, int index, int count);
        void UpdateShader(Renderer renderer, MotionTrail trail, int index, int count);
    }

    public struct MotionTrailItem
    {
        public bool Visible;
        public Vector2 Position2D;
        public int AnimationID;
        public int FrameID;
        public bool HorizontalFlipped;
        public float Rotation;
    }

    public enum WeatherTypes
    {
        Rain = 0,
        Snow = 1,
        Count = 2,
    }
}
