// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Physic
{
    /// <summary>
    /// What a body or box is (its type) and what it meets (its mask): an attack box hits a
    /// vulnerability box when their types share a bit; a body is stopped by another body whose type
    /// is in its mask.
    /// </summary>
    [Flags]
    public enum CollisionFlag
    {
        None = 0,
        Friendly = 1 << 0,
        Enemy = 1 << 1,
        Deflectable = 1 << 2,
        Special = 1 << 3,
        Environment = 1 << 4,
        Attackables = 1 << 5,
        Platform = 1 << 6,
        Trigger = 1 << 7,
        SpatialObject = 1 << 8,
        Pushbox = 1 << 9,
        Tile = 1 << 10,
        Playfield = 1 << 11,
        Gravity = 1 << 12,
        All = ~0,

        // Groups.
        Actor = Friendly | Enemy,
        Solid = Environment | Platform,
        Physical = Tile | Playfield | Gravity | Environment | Platform,

        // Other spellings the files use, each for one of the values above.
        // The player's side.
        Player = Friendly,
        PlayerBody = Friendly,
        First = Friendly,
        FlagOne = Friendly,
        // The enemies' side.
        EnemyBody = Enemy,
        SolidEnemy = Enemy,
        EnemyProtected = Enemy,
        CollidesWithPlayer = Enemy,
        // Attack box types: the side they hit.
        GeneralAttack = Friendly,
        EnemyAttack = Friendly,
        AttackBox = Friendly,
        Attack = Enemy,
        Hit = Enemy,
        VulnerabilityBoxHitOnly = Enemy,
        // Objects of the level.
        Terrain = Environment,
        Scenery = Environment,
        Static = Environment,
        Obstacle = Environment,
        Breakable = Attackables,
        Destructible = Attackables,
        PhysicRessource = Attackables,
        OneWayPlatform = Platform,
        HardPlatform = Platform,
        DamageOutgoing = Pushbox,
        // The playfield's tiles.
        TILE = Tile,
        TERRAIN = Tile,
        Level = Tile,
        Ground = Tile,
        Wall = Tile,
        PrimaryTerrain = Tile,
        GRAVITY = Gravity,
        COLLISION_VERTICAL = Gravity,
        // Any actor.
        ACTOR = Actor,
        Character = Actor,
        CharacterOnly = Actor,
        Body = Actor,
        Entities = Actor,
        General = Actor,
        RigidBody = Actor,
        Movement = Actor,
        // Everything a moving body is stopped by.
        DefaultMask = Physical,
        CollidesWithPlayfield = Physical,
        Case = Physical,
        // Takes part in nothing.
        Ignore = None,
    }
}
