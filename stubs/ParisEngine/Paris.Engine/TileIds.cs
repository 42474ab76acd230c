// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine
{
    /// <summary>Kinds of playfield tile, as AddTileObject stores them.</summary>
    public enum TileIds
    {
        Empty = 0,
        Solid = 1,
        Platform = 2,
    }
}
