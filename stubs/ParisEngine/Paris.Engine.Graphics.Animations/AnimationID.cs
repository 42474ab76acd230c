// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Graphics.Animations
{
    public class AnimationID : BaseAnimationCollectionID
    {
        public AnimationID()
        {
        }

        public AnimationID(string id)
            : base(id)
        {
        }

        /// <summary>Index of the animation in the source set (-1 when it has none of that name).</summary>
        public int GetAnimID()
        {
            AnimatedObject2dData data = SourceData;
            return data != null ? data.GetAnimationIndex(ID) : -1;
        }
    }
}
