// Stand-in for the game's engine, which is not part of this code.
// The name of an item of an animation set (animation, texture, palette), found in the set of its Source.
using System;
using Paris.Engine.System;

namespace Paris.Engine.Graphics.Animations
{
    public class BaseAnimationCollectionID : CollectionID
    {
        private AnimatedObject2dData _sourceData;

        /// <summary>The animator whose set holds the item.</summary>
        public AnimatedObject2d Source { get; set; }

        /// <summary>The set that holds the item (the Source's set when not given).</summary>
        public AnimatedObject2dData SourceData
        {
            get { return _sourceData ?? (Source != null ? Source.AnimationData : null); }
            set { _sourceData = value; }
        }

        public BaseAnimationCollectionID()
        {
        }

        public BaseAnimationCollectionID(string id)
            : base(id)
        {
        }
    }
}
