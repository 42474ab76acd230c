// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.Engine.Data
{
    /// <summary>
    /// The named drawing layers in order: the first is drawn in front. A layer's priority is a depth from
    /// 0 (front) to 1 (back), PriorityStep apart.
    /// </summary>
    public class RenderPriorityList
    {
        public List<RenderPriorityInfo> Items = new List<RenderPriorityInfo>();

        public float PriorityStep
        {
            get { return 1f / (Items.Count + 1); }
        }

        /// <summary>The depth of the named layer; an unknown name is drawn in front.</summary>
        public float GetRenderPriority(string name)
        {
            int index = Items.FindIndex(item => item.Name == name);
            return index < 0 ? 0f : (index + 1) * PriorityStep;
        }
    }
}
