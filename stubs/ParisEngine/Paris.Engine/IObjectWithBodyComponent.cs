// Stand-in for the game's engine, which is not part of this code.
using Paris.Engine.Physic;

namespace Paris.Engine
{
    public interface IObjectWithBodyComponent
    {
        RigidBody BodyComponent { get; }
    }
}
