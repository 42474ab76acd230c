// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Paris.Engine.Game.Data;

namespace Paris.Engine
{
    /// <summary>A named set of a scene's objects, kept by Id, that can be limited to a difficulty.</summary>
    public class GameObjectGroup
    {
        public enum GroupType
        {
            Default = 0,
            Difficulty = 1,
        }

        public class GroupMembership
        {
        }

        public Difficulty Difficulty { get; set; }
        public Dictionary<Guid, GroupMembership> Members { get; set; } = new Dictionary<Guid, GroupMembership>();
        public string Name { get; set; } = "";
        public GroupType Type { get; set; }

        public bool Contains(GameObject2d obj)
        {
            return obj != null && Members.ContainsKey(obj.Id);
        }
    }
}
