// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine
{
    /// <summary>An object an allocation pool hands out again once it is inactive.</summary>
    public interface IPoolable
    {
        bool Active { get; set; }
    }
}
