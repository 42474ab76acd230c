/*
 * Moves an enemy along the outline of solid tiles, clinging to the surface it starts next to and
 * turning at inside and outside corners. At Init it ray-casts in four axis directions to find the
 * nearest surface, which sets the latch direction (from the body centre toward the surface) and
 * the sprite rotation. The Crawl state asks GetNextTargetPosition to scan the collision tile layer
 * along the travel direction for the next corner, then moves the body straight toward that point.
 * Near the point it plays a corner animation; when that finishes, it nudges the body by a rotated
 * corner offset and adopts the new latch direction. Reset switches off velocity movement, gravity
 * and tile collision, so all motion is direct Position2D changes.
 */
using System;
using Paris;
using Paris.Engine;
using Microsoft.Xna.Framework;
using Paris.System;
using Paris.System.FSM;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Physic;
using Paris.Engine.Scene;

namespace Paris.Game.Actor
{
    public class Looper : Enemy
    {
        /// <summary>
        /// Extra reach, beyond half the body's larger side, when searching for a surface to cling
        /// to.
        /// </summary>
        private const int LATCH_DISTANCE = 32;

        #region Properties

        /// <summary>
        /// Surface point found at Init. Only its coordinate along the ray that hit differs from the
        /// body centre.
        /// </summary>
        private Vector2 _initialLatchOnPos = Vector2.Zero;
        private bool _foundLatchingPos = false;
        /// <summary>
        /// Unit axis vector from the body centre toward the surface currently clung to.
        /// _targetLatchDir is the one adopted after the next corner.
        /// </summary>
        private Vector2 _currentLatchDir = Vector2.Zero;
        /// <summary>
        /// Body-centre position at which the next corner begins.
        /// </summary>
        private Vector2 _currentTargetPos = Vector2.Zero;
        private Vector2 _targetLatchDir = Vector2.Zero;
        private bool _nextCornerIsInside = false;
        private Vector2 _nextTargetPos = Vector2.Zero;

        /// <summary>
        /// Searched in this order. A later hit replaces an earlier one only when strictly closer,
        /// so ties go to the earlier direction.
        /// </summary>
        private static readonly Vector2[] LATCH_DIRECTIONS = new Vector2[]
            { Vector2.UnitY, -Vector2.UnitY, Vector2.UnitX, -Vector2.UnitX };
        /// <summary>
        /// X is how far before a corner target the corner animation starts (15 outside, 6 inside).
        /// When that animation ends, the whole vector is rotated by the sprite rotation, mirrored
        /// in X when facing left, and added to the position.
        /// </summary>
        private static readonly Vector2 CORNER_OUTSIDE_DISPLACEMENT = new Vector2(15, 20);
        private static readonly Vector2 CORNER_INSIDE_DISPLACEMENT = new Vector2(6, -8);

        protected enum LooperStates : int
        {
            Crawl = Enemy.EnemyStates.Count,
            Count
        }

        #endregion //Properties

        /// <summary>
        /// Centre of CollisionBox offset by the actor, lifted to 3D.
        /// </summary>
        public Vector3 DetectionPosition
        {
            get { return ParisMath.ToVector3(ParisMath.OffsetExt(CollisionBox, this).Center); }
        }

        #region Public Initializers

        public Looper() { }

        #endregion //Public Initializers

        #region Public Base Methods

        //--------------------------------------------------------------------------------------
        // Function      Initialize
        // @description  Initializes Looper
        //--------------------------------------------------------------------------------------
        public override void Init()
        {
            // manage state through animation messages
            _canThink = false;

            base.Init();

            // Resolves the latch surface once; Reset later derives the latch direction from the
            // point found here.
            FindCollisionToLatchOn();
            _pushback.CanPushbackBeMirrored = false;
        }

        //--------------------------------------------------------------------------------------
        // Function      AddStates
        // @description  This function is in charge of creating the behaviors for the fsm that will define the
        //               brain logic
        //--------------------------------------------------------------------------------------
        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(StateCrawl);
        }

        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
            {
                // Velocity movement, tile collision and gravity are all disabled, so nothing pulls
                // the crawler off walls or ceilings; StateCrawl moves it by setting Position2D
                // directly.
                BodyComponent.Displacement.Acceleration = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollisionMask &= ~CollisionFlag.Gravity;
            }

            Vector2 latchMidPos = ParisMath.ToVector2(ParisMath.OffsetExt(BodyComponent.CollisionRect, Position2D).Center);
            // Points from the body centre toward the latch point. The length check skips
            // normalizing a zero vector, which would give NaN components.
            _currentLatchDir = _initialLatchOnPos - latchMidPos;
            if (_currentLatchDir.Length() > 0f)
                _currentLatchDir.Normalize();

            _fsm.SetState((byte)LooperStates.Crawl);
        }

        public override Vector3 Position
        {
            get { return base.Position; }
            set { base.Position = value;  }
        }

        public override string GetIdleAnimName()
        {
            return GetWalkAnimName(true);
        }
        public override string GetDeathAnimName()
        {
            return "";
        }
        #endregion //Public Base Methods

        #region Private Methods

        /// <summary>
        /// Casts a ray from the collision-rect centre along each latch direction and keeps the
        /// closest solid hit within reach. It records the latch point, the latch direction and the
        /// matching sprite rotation. Returns whether any surface was found.
        /// </summary>
        private bool FindCollisionToLatchOn()
        {
            Vector2 latchMidPos = ParisMath.ToVector2(ParisMath.OffsetExt(BodyComponent.CollisionRect, Position2D).Center);

            RayCastInfo rci = new RayCastInfo(latchMidPos, Vector2.Zero, PlayfieldFlag.Solid, CollisionFlag.Physical);
            // Halving is integer division on the rectangle sides: a 15 by 24 rect gives max(7, 12)
            // + 32 = 44.
            float distance = Math.Max(BodyComponent.CollisionRect.Width / 2, BodyComponent.CollisionRect.Height / 2) + LATCH_DISTANCE;
            _foundLatchingPos = false;

            foreach (Vector2 dir in LATCH_DIRECTIONS)
            {
                Vector2 collisionPos = Vector2.Zero;
                rci.End = latchMidPos + dir * distance;
                if (Scene2d.Active.CollisionManager.RayCast(rci, out collisionPos))
                {
                    Vector2 diff = collisionPos - latchMidPos;
                    if (diff.Length() < distance)
                    {
                        // Keeps the centre's coordinate on the other axis. From centre (100, 50),
                        // a downward hit at (100.3, 70) yields latch point (100, 70) and shrinks
                        // the search distance to about 20 for the remaining rays.
                        _initialLatchOnPos.X = latchMidPos.X + Math.Abs(dir.X) * diff.X;
                        _initialLatchOnPos.Y = latchMidPos.Y + Math.Abs(dir.Y) * diff.Y;
                        _currentLatchDir = dir;
                        distance = diff.Length();
                        _foundLatchingPos = true;
                    }
                }
            }

            if (_foundLatchingPos)
                UpdateRotation();
            return _foundLatchingPos;
        }

        /// <summary>
        /// Rotates the sprite to (Y, -X) of the latch direction, so a latch of (0, 1) uses (1, 0);
        /// the sign of the angle flips when facing left.
        /// </summary>
        private void UpdateRotation()
        {
            Animator.Rotation = ParisMath.Angle(new Vector2(_currentLatchDir.Y, -_currentLatchDir.X)) * (IsFacingRight ? 1 : -1);
        }

        /// <summary>
        /// Finds where the body centre must be when the next corner starts, and the latch direction
        /// after it. It scans collision-layer tiles from pos in the travel direction given by
        /// TurnDirection. A solid tile straight ahead is an inside corner: the new latch direction
        /// becomes the travel direction. Otherwise, once a solid tile has been seen on the latch
        /// side, the first open one there is an outside corner: the new latch direction reverses
        /// the travel. Returns false with zero outputs if the scan leaves the layer or the travel
        /// direction has no length.
        /// </summary>
        private bool GetNextTargetPosition(Vector2 pos, Vector2 latchDir, out Vector2 targetPos, out Vector2 targetLatchDir)
        {
            Vector2 size = new Vector2(BodyComponent.CollisionRect.Width, BodyComponent.CollisionRect.Height);
            Vector2 norm = TurnDirection(latchDir);
            if (norm.Length() > 0f)
            {
                TileLayer layer = Scene2d.Active.Playfield.CollisionLayer;

                // Rear corner of the body on the latch side (back against travel, toward the
                // surface). It is pulled in by 0.001 so that an exact tile boundary maps to the
                // tile the body overlaps.
                Vector2 collidingPos = pos + (size / 2 - Vector2.One * 0.001f) * (-norm + latchDir);
                Vector2 posOnGrid = layer.ConvertCoordToTile(collidingPos, Vector2.Zero, false);
                // Tile one step toward the surface from the scanned tile, i.e. the row or column
                // being clung to.
                Vector2 posOnGridN = posOnGrid + latchDir;
                bool wasColliding = false;

                while (posOnGrid.X >= 0 && posOnGrid.Y >= 0 && posOnGrid.X < layer.Width && posOnGrid.Y < layer.Height)
                {
                    if (layer.TileMap[(int)posOnGrid.Y][(int)posOnGrid.X].CollidableWithTile(PlayfieldFlag.Solid))
                    {
                        // Moving left/right
                          targetPos = pos * new Vector2(Math.Abs(norm.Y), Math.Abs(norm.X));
                        // Worked case: latch (0, 1) facing right gives norm (1, 0). The first mask
                        // keeps pos.Y, ymask takes X from the tile just before the wall, and the
                        // result is shifted back by half the body size minus half a tile along X.
                        Vector2 ymask = new Vector2(Math.Abs(norm.X), Math.Abs(norm.Y));
                        targetPos += layer.ConvertTileToCoord(posOnGrid - norm, Vector2.Zero, false) * ymask;
                        Vector2 halfTileSize = new Vector2(layer.TileScale, layer.TileScale) / 2;
                        targetPos -= (size / 2 - halfTileSize) * norm;
                        targetLatchDir = norm;
                        return true;
                    }
                    else if (posOnGridN.X >= 0 && posOnGridN.Y >= 0 && posOnGridN.X < layer.Width && posOnGridN.Y < layer.Height)
                    {
                        Tile t = layer.TileMap[(int)posOnGridN.Y][(int)posOnGridN.X];
                        // The first solid tile beside the path arms the check. Until then, open
                        // tiles on the latch side are passed over.
                        if (!wasColliding)
                        {
                            wasColliding = t.CollidableWithTile(PlayfieldFlag.Solid);
                        }
                        else if (!t.CollidableWithTile(PlayfieldFlag.Solid))
                        {
                            // Moving left/right
                            targetPos = pos * new Vector2(Math.Abs(norm.Y), Math.Abs(norm.X));
                            Vector2 ymask = new Vector2(Math.Abs(norm.X), Math.Abs(norm.Y));
                            targetPos += layer.ConvertTileToCoord(posOnGrid, Vector2.Zero, false) * ymask;
                            Vector2 halfTileSize = new Vector2(layer.TileScale, layer.TileScale) / 2;
                            // Same masking as the inside case, but using the first open tile and
                            // shifting forward instead of back. The new latch direction points
                            // back along the travel axis, to wrap around the edge.
                            targetPos += (size / 2 - halfTileSize) * norm;
                            targetLatchDir = -norm;
                            return true;
                        }
                    }
                    posOnGrid += norm;
                    posOnGridN += norm;
                }
            }
            targetPos = Vector2.Zero;
            targetLatchDir = Vector2.Zero;
            return false;
        }

        /// <summary>
        /// Quarter-turns dir toward the facing side: (0, 1) gives (1, 0) facing right and (-1, 0)
        /// facing left. A zero input normalizes to NaN, which fails the length check in
        /// GetNextTargetPosition.
        /// </summary>
        private Vector2 TurnDirection(Vector2 dir)
        {
            Vector2 d = dir;
            d.Normalize();
            if (!IsFacingRight)
                return new Vector2(-d.Y, d.X);
            return new Vector2(d.Y, -d.X);
        }

        #endregion //Private Methods

        #region Overrides

        public override void RenderEditor()
        {
            base.RenderEditor();

            // Editor-only aid: a purple line to the latch point and a short red line along the
            // latch direction.
            if (Selected)
            {
                // Render line for latching
                Renderer renderer = Renderer.Singleton;
                if (_foundLatchingPos)
                {
                    Vector2 latchMidPos = ParisMath.ToVector2(ParisMath.OffsetExt(BodyComponent.CollisionRect, Position2D).Center);
                    renderer.DrawLine(latchMidPos, _initialLatchOnPos, Color.Purple, 0f);
                    renderer.DrawLine(latchMidPos, latchMidPos + _currentLatchDir * 10, Color.Red, 0f);
                }
            }
        }

        public virtual void StateCrawl(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    PlayAnimation(GetWalkAnimName(), false, 1.0f);
                    Rectangle latchBoundingBox = ParisMath.OffsetExt(BodyComponent.CollisionRect, Position2D);
                    Vector2 latchMidPos = ParisMath.ToVector2(latchBoundingBox.Center);
                    // When no corner is found, the target is the centre itself, so the remaining
                    // distance is zero and ACTION does not move the body.
                    if (GetNextTargetPosition(latchMidPos, _currentLatchDir, out _currentTargetPos, out _targetLatchDir))
                    {
                        UpdateRotation();
                        float angle = ParisMath.AngleBetween(_currentLatchDir, _targetLatchDir);
                        // A negative angle from the old to the new latch direction means an inside
                        // corner when facing right; facing left mirrors the sign.
                        _nextCornerIsInside = IsFacingRight ? (angle < 0f) : (angle > 0f);
                    }
                    else
                        _currentTargetPos = latchMidPos;
                    break;
                case FSM.StateStep.EXIT:
                    break;
                case FSM.StateStep.ACTION:
                    if (!CanDoBehavior()) return;


                    // These names must match the ones passed to PlayAnimation further down.
                    if (Animator.CurrentAnimationName == "Corneroutside" || Animator.CurrentAnimationName == "Cornerinside")
                    {
                        // The body holds still until the corner animation finishes. Then the
                        // corner displacement is rotated by the sprite rotation and mirrored when
                        // facing left, so one offset serves every surface orientation.
                        if (!Animator.Finished)
                            return;

                        // End of turning
                        if (_nextCornerIsInside)
                            Position2D += Vector2.Transform(CORNER_INSIDE_DISPLACEMENT, Matrix.CreateFromAxisAngle(Vector3.UnitZ, Animator.Rotation)) * new Vector2(IsFacingRight ? 1 : -1, 1);
                        else
                            Position2D += Vector2.Transform(CORNER_OUTSIDE_DISPLACEMENT, Matrix.CreateFromAxisAngle(Vector3.UnitZ, Animator.Rotation)) * new Vector2(IsFacingRight ? 1 : -1, 1);

                        PlayAnimation(GetIdleAnimName(), false, 1.0f);

                        // Take care of the next position
                        _currentLatchDir = _targetLatchDir;

                        // The latch direction has just become the target one, so the sprite is
                        // re-rotated before the next corner search.
                        UpdateRotation();

                        Rectangle newLatchBoundingBox = ParisMath.OffsetExt(BodyComponent.CollisionRect, Position2D);
                        Vector2 newLatchMidPos = ParisMath.ToVector2(newLatchBoundingBox.Center);
                        // Starts from the stored target rather than the shifted position, so
                        // rounding in the corner offsets does not build up over many corners. When
                        // no corner is found, the actor holds its current position and latch.
                        if (GetNextTargetPosition(_currentTargetPos, _currentLatchDir, out _nextTargetPos, out _targetLatchDir))
                            _currentTargetPos = _nextTargetPos;
                        else
                        {
                            _currentTargetPos = newLatchMidPos;
                            _targetLatchDir = _currentLatchDir;
                        }
                        // Recomputed for the new leg. A fallback leg has equal directions, hence
                        // angle zero, and counts as an outside corner.
                        float angle = ParisMath.AngleBetween(_currentLatchDir , _targetLatchDir);
                        _nextCornerIsInside = IsFacingRight ? (angle < 0f) : (angle > 0f);
                    }
                    else
                    {
                        // Moving along the wall
                        latchBoundingBox = ParisMath.OffsetExt(BodyComponent.CollisionRect, Position2D);
                        latchMidPos = ParisMath.ToVector2(latchBoundingBox.Center);

                        Vector2 diff = _currentTargetPos - latchMidPos;
                        float remainingDistance = diff.Length();
                        if (remainingDistance > 0f)
                        {
                            Vector2 dir = diff;
                            dir.Normalize();

                            // Within the corner distance, the body is placed exactly that far
                            // short of the target along the path and the corner animation takes
                            // over. For example, 4 units before an inside corner, it is pulled
                            // back 2 units to sit 6 short.
                            if (_nextCornerIsInside && remainingDistance <= CORNER_INSIDE_DISPLACEMENT.X)
                            {
                                PlayAnimation("Cornerinside", false, 1.0f);
                                Position2D += _currentTargetPos - dir * CORNER_INSIDE_DISPLACEMENT.X - latchMidPos;
                            }
                            else if (!_nextCornerIsInside && remainingDistance <= CORNER_OUTSIDE_DISPLACEMENT.X)
                            {
                                PlayAnimation("Corneroutside", false, 1.0f);
                                Position2D += _currentTargetPos - dir * CORNER_OUTSIDE_DISPLACEMENT.X - latchMidPos;
                            }
                            else
                            {
                                // Constant-speed step along the straight line to the target.
                                Position2D += dir * WalkSpeed * deltaTime;
                            }
                        }
                    }
                    break;
            }
        }

        #endregion //Overrides
    }
}
