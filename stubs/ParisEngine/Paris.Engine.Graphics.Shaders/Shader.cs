// Stand-in for the game's engine, which is not part of this code.
// A shader made from an effect file; no effect files exist here, so the effect has no parameters.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Paris.Engine.Graphics.Shaders
{
    public class Shader<TShader, TData> : IShader
        where TShader : Shader<TShader, TData>
        where TData : ShaderData<TData>, new()
    {
        /// <summary>The loaded effect; its parameters are found by name (null when the effect lacks one).</summary>
        public class LoadedEffect
        {
            public Effect Effect;

            public EffectParameter FindParameter(string name)
            {
                return Effect != null ? Effect.Parameters[name] : null;
            }
        }

        protected LoadedEffect _effect;

        public string Path { get; private set; }

        public Shader(string path)
        {
            Path = path;
        }

        public virtual void Load()
        {
            _effect = new LoadedEffect();
        }

        public TData CreateData()
        {
            return new TData();
        }

        public virtual void ApplyData(Renderer renderer, TData data)
        {
        }
    }
}
