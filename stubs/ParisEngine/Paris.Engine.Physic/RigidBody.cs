// Stand-in for the game's engine, which is not part of this code.
// A moving box: it moves its owner by its displacement, axis by axis, and is stopped by the
// playfield's tiles, by bodies that stand as tiles and by the playfield's edges.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Scene;

namespace Paris.Engine.Physic
{
    public class RigidBody : CollisionObject
    {
        public const float DEFAULT_DELTA_TIME = 1f / 60f;

        private RigidBody _linkParent;

        public Vector3Displacement Displacement { get; } = new Vector3Displacement();

        /// <summary>The kinds of tile (and tile-like body) this body is stopped by.</summary>
        public PlayfieldFlag CollideWithTiles { get; set; } = PlayfieldFlag.LayerSolidAll;
        /// <summary>When set, this body stands as tiles of these kinds for the other bodies.</summary>
        public PlayfieldFlag PlayfieldType { get; set; } = PlayfieldFlag.None;
        public bool CollideWithBoundaryX { get; set; } = true;
        public bool CollideWithBoundaryY { get; set; }
        /// <summary>Falls through one-way tiles until it is clear of them.</summary>
        public bool FallThru { get; set; }
        public bool CanGoUpThroughFallThrough { get; set; } = true;
        public bool IsMovedByTick { get; set; } = true;
        /// <summary>A speed the playfield gives the body for its next step only (wind, conveyors): its giver sets it each step it lasts.</summary>
        public Vector3 PlayfieldPassiveSpeed { get; set; }

        // What the last step met: the normal of the tiles or edges met on each axis.
        public Vector2 PlayfieldCollision { get; set; }
        public bool HasCollidedWithPlayfieldOnX { get; private set; }
        public bool HasCollidedWithPlayfieldOnY { get; private set; }
        private Vector3 _impactSpeed;
        public bool CollidingWithPlayfield => HasCollidedWithPlayfieldOnX || HasCollidedWithPlayfieldOnY;
        /// <summary>The tile-like body that stopped this one in the last step.</summary>
        public RigidBody PushedAgainst { get; private set; }

        // Bodies carried by this one (riders of a platform).
        public bool LinkWithCollidedObjects { get; set; }
        public bool LinkIgnore { get; set; }
        public bool LinkIsPermanent { get; set; }
        /// <summary>The body carrying this one; setting it moves the body to that parent's riders.</summary>
        public RigidBody LinkParent
        {
            get { return _linkParent; }
            set
            {
                if (_linkParent == value)
                    return;
                if (_linkParent != null)
                    _linkParent.LinkedChildren.Remove(this);
                _linkParent = value;
                if (value != null && !value.LinkedChildren.Contains(this))
                    value.LinkedChildren.Add(this);
            }
        }
        public List<RigidBody> LinkedChildren { get; } = new List<RigidBody>();
        /// <summary>How far the link parent carried this body in the last step.</summary>
        public Vector3 LinkDisplacement { get; set; }

        /// <summary>The owner's position.</summary>
        public Vector3 Position
        {
            get { return Owner.Position; }
            // An owner whose Position setter moves its body back to its position stops here.
            set { if (Owner.Position != value) Owner.Position = value; }
        }

        public RigidBody(GameObject2d owner, Rectangle collisionRect)
            : base(owner, collisionRect)
        {
            Displacement.SetPositionQuiet(owner.Position);
            Displacement.PositionSet = p => Owner.Position = p;
            owner.AddBody(this);
        }

        public void Reset()
        {
            Displacement.Speed = Vector3.Zero;
            Displacement.Acceleration = Vector3.Zero;
            Displacement.MaxSpeed = Vector3.Zero;
            Displacement.Enabled = true;
            PlayfieldCollision = Vector2.Zero;
            HasCollidedWithPlayfieldOnX = false;
            HasCollidedWithPlayfieldOnY = false;
            PushedAgainst = null;
            FallThru = false;
            LinkDisplacement = Vector3.Zero;
            if (!LinkIsPermanent)
                Unlink();
        }

        public void Tick()
        {
            Tick(DEFAULT_DELTA_TIME);
        }

        /// <summary>One physics step: the speed changes, then the owner moves as far as it can.</summary>
        public void Tick(float deltaTime)
        {
            if (!Enabled || Owner == null)
                return;
            // A speed of its own that ran into what stopped it is kept until this step (its owner reads
            // the impact speed, e.g. to bounce); unless the owner set another, it is lost now.
            if (HasCollidedWithPlayfieldOnX && Displacement.Speed.X == _impactSpeed.X)
                Displacement.Speed.X = 0f;
            if (HasCollidedWithPlayfieldOnY && Displacement.Speed.Y == _impactSpeed.Y)
                Displacement.Speed.Y = 0f;
            Vector3 move = Displacement.UpdateSpeed(deltaTime) + PlayfieldPassiveSpeed * deltaTime;
            PlayfieldPassiveSpeed = Vector3.Zero;
            // A speed that is not a number (a zero vector normalised) moves nothing and is dropped.
            if (float.IsNaN(move.X + move.Y + move.Z))
            {
                Displacement.Speed = Vector3.Zero;
                move = Vector3.Zero;
            }
            Move(move);
        }

        /// <summary>Moves the owner by delta, X then Y, stopping at what blocks it.</summary>
        public void Move(Vector3 delta)
        {
            Vector3 start = Owner.Position;
            PlayfieldCollision = Vector2.Zero;
            HasCollidedWithPlayfieldOnX = false;
            HasCollidedWithPlayfieldOnY = false;
            PushedAgainst = null;
            Vector2 pos = new Vector2(start.X, start.Y);
            RigidBody landedOn = null;

            if (delta.X != 0f)
            {
                float allowed = Sweep(pos, delta.X, true, out RigidBody blocker);
                if (allowed != delta.X)
                {
                    HasCollidedWithPlayfieldOnX = true;
                    PlayfieldCollision = new Vector2(-Math.Sign(delta.X), PlayfieldCollision.Y);
                    // A speed pointing away (the passive speed alone drove it here) is kept: NaN matches none.
                    _impactSpeed.X = Math.Sign(Displacement.Speed.X) == Math.Sign(delta.X) ? Displacement.Speed.X : float.NaN;
                    PushedAgainst = blocker ?? PushedAgainst;
                }
                pos.X += allowed;
            }
            if (delta.Y != 0f)
            {
                float allowed = Sweep(pos, delta.Y, false, out RigidBody blocker);
                if (allowed != delta.Y)
                {
                    HasCollidedWithPlayfieldOnY = true;
                    PlayfieldCollision = new Vector2(PlayfieldCollision.X, -Math.Sign(delta.Y));
                    _impactSpeed.Y = Displacement.Speed.Y;
                    PushedAgainst = blocker ?? PushedAgainst;
                    if (delta.Y > 0f)
                        landedOn = blocker;
                }
                pos.Y += allowed;
            }

            Vector3 end = new Vector3(pos.X, pos.Y, start.Z + delta.Z);
            Owner.Position = end;
            Displacement.SetPositionQuiet(end);

            if (FallThru && !OverlapsFallThru(pos))
                FallThru = false;
            UpdateLink(landedOn, delta.Y);

            Vector3 moved = end - start;
            if (moved != Vector3.Zero)
            {
                foreach (RigidBody child in LinkedChildren.ToArray())
                {
                    child.Owner.Position += moved;
                    child.Displacement.SetPositionQuiet(child.Owner.Position);
                    child.LinkDisplacement = moved;
                }
            }
        }

        private void UpdateLink(RigidBody landedOn, float deltaY)
        {
            if (LinkIgnore)
                return;
            if (landedOn != null && landedOn.LinkWithCollidedObjects)
            {
                LinkParent = landedOn;
            }
            else if (LinkParent != null && !LinkIsPermanent && deltaY != 0f)
            {
                Unlink();
            }
        }

        private void Unlink()
        {
            LinkParent = null;
            LinkDisplacement = Vector3.Zero;
        }

        /// <summary>True when a move of one pixel in (dx, dy) would be stopped.</summary>
        public bool IsBlocked(int dx, int dy)
        {
            Vector2 pos = Owner.Position2D;
            if (dx != 0 && Sweep(pos, dx, true, out RigidBody _) != dx)
                return true;
            return dy != 0 && Sweep(pos, dy, false, out RigidBody _) != dy;
        }

        /// <summary>
        /// How far the box at pos can go along one axis (by amount) before it meets a tile, a
        /// tile-like body or the playfield's edge. Tiles and bodies the box already overlaps do not
        /// stop it; an edge it is already across does.
        /// </summary>
        private float Sweep(Vector2 pos, float amount, bool horizontal, out RigidBody blocker)
        {
            blocker = null;
            Rectangle r = CollisionRect;
            // The box's edges where it is now, in exact (float) playfield coordinates.
            float left = pos.X + r.Left, right = pos.X + r.Right, top = pos.Y + r.Top, bottom = pos.Y + r.Bottom;
            Rectangle area = Rectangle.Union(GetCollisionAt(pos), GetCollisionAt(horizontal ? pos + new Vector2(amount, 0f) : pos + new Vector2(0f, amount)));
            area.Inflate(1, 1);
            float allowed = amount;

            foreach (Blocker b in GetBlockers(area))
            {
                Rectangle w = b.Rect;
                // Not in the way on the other axis, or already overlapped: no stop.
                if (horizontal ? (bottom <= w.Top || top >= w.Bottom) : (right <= w.Left || left >= w.Right))
                    continue;
                if (left < w.Right && right > w.Left && top < w.Bottom && bottom > w.Top)
                    continue;
                if (b.OneWay)
                {
                    // One-way tiles stop only a box coming down onto their top.
                    if (horizontal || amount < 0f || FallThru || bottom > w.Top)
                        continue;
                }
                float limit;
                if (horizontal)
                    limit = amount > 0f ? (w.Left >= right ? w.Left - right : amount) : (w.Right <= left ? w.Right - left : amount);
                else
                    limit = amount > 0f ? (w.Top >= bottom ? w.Top - bottom : amount) : (w.Bottom <= top ? w.Bottom - top : amount);
                if (Math.Abs(limit) < Math.Abs(allowed))
                {
                    allowed = limit;
                    blocker = b.Body;
                }
            }

            Scene2d scene = Owner.Scene ?? Scene2d.Active;
            if (scene != null && scene.Playfield != null && (CollisionMask & CollisionFlag.Playfield) != 0 && (horizontal ? CollideWithBoundaryX : CollideWithBoundaryY))
            {
                Rectangle bounds = scene.Playfield.Bounds;
                if (!bounds.IsEmpty)
                {
                    // An edge stops any move out across it; a box already across it stays where it is.
                    float limit = allowed;
                    if (horizontal)
                    {
                        if (amount > 0f)
                            limit = Math.Min(allowed, Math.Max(0f, bounds.Right - right));
                        else if (amount < 0f)
                            limit = Math.Max(allowed, Math.Min(0f, bounds.Left - left));
                    }
                    else
                    {
                        if (amount > 0f)
                            limit = Math.Min(allowed, Math.Max(0f, bounds.Bottom - bottom));
                        else if (amount < 0f)
                            limit = Math.Max(allowed, Math.Min(0f, bounds.Top - top));
                    }
                    if (limit != allowed)
                    {
                        allowed = limit;
                        blocker = null;
                    }
                }
            }
            return allowed;
        }

        private struct Blocker
        {
            public Rectangle Rect;
            public bool OneWay;
            public RigidBody Body;
        }

        private IEnumerable<Blocker> GetBlockers(Rectangle area)
        {
            Scene2d scene = Owner.Scene ?? Scene2d.Active;
            if (scene == null)
                yield break;
            // Tile or Playfield in the mask: the body meets the playfield's tiles (with Playfield its edges too, in Sweep).
            bool tiles = (CollisionMask & (CollisionFlag.Tile | CollisionFlag.Playfield)) != 0;
            if (tiles && scene.Playfield != null && CollideWithTiles != PlayfieldFlag.None)
            {
                PlayfieldFlag solid = CollideWithTiles & ~PlayfieldFlag.Platform;
                if (solid != PlayfieldFlag.None)
                {
                    foreach (Rectangle r in scene.Playfield.GetTileRects(area, solid))
                        yield return new Blocker { Rect = r };
                }
                if ((CollideWithTiles & PlayfieldFlag.Platform) != 0 && (CollisionMask & CollisionFlag.Gravity) != 0)
                {
                    foreach (Rectangle r in scene.Playfield.GetTileRects(area, PlayfieldFlag.Platform))
                        yield return new Blocker { Rect = r, OneWay = true };
                }
            }
            foreach (RigidBody other in scene.CollisionManager.Bodies)
            {
                if (other == this || other.Owner == Owner || other.PlayfieldType == PlayfieldFlag.None || !other.IsActive)
                    continue;
                PlayfieldFlag kinds = other.PlayfieldType & CollideWithTiles;
                if (kinds == PlayfieldFlag.None)
                    continue;
                Rectangle r = other.GetCollisionAtWorldPos();
                if (r.Intersects(area))
                    yield return new Blocker { Rect = r, OneWay = (kinds & ~PlayfieldFlag.Platform) == 0, Body = other };
            }
        }

        private bool OverlapsFallThru(Vector2 pos)
        {
            Scene2d scene = Owner.Scene ?? Scene2d.Active;
            if (scene == null || scene.Playfield == null)
                return false;
            foreach (Rectangle r in scene.Playfield.GetTileRects(GetCollisionAt(pos), PlayfieldFlag.Platform))
                return true;
            return false;
        }

        /// <summary>True when the body overlaps a tile it collides with; correction pushes it out.</summary>
        public bool CheckCollidingWithPlayfield(out Vector2 correction)
        {
            correction = Vector2.Zero;
            Scene2d scene = Owner.Scene ?? Scene2d.Active;
            if (scene == null || scene.Playfield == null)
                return false;
            Rectangle box = GetCollisionAtWorldPos();
            bool found = false;
            foreach (Rectangle r in scene.Playfield.GetTileRects(box, CollideWithTiles & ~PlayfieldFlag.Platform))
            {
                Rectangle o = Rectangle.Intersect(box, r);
                if (o.IsEmpty)
                    continue;
                found = true;
                // Out along the axis of least overlap, away from the tile's centre.
                Vector2 push = o.Width < o.Height
                    ? new Vector2(box.Center.X < r.Center.X ? -o.Width : o.Width, 0f)
                    : new Vector2(0f, box.Center.Y < r.Center.Y ? -o.Height : o.Height);
                if (Math.Abs(push.X) > Math.Abs(correction.X))
                    correction.X = push.X;
                if (Math.Abs(push.Y) > Math.Abs(correction.Y))
                    correction.Y = push.Y;
            }
            return found;
        }

        public bool CheckCollidingWithPlayfield()
        {
            return CheckCollidingWithPlayfield(out Vector2 _);
        }

        public void RenderDebug()
        {
        }
    }
}
