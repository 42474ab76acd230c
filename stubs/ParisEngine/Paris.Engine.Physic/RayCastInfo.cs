// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Physic
{
    /// <summary>A segment to test against the playfield's tiles and the scene's bodies.</summary>
    public class RayCastInfo
    {
        public Vector2 Start;
        public Vector2 End;
        /// <summary>Which sides of a tile or body the ray may hit.</summary>
        public DirectionTests TestMask = DirectionTests.All;
        /// <summary>The kinds of tile (and tile-like bodies) that stop the ray.</summary>
        public PlayfieldFlag TileMask;
        /// <summary>The types of body that stop the ray.</summary>
        public CollisionFlag CollisionMask;
        public bool IgnorePlayfieldTiles;
        public bool IgnorePlayfieldBodies;
        public bool IgnoreFallThru;
        /// <summary>When set, a body that contains the start point counts as hit at the start.</summary>
        public bool TestStartContainedByBody;
        /// <summary>When set, only bodies it accepts can be hit.</summary>
        public Func<RigidBody, bool> BodyFilter;
        public object Userdata;

        public RayCastInfo(Vector2 start, Vector2 end)
            : this(start, end, DirectionTests.All, PlayfieldFlag.LayerSolidAll, CollisionFlag.None)
        {
        }

        public RayCastInfo(Vector2 start, Vector2 end, PlayfieldFlag tileMask, CollisionFlag collisionMask)
            : this(start, end, DirectionTests.All, tileMask, collisionMask)
        {
        }

        public RayCastInfo(Vector2 start, Vector2 end, DirectionTests testMask, PlayfieldFlag tileMask, CollisionFlag collisionMask)
        {
            Start = start;
            End = end;
            TestMask = testMask;
            TileMask = tileMask;
            CollisionMask = collisionMask;
        }
    }
}
