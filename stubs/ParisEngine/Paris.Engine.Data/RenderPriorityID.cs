// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Graphics;
using Paris.Engine.System;

namespace Paris.Engine.Data
{
    /// <summary>The name of a drawing layer of the renderer's RenderPriorityList.</summary>
    public class RenderPriorityID : CollectionID
    {
        public RenderPriorityID()
        {
        }

        public RenderPriorityID(string id)
            : base(id)
        {
        }

        /// <summary>The layer's depth, or 0 when no layer is named.</summary>
        public float Priority
        {
            get { return IsEmpty ? 0f : GetRenderPriority(); }
        }

        public float GetRenderPriority()
        {
            return Renderer.Singleton.PriorityManager.GetRenderPriority(ID);
        }
    }
}
