// Stand-in for the game's engine, which is not part of this code.
// An animation set: animations by name, their frames with durations, boxes and anchors, and the
// textures they are cut from (no art exists: each texture is a blank placeholder made in code).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Graphics.Shaders;

namespace Paris.Engine.Graphics.Animations
{
    public class AnimatedObject2dData
    {
        public class AnchorPoint
        {
            public string Name;
            public Vector2 Point;
        }

        public class HitBox
        {
            public string Name;
            public Rectangle Box;
        }

        public class Frame
        {
            private Dictionary<string, AnchorPoint> _anchorPointsByName;

            public List<AnchorPoint> AnchorPoints = new List<AnchorPoint>();
            public List<HitBox> AttackBoxes = new List<HitBox>();
            public List<HitBox> VulnerabilityBoxes = new List<HitBox>();
            public List<AnimationMessage> Messages = new List<AnimationMessage>();
            /// <summary>Seconds the frame stays on screen.</summary>
            public float Duration;
            /// <summary>Offset of the frame's picture from the object's position.</summary>
            public Vector2 Pos;
            /// <summary>Part of the texture the frame is cut from.</summary>
            public Rectangle Rect;
            public byte TextureID;

            public Dictionary<string, AnchorPoint> AnchorPointsByName
            {
                get
                {
                    if (_anchorPointsByName == null || _anchorPointsByName.Count != AnchorPoints.Count)
                    {
                        _anchorPointsByName = new Dictionary<string, AnchorPoint>();
                        foreach (AnchorPoint anchor in AnchorPoints)
                        {
                            _anchorPointsByName[anchor.Name ?? ""] = anchor;
                        }
                    }
                    return _anchorPointsByName;
                }
            }
        }

        public class Animation
        {
            public string Name;
            /// <summary>The animation starts again after its last frame.</summary>
            public bool CycleOnLastFrame;
            public List<Frame> Frames = new List<Frame>();

            public float Duration
            {
                get
                {
                    float total = 0f;
                    foreach (Frame frame in Frames)
                    {
                        total += frame.Duration;
                    }
                    return total;
                }
            }
        }

        public List<Animation> Animations = new List<Animation>();
        public int BaseTextureCount;
        public string ShaderPalette;
        public List<string> TextureFilenames = new List<string>();
        public Dictionary<string, int> AnimationIndexesByName = new Dictionary<string, int>();
        public List<Texture2D> Textures = new List<Texture2D>();

        /// <summary>Indexes the animations by name.</summary>
        public void Init()
        {
            AnimationIndexesByName.Clear();
            for (int i = 0; i < Animations.Count; i++)
            {
                AnimationIndexesByName[Animations[i].Name ?? ""] = i;
            }
        }

        public int GetAnimationIndex(string name)
        {
            if (AnimationIndexesByName.Count != Animations.Count)
            {
                Init();
            }
            int index;
            return name != null && AnimationIndexesByName.TryGetValue(name, out index) ? index : -1;
        }

        public int GetTextureIndex(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            for (int i = 0; i < TextureFilenames.Count; i++)
            {
                string file = TextureFilenames[i] ?? "";
                if (file == name || file.EndsWith("\\" + name) || file.EndsWith("/" + name))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Makes the textures of the set. No picture files exist, so each is a blank placeholder big
        /// enough for every frame cut from it.
        /// </summary>
        public void LoadTextures(string folder)
        {
            GraphicsDevice device = Renderer.Singleton != null ? Renderer.Singleton.GraphicsDevice : null;
            Textures.Clear();
            int count = Math.Max(1, TextureFilenames.Count);
            for (int t = 0; t < count; t++)
            {
                int width = 1;
                int height = 1;
                foreach (Animation animation in Animations)
                {
                    foreach (Frame frame in animation.Frames)
                    {
                        if (frame.TextureID == t || TextureFilenames.Count <= 1)
                        {
                            width = Math.Max(width, frame.Rect.Right);
                            height = Math.Max(height, frame.Rect.Bottom);
                        }
                    }
                }
                Textures.Add(device != null ? Renderer.CreatePlaceholderTexture(width, height) : null);
            }
        }

        public Frame GetFrame(int animationID, int frameID)
        {
            if (animationID < 0 || animationID >= Animations.Count)
            {
                return null;
            }
            List<Frame> frames = Animations[animationID].Frames;
            return frameID >= 0 && frameID < frames.Count ? frames[frameID] : null;
        }

        /// <summary>What a draw of this frame needs: texture, source rectangle, origin and flips.</summary>
        public bool GetDrawArguments(int animationID, int frameID, int textureID, bool horizontalFlip, bool verticalFlip, ref float rotation, out Texture2D texture, out Rectangle sourceRectangle, out Vector2 origin, out SpriteEffects effects)
        {
            Frame frame = GetFrame(animationID, frameID);
            texture = null;
            sourceRectangle = Rectangle.Empty;
            origin = Vector2.Zero;
            effects = SpriteEffects.None;
            if (frame == null)
            {
                return false;
            }
            if (Textures.Count == 0)
            {
                // Textures are made when first needed.
                LoadTextures("");
            }
            int index = textureID >= 0 && textureID < Textures.Count ? textureID : Math.Min(frame.TextureID, Textures.Count - 1);
            texture = Textures[index];
            sourceRectangle = frame.Rect;
            origin = -frame.Pos;
            if (horizontalFlip)
            {
                effects |= SpriteEffects.FlipHorizontally;
                origin.X = frame.Rect.Width + frame.Pos.X;
            }
            if (verticalFlip)
            {
                effects |= SpriteEffects.FlipVertically;
                origin.Y = frame.Rect.Height + frame.Pos.Y;
            }
            return texture != null;
        }

        /// <summary>Draws one frame of an animation; the stand-in renderer draws nothing.</summary>
        public void Render(Vector2 position, int animationID, int frameID, int textureNumber, bool horizontalFlip, bool verticalFlip, float angle, float renderPriority, float scale, Color color, IShaderData shaderData = null)
        {
        }
    }
}
