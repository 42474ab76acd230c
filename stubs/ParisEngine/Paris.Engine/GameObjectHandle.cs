// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Scene;

namespace Paris.Engine
{
    /// <summary>A link to a scene object by its Id, resolved when used.</summary>
    public class GameObjectHandle
    {
        public Guid Id { get; set; }

        public GameObjectHandle()
        {
        }

        public GameObjectHandle(Guid id)
        {
            Id = id;
        }

        public GameObjectHandle(GameObject2d obj)
        {
            Id = obj != null ? obj.Id : Guid.Empty;
        }

        /// <summary>The object of the active scene with this Id, or null.</summary>
        public GameObject2d GameObject
        {
            get { return Scene2d.Active != null ? Scene2d.Active.Registry.Resolve(Id) : null; }
        }
    }
}
