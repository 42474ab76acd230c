/*
 * The head of a segmented enemy, which moves along a looping angular path with a chain of pooled
 * body parts behind it. Init registers a pool of BodyPartCount parts, and SetupSegmentNodes spawns
 * that many and numbers them from 1 behind the head. Reset zeroes all motion, turns off tile and
 * playfield collision and clears the sweep state, then forces Idle. In Idle, each update turns the
 * heading angle toward a target angle, reverses at that target and picks the next one from a
 * four-step cycle. It also ramps the speed toward MovementMaxSpeed and sets velocity from the
 * angle.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    public class Serpent : SegmentedEnemy
    {
        /// <summary>
        /// false means the angle is increasing, true means it is decreasing.
        /// </summary>
        private bool _movementDirection;

        /// <summary>
        /// Angle in radians where the current sweep reverses.
        /// </summary>
        private float _movementTargetAngle;

        /// <summary>
        /// Current heading in radians, passed to Vector3FromAngle to get the direction of travel.
        /// </summary>
        private float _movementAngle;

        /// <summary>
        /// Current speed magnitude, ramped by MovementAccel and clamped to MovementMaxSpeed.
        /// </summary>
        private float _movementSpeed;

        /// <summary>
        /// Counts reversals; its value modulo 4 chooses the next target angle.
        /// </summary>
        private int _movementTurnCount;

        #region GOLib

        /// <summary>
        /// Each spawned object is cast to SerpentBodyPart, so the project at this path has to
        /// produce that type.
        /// </summary>
        [ActorPath, GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Path to body part project to spawn (NOTE: must be a compatible body part type)")]
        public string BodyPartPath { get; set; } = @"Test\SerpentBodyPart";

        /// <summary>
        /// Sets both the pool size and the number of parts spawned.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Number of body parts to put behind the head")]
        public int BodyPartCount { get; set; } = 10;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("The spacing in pixels between each piece of the body.")]
        public int PartSpacing { get; set; } = 12;

        /// <summary>
        /// Offset by the current position and drawn in green in the editor while selected.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Movement zone for the serpent.")]
        public Rectangle MovementZone { get; set; } = new Rectangle(-128, -64, 256, 128);

        /// <summary>
        /// Radians per second added to the heading angle.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Movement speed for the serpent.")]
        public float MovementAngularSpeed { get; set; } = 2.0f;

        /// <summary>
        /// Added to the speed every second until MovementMaxSpeed; with the defaults 150 and 50,
        /// the serpent reaches full speed after 1/3 s.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Movement speed for the serpent.")]
        public float MovementAccel { get; set; } = 150.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Movement speed for the serpent.")]
        public float MovementMaxSpeed { get; set; } = 50.0f;

        #endregion

        public override void Init()
        {
            _canThink = false;

            base.Init();

            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;

            // The pool holds exactly BodyPartCount parts, one for each part spawned in
            // SetupSegmentNodes.
            GameObjectPoolManager.Singleton.AddPool(BodyPartPath, BodyPartCount);
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        protected override void AddStates()
        {
            base.AddStates();
        }

        public override void SetupSegmentNodes()
        {
            base.SetupSegmentNodes();

            for (int i = 0; i < BodyPartCount; i++)
            {
                // Every part starts at the head's InitialPosition; the index passed to
                // SetupSegment counts from 1 for the first part behind the head.
                var bp = (SerpentBodyPart)GameObjectPoolManager.Singleton.SpawnObject(BodyPartPath, InitialPosition, true);
                bp.SetupSegment(this, i + 1);

                SegmentNodes.Add(bp);
            }
        }

        public override void Reset()
        {
            base.Reset();

            _weaponDamageInfo.NullifyAttack();

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.Displacement.Acceleration = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                BodyComponent.Displacement.Speed = Vector3.Zero;
                // Turning off tile collision and the playfield collision bit lets the serpent move
                // through level geometry.
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollisionMask &= ~CollisionFlag.Playfield;
            }

            _movementAngle = 0.0f;
            // The first sweep runs from 0 up to a full turn.
            _movementTargetAngle = ParisMath.TwoPi;
            _movementSpeed = 0.0f;
            _movementDirection = false;
            _movementTurnCount = 0;
            _fsm.SetState((byte)CharacterStates.Idle);
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                // The zone is drawn relative to where the serpent currently is, not where it
                // started.
                Renderer.Singleton.DrawRectangle(ParisMath.OffsetExt(MovementZone, Position), Color.Green);
            }
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    PlayAnimation("Blueblock");
                    // Entering Idle clears all motion; the update rebuilds speed from zero through
                    // the ramp.
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    break;
                case FSM.StateStep.Update:
                    {
                        // Update the angle for the movement
                        _movementAngle += MovementAngularSpeed * (_movementDirection ? -1 : 1) 
                                          * deltaTime;

                        // Closed miss of target
                        if ((!_movementDirection && _movementAngle >= _movementTargetAngle) ||
                            (_movementDirection && _movementAngle <= _movementTargetAngle))
                        {
                            // Switch to opposite direction
                            _movementDirection = !_movementDirection;
                            // Snapping to the target drops any overshoot, so each sweep starts
                            // exactly at the previous target.
                            _movementAngle = _movementTargetAngle;

                            // Increase our turn counter too
                            ++_movementTurnCount;
                            // Targets cycle with period four: after turns 1 to 4 they are 0, 3π/2,
                            // -π/2, 2π. The heading therefore goes 0→2π→0→3π/2→-π/2→2π and
                            // repeats.
                            if (_movementTurnCount % 4 < 2)
                            {
                                _movementTargetAngle = (_movementDirection) ? 0.0f : ParisMath.TwoPi;
                            }
                            else
                            {
                                _movementTargetAngle = (_movementDirection) ? -MathHelper.PiOver2 : 3.0f * MathHelper.PiOver2;
                            }
                        }

                        // Linear acceleration for the speed too until it hits the max speed (sic)
                        _movementSpeed = ParisMath.Clamp(_movementSpeed + MovementAccel * deltaTime, 0.0f,
                            MovementMaxSpeed);

                        // Our speed is then based on the angle
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        // Velocity is a unit direction at the current angle scaled by the ramped
                        // speed.
                        BodyComponent.Displacement.Speed = ParisMath.Vector3FromAngle(_movementAngle) * _movementSpeed;
                        // The cap is set equal to the velocity so it does not clamp the motion
                        // chosen here.
                        BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.Speed;

                        // Flip horizontally if going west
                        HorizontalFlipped = BodyComponent.Displacement.MaxSpeed.X < 0.0f;
                    }
                    break;
            }
        }
    }
}
