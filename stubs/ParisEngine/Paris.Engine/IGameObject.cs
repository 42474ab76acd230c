// Stand-in for the game's engine, which is not part of this code.
using Microsoft.Xna.Framework;

namespace Paris.Engine
{
    /// <summary>Anything that lives in a scene as a game object.</summary>
    public interface IGameObject
    {
        Vector3 Position { get; set; }
        bool Active { get; set; }
        string Name { get; set; }
        GameObject2d GameObject { get; }
    }
}
