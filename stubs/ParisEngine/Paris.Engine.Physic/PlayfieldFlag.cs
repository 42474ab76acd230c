// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Physic
{
    /// <summary>
    /// Kinds of playfield tile. A body collides with the tiles whose kind is in its CollideWithTiles,
    /// and a body whose PlayfieldType is set is itself such a tile for the others.
    /// </summary>
    [Flags]
    public enum PlayfieldFlag
    {
        None = 0,
        Solid = 1 << 0,
        Platform = 1 << 1,
        Objects = 1 << 2,
        Player = 1 << 3,
        Dynamic = 1 << 4,
        Outer = 1 << 5,
        Air = 1 << 6,
        Lava = 1 << 7,
        Quicksand = 1 << 8,
        Slippery = 1 << 9,
        SpikeTop = 1 << 10,
        Fissure = 1 << 11,
        ClimbableWall = 1 << 12,
        NoFlyZones = 1 << 13,
        Jump = 1 << 14,
        HunterFoe = 1 << 15,
        OnlyDoorBreaker = 1 << 16,
        AttackTileBakable = 1 << 17,
        AlwaysCollideFromAbove = 1 << 18,
        AlwaysCollideFromBelow = 1 << 19,
        AlwaysSnapToLane01 = 1 << 20,
        LayerSolid = 1 << 21,
        All = ~0,

        // Groups.
        LayerSolidAll = Solid | Platform | LayerSolid,

        // Other spellings the files use, each for one of the values above.
        NONE = None,
        PLAYFIELD_NONE = None,
        LayerNone = None,
        // Solid tiles.
        IsSolid = Solid,
        SolidGround = Solid,
        SolidPlayer = Solid,
        Ground = Solid,
        Terrain = Solid,
        Wall = Solid,
        Ceiling = Solid,
        Obstacle = Solid,
        Obstacles = Solid,
        Foreground = Solid,
        ParallaxSolid = Solid,
        LayerSolidNonFallThru = Solid,
        LAYER3 = Solid,
        X = Solid,
        // One-way tiles that can be fallen through.
        HalfTile = Platform,
        TERRAIN_HALF = Platform,
        OneWayFlipped = Platform,
        FallThruOnBackground = Platform,
        Y = Platform,
        // Objects that stand as tiles.
        GameObject = Objects,
        Actor = Objects,
        Characters = Objects,
        CollidesWithGroups = Objects,
        // Everything.
        Everything = All,
        AllTiles = All,
    }
}
