// Stand-in for the game's engine, which is not part of this code.
// A scene's collisions: moves the bodies, tells owners of touching bodies, delivers attacks
// (attack boxes against vulnerability boxes) and answers ray casts and box tests, all with
// axis-aligned boxes.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Scene;

namespace Paris.Engine.Physic
{
    public class CollisionManager
    {
        /// <summary>The tiles a body stands on.</summary>
        public const PlayfieldFlag GroundCollisionPlayfieldFlag = PlayfieldFlag.LayerSolidAll;

        private readonly Scene2d _scene;
        private readonly List<RigidBody> _bodies = new List<RigidBody>();
        private readonly List<int> _vulnerabilityIndices = new List<int>();

        public CollisionManager(Scene2d scene)
        {
            _scene = scene;
        }

        /// <summary>The bodies of the scene's active objects, as of the last refresh.</summary>
        public IReadOnlyList<RigidBody> Bodies
        {
            get
            {
                Refresh();
                return _bodies;
            }
        }

        private void Refresh()
        {
            _bodies.Clear();
            foreach (GameObject2d obj in _scene.GameObjects)
            {
                if (!obj.Active)
                    continue;
                foreach (RigidBody body in obj.Bodies)
                {
                    if (body.Enabled)
                        _bodies.Add(body);
                }
            }
        }

        /// <summary>Drops what is known of an object; it is looked at afresh in the next step.</summary>
        public void InvalidateGameObject(GameObject2d obj)
        {
            if (obj == null)
                return;
            foreach (RigidBody body in obj.Bodies)
                InvalidateRigidBody(body);
        }

        public void InvalidateRigidBody(RigidBody body)
        {
            if (body == null)
                return;
            _bodies.Remove(body);
            foreach (RigidBody child in body.LinkedChildren.ToArray())
                child.Reset();
        }

        /// <summary>The scene's collision step, after every object's Tick: bodies move, then contacts and attacks are delivered.</summary>
        public void Tick(float deltaTime)
        {
            Refresh();
            foreach (RigidBody body in _bodies.ToArray())
            {
                if (body.IsMovedByTick && body.IsActive)
                    body.Tick(deltaTime);
            }
            Refresh();
            DeliverContacts();
            DeliverAttacks();
        }

        private void DeliverContacts()
        {
            RigidBody[] bodies = _bodies.ToArray();
            foreach (RigidBody body in bodies)
            {
                if (!body.IsActive || body.CollisionMask == CollisionFlag.None)
                    continue;
                Rectangle box = body.GetCollisionAtWorldPos();
                foreach (RigidBody other in bodies)
                {
                    if (other.Owner == body.Owner || !other.IsActive || (body.CollisionMask & other.CollisionType) == 0)
                        continue;
                    if (Touches(box, other.GetCollisionAtWorldPos()))
                        body.Owner.OnCollision(body, other);
                }
            }
        }

        /// <summary>Boxes in contact: overlapping, or meeting along an edge (a body standing on another).</summary>
        private static bool Touches(Rectangle a, Rectangle b)
        {
            bool overlapX = a.Left < b.Right && b.Left < a.Right;
            bool overlapY = a.Top < b.Bottom && b.Top < a.Bottom;
            return (overlapX && a.Top <= b.Bottom && b.Top <= a.Bottom) || (overlapY && a.Left <= b.Right && b.Left <= a.Right);
        }

        private void DeliverAttacks()
        {
            List<GameObject2d> objects = new List<GameObject2d>(_scene.GameObjects);
            foreach (GameObject2d attacker in objects)
            {
                if (!attacker.Active || attacker.GetAttackBoxCount() <= 0)
                    continue;
                CollisionFlag attackType = attacker.GetAttackBoxDefaultType();
                if (attackType == CollisionFlag.None)
                    continue;
                foreach (GameObject2d victim in objects)
                {
                    if (victim == attacker || !victim.Active || !attacker.Active)
                        continue;
                    if ((attackType & victim.GetVulnerabilityBoxDefaultType()) == 0)
                        continue;
                    DeliverAttack(attacker, victim);
                }
            }
        }

        /// <summary>A box the game names as a shield, on the attacker's side of the victim: when the attack touches
        /// one, it is handed over first (a cut from behind that reaches through to the shield meets the back first).</summary>
        private static bool IsShieldBox(GameObject2d attacker, GameObject2d victim, int index)
        {
            string name = victim.GetVulnerabilityBoxName(index);
            float shieldSide = victim.GetVulnerabilityBox(index).Center.X - victim.Position.X;
            return (name == "Shield" || name == "BodyShield") && shieldSide * (attacker.Position.X - victim.Position.X) >= 0f;
        }

        private void DeliverAttack(GameObject2d attacker, GameObject2d victim)
        {
            int attackCount = attacker.GetAttackBoxCount();
            int vulnerabilityCount = victim.GetVulnerabilityBoxCount();
            int attackIndex = -1;
            _vulnerabilityIndices.Clear();
            for (int i = 0; i < attackCount; i++)
            {
                Rectangle attackBox = attacker.GetAttackBox(i);
                if (attackBox.IsEmpty)
                    continue;
                for (int j = 0; j < vulnerabilityCount; j++)
                {
                    if (attackBox.Intersects(victim.GetVulnerabilityBox(j)))
                    {
                        if (attackIndex < 0)
                            attackIndex = i;
                        if (i == attackIndex && !_vulnerabilityIndices.Contains(j))
                            _vulnerabilityIndices.Insert(IsShieldBox(attacker, victim, j) ? 0 : _vulnerabilityIndices.Count, j);
                    }
                }
            }
            if (attackIndex < 0)
                return;
            DamageInfo dmg = attacker.GetAttackBoxDamageInfo(attackIndex);
            if (dmg == null || dmg.IsNullified)
                return;
            List<int> indices = new List<int>(_vulnerabilityIndices);
            attacker.ProcessAttackBoxCollisionsDetected(victim, indices);
            victim.ProcessVulnerabilityBoxCollisionsDetected(dmg, indices);
            AttackResult result = victim.ApplyAttack(attacker, attackIndex, dmg, indices[0]);
            attacker.OnAttackOutcome(result, attackIndex, victim, indices[0]);
        }

        /// <summary>The first active body of one of the types that a rectangle touches.</summary>
        public RigidBody FindContactingObject(Rectangle rect, CollisionFlag collisionType, CollisionFlag collisionMask = CollisionFlag.None, float margin = 0f)
        {
            Rectangle area = Grow(rect, margin);
            foreach (RigidBody body in Bodies)
            {
                if (Matches(body, collisionType, collisionMask) && area.Intersects(body.GetCollisionAtWorldPos()))
                    return body;
            }
            return null;
        }

        /// <summary>The owners of the active bodies of one of the types that a rectangle touches.</summary>
        public bool FindContactingObjects(Rectangle rect, CollisionFlag collisionType, CollisionFlag collisionMask, float margin, List<GameObject2d> results)
        {
            results.Clear();
            Rectangle area = Grow(rect, margin);
            foreach (RigidBody body in Bodies)
            {
                if (Matches(body, collisionType, collisionMask) && area.Intersects(body.GetCollisionAtWorldPos()) && !results.Contains(body.Owner))
                    results.Add(body.Owner);
            }
            return results.Count > 0;
        }

        private static bool Matches(RigidBody body, CollisionFlag collisionType, CollisionFlag collisionMask)
        {
            if (!body.IsActive)
                return false;
            return (body.CollisionType & collisionType) != 0 || (collisionMask != CollisionFlag.None && (body.CollisionMask & collisionMask) != 0);
        }

        private static Rectangle Grow(Rectangle rect, float margin)
        {
            int m = (int)Math.Ceiling(margin);
            if (m != 0)
                rect.Inflate(m, m);
            return rect;
        }

        /// <summary>
        /// True when the rectangle overlaps tiles (testTiles) or tile-like bodies (testBodies) of
        /// the given kinds; contact is the centre of the first one found.
        /// </summary>
        public bool IsRectCollidingWithPlayfield(Rectangle rect, PlayfieldFlag kinds, bool testTiles, bool testBodies, out Vector2 contact)
        {
            contact = Vector2.Zero;
            if (testTiles && _scene.Playfield != null)
            {
                foreach (Rectangle r in _scene.Playfield.GetTileRects(rect, kinds))
                {
                    contact = r.Center.ToVector2();
                    return true;
                }
            }
            if (testBodies)
            {
                foreach (RigidBody body in Bodies)
                {
                    if ((body.PlayfieldType & kinds) != 0 && rect.Intersects(body.GetCollisionAtWorldPos()))
                    {
                        contact = body.GetCollisionAtWorldPos().Center.ToVector2();
                        return true;
                    }
                }
            }
            return false;
        }

        public bool RayCast(RayCastInfo ray, out Vector2 contact)
        {
            return RayCast(ray, out contact, out RigidBody _);
        }

        /// <summary>The first thing the segment from ray.Start to ray.End meets: a tile or a body.</summary>
        public bool RayCast(RayCastInfo ray, out Vector2 contact, out RigidBody hitBody)
        {
            contact = ray.End;
            hitBody = null;
            float best = float.MaxValue;

            if (!ray.IgnorePlayfieldTiles && _scene.Playfield != null && ray.TileMask != PlayfieldFlag.None)
            {
                Rectangle area = SegmentBounds(ray.Start, ray.End);
                PlayfieldFlag solid = ray.TileMask & ~PlayfieldFlag.Platform;
                if (solid != PlayfieldFlag.None)
                {
                    foreach (Rectangle r in _scene.Playfield.GetTileRects(area, solid))
                        TestRect(ray, r, false, false, ref best);
                }
                if ((ray.TileMask & PlayfieldFlag.Platform) != 0 && !ray.IgnoreFallThru)
                {
                    foreach (Rectangle r in _scene.Playfield.GetTileRects(area, PlayfieldFlag.Platform))
                        TestRect(ray, r, true, false, ref best);
                }
            }

            foreach (RigidBody body in Bodies)
            {
                bool asTile = !ray.IgnorePlayfieldBodies && (body.PlayfieldType & ray.TileMask) != 0;
                bool asBody = (body.CollisionType & ray.CollisionMask) != 0;
                if (!asTile && !asBody)
                    continue;
                if (ray.BodyFilter != null && !ray.BodyFilter(body))
                    continue;
                if (TestRect(ray, body.GetCollisionAtWorldPos(), false, ray.TestStartContainedByBody, ref best))
                    hitBody = body;
            }

            if (best == float.MaxValue)
                return false;
            contact = ray.Start + (ray.End - ray.Start) * best;
            return true;
        }

        /// <summary>Every vulnerability box of the scene's objects that the segment crosses (one holding its start only with TestStartContainedByBody, as for bodies).</summary>
        public bool RayCastHitBoxes(RayCastInfo ray, bool stopAtPlayfield, List<KeyValuePair<GameObject2d, int>> results)
        {
            Vector2 end = ray.End;
            if (stopAtPlayfield)
                end = TilesContact(ray);
            foreach (GameObject2d obj in _scene.GameObjects)
            {
                if (!obj.Active || (obj.GetVulnerabilityBoxDefaultType() & ray.CollisionMask) == 0)
                    continue;
                int count = obj.GetVulnerabilityBoxCount();
                for (int i = 0; i < count; i++)
                {
                    Rectangle box = obj.GetVulnerabilityBox(i);
                    if (SegmentEntry(ray.Start, end, box, out float _, out DirectionTests _) && (ray.TestStartContainedByBody || !box.Contains(ray.Start)))
                        results.Add(new KeyValuePair<GameObject2d, int>(obj, i));
                }
            }
            return results.Count > 0;
        }

        /// <summary>The nearest vulnerability box the segment crosses (a box that holds the start is not crossed).</summary>
        public bool RayCastHitBox(RayCastInfo ray, bool stopAtPlayfield, out Vector2 contact, out KeyValuePair<GameObject2d, int> hit)
        {
            Vector2 end = stopAtPlayfield ? TilesContact(ray) : ray.End;
            contact = end;
            hit = default(KeyValuePair<GameObject2d, int>);
            float best = float.MaxValue;
            foreach (GameObject2d obj in _scene.GameObjects)
            {
                if (!obj.Active || (obj.GetVulnerabilityBoxDefaultType() & ray.CollisionMask) == 0)
                    continue;
                int count = obj.GetVulnerabilityBoxCount();
                for (int i = 0; i < count; i++)
                {
                    Rectangle box = obj.GetVulnerabilityBox(i);
                    if (SegmentEntry(ray.Start, end, box, out float t, out DirectionTests _) && t < best && !box.Contains(ray.Start))
                    {
                        best = t;
                        hit = new KeyValuePair<GameObject2d, int>(obj, i);
                    }
                }
            }
            if (best == float.MaxValue)
                return false;
            contact = ray.Start + (end - ray.Start) * best;
            return true;
        }

        private Vector2 TilesContact(RayCastInfo ray)
        {
            RayCastInfo tilesOnly = new RayCastInfo(ray.Start, ray.End, ray.TestMask, ray.TileMask == PlayfieldFlag.None ? PlayfieldFlag.LayerSolidAll : ray.TileMask, CollisionFlag.None);
            tilesOnly.IgnorePlayfieldBodies = true;
            return RayCast(tilesOnly, out Vector2 contact) ? contact : ray.End;
        }

        private static bool TestRect(RayCastInfo ray, Rectangle rect, bool oneWay, bool startCounts, ref float best)
        {
            if (rect.Contains(ray.Start))
            {
                if (!startCounts || best <= 0f)
                    return false;
                best = 0f;
                return true;
            }
            if (!SegmentEntry(ray.Start, ray.End, rect, out float t, out DirectionTests side))
                return false;
            if ((ray.TestMask & side) == 0)
                return false;
            if (oneWay && side != DirectionTests.Down)
                return false;
            if (t >= best)
                return false;
            best = t;
            return true;
        }

        /// <summary>
        /// Where (0..1 along the segment) it enters the rectangle, and the way it was going then
        /// (Down means it came in through the top).
        /// </summary>
        public static bool SegmentEntry(Vector2 start, Vector2 end, Rectangle rect, out float t, out DirectionTests side)
        {
            t = 0f;
            side = DirectionTests.None;
            Vector2 d = end - start;
            float tMin = 0f;
            float tMax = 1f;
            DirectionTests entry = DirectionTests.None;
            if (!Slab(start.X, d.X, rect.Left, rect.Right, ref tMin, ref tMax, ref entry, DirectionTests.Right, DirectionTests.Left))
                return false;
            if (!Slab(start.Y, d.Y, rect.Top, rect.Bottom, ref tMin, ref tMax, ref entry, DirectionTests.Down, DirectionTests.Up))
                return false;
            // A segment that starts on the box's edge and goes away from it leaves it at once: no entry.
            if (tMax <= 0f)
                return false;
            t = tMin;
            side = entry == DirectionTests.None ? DirectionTests.All : entry;
            return true;
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float tMin, ref float tMax, ref DirectionTests entry, DirectionTests positive, DirectionTests negative)
        {
            if (Math.Abs(dir) < 1e-6f)
                return origin >= min && origin <= max;
            float t1 = (min - origin) / dir;
            float t2 = (max - origin) / dir;
            DirectionTests side = dir > 0f ? positive : negative;
            if (t1 > t2)
            {
                float tmp = t1;
                t1 = t2;
                t2 = tmp;
            }
            if (t1 > tMin)
            {
                tMin = t1;
                entry = side;
            }
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }

        private static Rectangle SegmentBounds(Vector2 a, Vector2 b)
        {
            int left = (int)Math.Floor(Math.Min(a.X, b.X));
            int top = (int)Math.Floor(Math.Min(a.Y, b.Y));
            int right = (int)Math.Ceiling(Math.Max(a.X, b.X));
            int bottom = (int)Math.Ceiling(Math.Max(a.Y, b.Y));
            return new Rectangle(left, top, Math.Max(1, right - left + 1), Math.Max(1, bottom - top + 1));
        }
    }
}
