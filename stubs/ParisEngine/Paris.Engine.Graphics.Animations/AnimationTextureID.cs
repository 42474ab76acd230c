// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Graphics.Animations
{
    public class AnimationTextureID : BaseAnimationCollectionID
    {
        public AnimationTextureID()
        {
        }

        public AnimationTextureID(string id)
            : base(id)
        {
        }

        /// <summary>Index of the texture in the source set (0 when it has none of that name).</summary>
        public int GetTextureID()
        {
            AnimatedObject2dData data = SourceData;
            return data != null ? data.GetTextureIndex(ID) : 0;
        }
    }
}
