/*
 * Contract for level-spanning objects that list their multi-level children, get add and remove
 * calls, and can teleport.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine;

namespace Paris.Game.Levels
{
    public interface IMultiLevelObject : IGameObject
    {
        IEnumerable<IMultiLevelObject> GetMultiLevelChildren();
        void OnAdded();
        void OnRemoved();
        void TeleportTo(Vector3 position);
    }
}
