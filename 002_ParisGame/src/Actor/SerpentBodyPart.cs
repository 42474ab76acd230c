/*
 * A Serpent body segment that trails the segment ahead of it. Reset removes its weapon damage, its
 * tile and character collisions and its own motion, then enters Idle. Idle enter sets a slow drift
 * along +X. Idle process mirrors whether the parent's displacement is enabled and, once the part
 * falls PartSpacing or more behind the previous node, steers straight at that node using the
 * parent's top speed. Render priority is placed just above the root's, ordered by segment index.
 */
using Paris.Combat;
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Game.Combat;
using Paris.System.FSM;
using Microsoft.Xna.Framework;
using System;
using Paris.Damage;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Game.Effects;
using Paris.Engine.Physic;
using Paris.Game.Menu;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Scene;
using Paris.Engine.System.Input;

namespace Paris.Game.Actor
{
    public class SerpentBodyPart : SegmentedEnemyPart
    {
        public const string PROJECT_TEMPLATE = "Test\\SerpentBodyPart";

        public override void Init()
        {
            // Cleared before base.Init, like GoblinAxe does.
            _canThink = false;

            base.Init();

            // Pushback is disabled entirely, so hits never shove a segment away from the chain.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        protected override void AddStates()
        {
            base.AddStates();
        }

        public override void Reset()
        {
            base.Reset();

            _weaponDamageInfo.NullifyAttack();

            // Cause parent to handle kinematics
            if( BodyComponent != null )
            {
                // Zeroes all kinematics, so the part starts motionless; StateIdle then sets its
                // motion.
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.Displacement.Acceleration = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                BodyComponent.Displacement.Speed = Vector3.Zero;
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                // Only the Character bit is removed; any other collision flags stay as configured.
                BodyComponent.CollisionMask &= ~CollisionFlag.Character;
            }

            _fsm.SetState(CharacterStates.Idle);
        }

        protected override bool ProcessSpecialBlock(DamageInfoEx damageInfoEx)
        {
            return true;
        }

        public override float GetRenderPriority()
        {
            if( SegmentOwner == null ) return base.GetRenderPriority();
            // The offset is a fraction of one priority step, so segments stack in index order
            // without passing the next step. For example, with 4 nodes, index 2 gets the root's
            // priority plus half a step. Math.Max keeps the divisor at least 1 when the list is
            // empty.
            return SegmentOwner.Enemy.GetRenderPriority() + Renderer.Singleton.PriorityManager.PriorityStep * ((float)SegmentIndex / Math.Max(SegmentOwner.SegmentNodes.Count, 1)); // Assumes 1 stride between parent & child render priority
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    {
                        PlayAnimation("Grayblock");

                        // Move alongside parent as a means to appear attached
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        // Until PROCESS retargets it, the part drifts at 50 along +X.
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitX * 50;
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;

                        break;
                    }

                case FSM.StateStep.PROCESS:
                    {
                        BodyComponent.Enabled = true;

                        // Try to follow the parent, as parent's body might overlap us
                        var parent = (Serpent)SegmentOwner;
                        if( parent != null )
                        {
                            BodyComponent.Displacement.Enabled = parent.BodyComponent.Displacement.Enabled;

                            if( parent.BodyComponent.Displacement.Enabled ) // Need to move
                            {
                                // Each segment chases the one directly before it, for example
                                // index 3 follows index 2. Math.Max clamps index 0 to the root
                                // itself.
                                var toTarget = parent.SegmentNodes[Math.Max(SegmentIndex - 1, 0)].Enemy.Position - Position;
                                var toTargetDir = toTarget != Vector3.Zero ? Vector3.Normalize(toTarget) : Vector3.Zero;
                                // The distance is truncated to an int before comparing. Below
                                // PartSpacing, speed is left unchanged, so the part keeps its last
                                // velocity until it falls behind again.
                                var dist = (int)toTarget.Length();

                                if( dist >= parent.PartSpacing )
                                {
                                    // Facing follows the horizontal sign of the chase direction,
                                    // so moving left flips the sprite.
                                    HorizontalFlipped = toTargetDir.X < 0;

                                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                                    BodyComponent.Displacement.MaxSpeed = toTargetDir * parent.BodyComponent.Displacement.MaxSpeed.Length();
                                    BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }
}
