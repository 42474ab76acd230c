/*
 * This enemy patrols left and right inside a rectangle anchored at its spawn point. When a target
 * below it enters a detection box, it stops, shakes, dives at the target, then climbs back.
 * AddStates registers four handlers, and Reset starts the cycle at Fly; the handlers run in the
 * loop Fly, Anticipation, Dive, Recovery, and back to Fly. They share the _dive* fields:
 * Anticipation fills them with the target and directions, Dive bends its heading from straight
 * down toward the target while ramping up speed, and Recovery reloads the same fields for the
 * climb. Motion comes from writing Acceleration, MaxSpeed and Speed on the body's displacement
 * each frame. Position is set directly only in the final snap of Recovery.
 */
using Microsoft.Xna.Framework;
using NLog;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.System;
using Paris.System.FSM;
using static Paris.Engine.GameObjectAttributes;

namespace Paris.Game.Actor
{
	public class Bird : Enemy
	{
		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID AttackAnticipationSound { get; set; } = new SoundID("FoeBirdPreparingAttack");

		/// <summary>
		/// Passed to the FSM as byte ids. Count has no handler here.
		/// </summary>
		enum BirdStates
		{
			Fly = 10,
			Anticipation,
			Dive,
			Recovery,
			Count
		};


		[GameObjectAttributes(PropertyScope.INSTANCE)]
		[global::System.ComponentModel.Category("Instance")]
		[global::System.ComponentModel.Description("Zone to fly back and forth in, per-instance.")]
		public Rectangle FlyZone { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Detection range for the dive attack (clamped to below / within movement zone)")]
		public Rectangle DetectionZone { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Distance from edges before declerating to a stop.")]
		public float EdgeStopDistance { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Minimum duration to fly before attacking.")]
		public float FlyMinimumDuration { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Horizontal movement acceleration when flying.")]
		public float FlyHorizontalAccel { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Horizontal movement decel when turning around during flying.")]
		public float FlyHorizontalTurnDecel { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Horizontal movement speed when flying.")]
		public float FlyHorizontalMaxSpeed { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Duration for the anticipation.")]
		public float AnticipationDuration { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Deceleration rate during the anticipation.")]
		public float AnticipationHorizontalDecel { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Acceleration of the dive attack.")]
		public float DiveAccel { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Maximum speed of the dive attack.")]
		public float DiveMaxSpeed { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Minimum distance of the dive attack (from the start position)")]
		public float DiveMinDistance { get; set; }

		/// <summary>
		/// Measured from InitialPosition.Y, not from where the dive began.
		/// </summary>
		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Stopping distance of the dive attack (from the start position)")]
		public float DiveMaxDistance { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Decleration of dive attack when stopping.")]
		public float DiveStopDecel { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Time to wait after stopping the dive attack.")]
		public float DiveStopWait { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Acceleration during the return.")]
		public float ReturnAccel { get; set; }

		[GameObjectAttributes(PropertyScope.CLASS)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Max speed during the return.")]
		public float ReturnMaxSpeed { get; set; }

		/// <summary>
		/// Non-zero only while the bird shakes during anticipation.
		/// </summary>
		public override Vector3 AnimationOffset { get { return _animationOffset; } }

		readonly Vector3 _diveStartPositionOffset = new Vector3(0, 16, 0);
		readonly Vector3 _diveTargetPositionOffset = new Vector3(0, 30, 0);

		const float TURN_DURATION = 0.3f;

		Vector3 _animationOffset;
		Vector3 _diveStartPosition;
		Vector3 _diveCurrentDirection;
		Vector3 _diveStartDirection;
		Vector3 _diveTargetDirection;
		Vector3 _diveTargetPosition;
		/// <summary>
		/// Blend factor, from 0 to 1 during Dive, between _diveStartDirection and
		/// _diveTargetDirection.
		/// </summary>
		float _diveDirectionRatio;
		/// <summary>
		/// Fraction of the maximum speed. Dive keeps it clamped to 0–1.
		/// </summary>
		float _diveSpeedRatio;
		bool _diveStop;
		/// <summary>
		/// Makes the anticipation sound play only once per anticipation.
		/// </summary>
		bool _hasStartedAnticipation;

		public Bird()
		{
			FlyZone = new Rectangle(-128, 0, 256, 16);
			DetectionZone = new Rectangle(-40, 0, 80, 96);

			EdgeStopDistance = 32.0f;
			FlyMinimumDuration = 1.5f;
			FlyHorizontalAccel = 150.0f;
			FlyHorizontalMaxSpeed = 90.0f;
			FlyHorizontalTurnDecel = 200.0f;
			AnticipationDuration = 0.8f;
			AnticipationHorizontalDecel = 150.0f;
			DiveAccel = 500.0f;
			DiveMaxSpeed = 300.0f;
			DiveMinDistance = 16.0f;
			DiveMaxDistance = 72.0f;
			DiveStopDecel = 900.0f;
			DiveStopWait = 0.4f;
			ReturnAccel = 140.0f;
			ReturnMaxSpeed = 200.0f;
		}

		public override void Init()
		{
			_canThink = false;
			base.Init();

			_pushback.CanPushbackBeMirrored = false;
		}

		protected override void AddStates()
		{
			base.AddStates();

			_fsm.AddState(new FSM.State(StateFly));
			_fsm.AddState(new FSM.State(StateAnticipation));
			_fsm.AddState(new FSM.State(StateDive));
			_fsm.AddState(new FSM.State(StateRecovery));
		}

		public override void Reset()
		{
			base.Reset();
			_weaponDamageInfo.NullifyAttack();
			_animationOffset = Vector3.Zero;

			PlayAnimation("Fly", false);

			// The bird starts already at full patrol speed in its facing direction, so it does not
			// accelerate from rest after a reset.
			if (BodyComponent != null)
			{
				BodyComponent.Displacement.ResetSpeed();
				BodyComponent.Displacement.Acceleration = FlyHorizontalAccel * Vector3.UnitX;
				BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(FlyHorizontalMaxSpeed * Vector3.UnitX, IsFacingRight);
				BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;

				// Tile collision is removed from both the flags and the mask, so the bird moves
				// through level geometry.
				BodyComponent.CollideWithTiles = PlayfieldFlag.NONE;
				BodyComponent.CollisionMask &= ~CollisionFlag.TILE;
			}

			// With this key set, the bird attacks with no anticipation and no minimum patrol time.
			// Nothing here restores the two values, so they stay zero for this object afterwards.
			if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy) == true)
			{
				AnticipationDuration = 0f;
				FlyMinimumDuration = 0f;
			}

			_fsm.SetState((byte)BirdStates.Fly);
		}

		public override string GetIdleAnimName()
		{
			return ("Fly");
		}

		public override void RenderDebug()
		{
			base.RenderDebug();

			RenderFlyZone();
		}

		public override void RenderEditor()
		{
			base.RenderEditor();

			if (Selected == true)
			{
				RenderFlyZone();
			}
		}

		/// <summary>
		/// Draws the fly zone in blue and the detection zone in red. In editor mode the detection
		/// zone is unclamped and moves with the bird's position; in game the clamped detection zone
		/// is shown.
		/// </summary>
		private void RenderFlyZone()
		{
			Rectangle flyZone = ContextManager.Singleton.EditorMode == true ? ParisMath.OffsetExt(FlyZone, this) : FlyZoneAtWorldPos;
			Rectangle detectZone = ContextManager.Singleton.EditorMode == true ? DetectionZoneAtWorldPos : GetClampedDetectionZone();

			Renderer.Singleton.DrawBox(flyZone, Color.FromNonPremultiplied(0, 0, 255, 127));
			Renderer.Singleton.DrawBox(detectZone, Color.FromNonPremultiplied(255, 0, 0, 127));
		}

		public Rectangle FlyZoneAtWorldPos { get { return ParisMath.OffsetExt(FlyZone, InitialPosition); } }
		public Rectangle DetectionZoneAtWorldPos { get { return ParisMath.OffsetExt(DetectionZone, Position); } }

		/// <summary>
		/// Only the horizontal edges are trimmed to the world fly zone; the vertical extent is
		/// kept. Example with default sizes and spawn at x = 0, so the fly zone spans -128 to 128:
		/// a bird at x = 110 gets a detection box of 70 to 150. Its width is cut by 22, giving 70
		/// to 128.
		/// </summary>
		private Rectangle GetClampedDetectionZone()
		{
			Rectangle flyZone = FlyZoneAtWorldPos;
			Rectangle detectZone = DetectionZoneAtWorldPos;

			if (detectZone.Left < flyZone.Left)
			{
				int offset = flyZone.Left - detectZone.Left;
				detectZone.X += offset;
				detectZone.Width -= offset;
			}
			if (detectZone.Right > flyZone.Right)
			{
				detectZone.Width -= detectZone.Right - flyZone.Right;
			}
			return detectZone;
		}

		/// <summary>
		/// Re-aims the patrol speed limit after a facing change, mirrored through InvertFacing by
		/// IsFacingRight.
		/// </summary>
		public void ApplyFacingChange()
		{
			BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(FlyHorizontalMaxSpeed * Vector3.UnitX, IsFacingRight);
		}

		public void StateFly(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.ENTER:
					{
						PlayAnimation("Fly", false);
						_localTimer = 0f;

						BodyComponent.Displacement.Acceleration = new Vector3(FlyHorizontalAccel, 0, 0);
						BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(FlyHorizontalMaxSpeed * Vector3.UnitX, IsFacingRight);

						break;
					}
				case FSM.StateStep.UPDATE:
					{
						_localTimer += deltaTime;

						Rectangle flyZone = FlyZoneAtWorldPos;

						// Only the edge the bird is facing is checked, so a bird moving away from
						// an edge is not braked. A zero MaxSpeed with the turn deceleration brakes
						// it toward a stop.
						if (IsFacingRight == false && Position.X < flyZone.Left + EdgeStopDistance ||
							IsFacingRight == true && Position.X > flyZone.Right - EdgeStopDistance)
						{
							BodyComponent.Displacement.Acceleration = FlyHorizontalTurnDecel * Vector3.UnitX;
							BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						}

						// Once braking reaches exactly zero horizontal speed, the bird flips and
						// accelerates back toward the other side.
						if (BodyComponent.Displacement.Speed.X == 0)
						{
							HorizontalFlipped = !HorizontalFlipped;

							BodyComponent.Displacement.Acceleration = new Vector3(FlyHorizontalAccel, 0, 0);
							BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(FlyHorizontalMaxSpeed * Vector3.UnitX, IsFacingRight);
						}

						// The target is refreshed every patrol frame. An attack starts only when
						// the bird is on screen, the target's collision box top lies below the
						// spawn height, that box overlaps the clamped detection zone, and
						// FlyMinimumDuration has passed since entering Fly.
						if((_target = GetTarget()) != null)
						{
							Rectangle targetRect = _target.BodyComponent.GetCollisionAtWorldPos();
							Rectangle detectZone = GetClampedDetectionZone();

							if (IsVisibleOnScreen == true &&
								targetRect.Y > InitialPosition.Y &&
								detectZone.Intersects(targetRect) == true
								&& _localTimer >= FlyMinimumDuration)
							{
								_fsm.ChangeState((byte)BirdStates.Anticipation);
							}
						}

						break;
					}
			}
		}

		public void StateAnticipation(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.ENTER:
					{
						// Brakes horizontally to a stop before the shake begins.
						BodyComponent.Displacement.Acceleration = new Vector3(AnticipationHorizontalDecel, 0, 0);
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						_localTimer = 0f;

						_hasStartedAnticipation = false;
						break;
					}
				case FSM.StateStep.UPDATE:
					{
						// The shake starts only once the bird has stopped. The timer below runs
						// all along, so braking time counts toward AnticipationDuration.
						if (BodyComponent.Displacement.Speed == Vector3.Zero)
						{
							if (_hasStartedAnticipation == false)
							{
								AudioManager.Singleton.PlaySound(AttackAnticipationSound);
								_hasStartedAnticipation = true;
							}
				
							// The offset's angle swings between -π and π at 30 radians per second
							// of timer.
							_animationOffset = ParisMath.Vector3FromAngle((float)global::System.Math.Sin(_localTimer * 30) * (float)global::System.Math.PI);
						}

						_localTimer += deltaTime;

						if (_localTimer >= AnticipationDuration)
						{
							_animationOffset = Vector3.Zero;

							if (_target != null)
							{
								Rectangle flyZone = FlyZoneAtWorldPos;

								Rectangle targetRect = _target.BodyComponent.GetCollisionAtWorldPos();
								_diveTargetPosition = ParisMath.ToVector3(targetRect.Center);

								// A target outside the patrol width gets a straight-down dive at
								// the bird's own X.
								if (_diveTargetPosition.X < flyZone.Left || _diveTargetPosition.X > flyZone.Right)
								{
									_diveTargetPosition.X = Position.X;
								}

								_diveStartDirection = Vector3.UnitY;
								_diveStartPosition = Position;

								Vector3 diff = _diveTargetPosition - Position;
								// Pushes the aim point down so the dive covers at least
								// DiveMinDistance vertically. Example: bird at Y 100, target
								// centre at Y 105, minimum 16, so diff.Y is 5, 11 is added, and
								// the target Y becomes 116.
								if (diff.Y < DiveMinDistance)
								{
									float ydiff = DiveMinDistance - diff.Y;
									diff.Y += ydiff;
									_diveTargetPosition.Y += ydiff;
								}

								// A zero offset falls back to straight down, so Normalize never
								// gets a zero vector.
								_diveTargetDirection = diff != Vector3.Zero ? Vector3.Normalize(diff) : Vector3.UnitY;
								_diveCurrentDirection = _diveStartDirection;

								// Within 1 unit horizontally the current facing is kept.
								if (global::System.Math.Abs(_target.Position.X - Position.X) > 1)
								{
									HorizontalFlipped = _target.Position.X < Position.X;
								}

								_fsm.ChangeState((byte)BirdStates.Dive);
							}
							else
							{
								// No more target
								_fsm.ChangeState((byte)BirdStates.Fly);
							}
						}
						break;
					}
			}
		}

		public void StateDive(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.ENTER:
					{
						// Motion is zeroed so the dive starts from rest and heads straight down.
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						_localTimer = 0f;
						_diveDirectionRatio = 0f;
						_diveSpeedRatio = 0f;
						_diveStop = false;

						PlayAnimation("Attack", false);
						AudioManager.Singleton.PlaySound(AttackSound);
						break;
					}
				case FSM.StateStep.UPDATE:
					{
						Rectangle flyZone = FlyZoneAtWorldPos;

						// The dive stops in three cases. The first is when the attack box hits the
						// target's vulnerability box. The second is when the bird is
						// DiveMaxDistance below its spawn height. The third is when it has passed
						// the aim X and is at least 32 units beyond it. In a straight-down dive
						// the start and target X signs start at zero, so 32 units of horizontal
						// drift also stop it.
						if((_target != null && _target.GetVulnerabilityBox().Intersects(GetAttackBox()) == true) ||
							Position.Y >= InitialPosition.Y + DiveMaxDistance ||
							(global::System.Math.Sign(_diveTargetPosition.X - _diveStartPosition.X) != global::System.Math.Sign(_diveTargetPosition.X - Position.X) &&
							global::System.Math.Abs(_diveTargetPosition.X - Position.X) >= 32))
						{
							_diveStop = true;
						}

						if(_diveStop == true)
						{
							// While stopping, the bird changes state only after both DiveStopWait
							// has passed since the stop began and the speed ratio has reached
							// zero. With the defaults the 0.4 s wait is the longer of the two.
							_diveSpeedRatio = DiveMaxSpeed > 0 ? ParisMath.Clamp(_diveSpeedRatio - (deltaTime * DiveStopDecel / DiveMaxSpeed), 0f, 1f) : 0f;

							_localTimer += deltaTime;
							if(_localTimer >= DiveStopWait && _diveSpeedRatio <= 0f)
							{
								_fsm.ChangeState((byte)BirdStates.Recovery);
							}
						}
						else
						{
							_diveSpeedRatio = DiveMaxSpeed > 0 ? ParisMath.Clamp(_diveSpeedRatio + (deltaTime * DiveAccel / DiveMaxSpeed), 0f, 1f) : 0f;
						}

						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						// Speed and MaxSpeed are set equal with zero acceleration, so the
						// displacement moves at exactly this velocity. The velocity uses the
						// direction from the previous frame, because the direction is updated
						// after this line.
						BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed = _diveCurrentDirection * (_diveSpeedRatio * DiveMaxSpeed);

						// The direction blend runs 1.5 times faster than the speed ratio, so the
						// heading reaches the target direction first.
						_diveDirectionRatio = DiveMaxSpeed > 0 ? ParisMath.Clamp(_diveDirectionRatio + (deltaTime * DiveAccel / DiveMaxSpeed) * 1.5f, 0f, 1f) : 0f;
						_diveCurrentDirection = ParisMath.Lerp(_diveStartDirection, _diveTargetDirection, _diveDirectionRatio);
						break;
					}
			}
		}

		public void StateRecovery(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.ENTER:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

						// Recovery continues horizontally on the side the dive leaned toward.
						// After a straight-down dive, hdir is 0 and the aim point is directly
						// above.
						int hdir = global::System.Math.Sign(_diveTargetDirection.X);
						Rectangle flyZone = FlyZoneAtWorldPos;

						// The return point is 32 units further along that side, clamped into the
						// fly zone, at spawn height.
						_diveTargetPosition = new Vector3(ParisMath.Clamp(Position.X + (hdir * 32), flyZone.Left, flyZone.Right), InitialPosition.Y, 0);

						_diveStartDirection = Vector3.UnitX * hdir;
						_diveTargetDirection = Vector3.Normalize(_diveTargetPosition - Position);
						_diveCurrentDirection = _diveStartDirection;

						_diveDirectionRatio = 0f;
						_diveSpeedRatio = 0f;
						_diveStop = false;

						break;
					}
				case FSM.StateStep.UPDATE:
					{
						Rectangle flyZone = FlyZoneAtWorldPos;

						// The ratio grows by ReturnAccel / ReturnMaxSpeed per second, which is 0.7
						// with the defaults.
						_diveSpeedRatio = ReturnMaxSpeed > 0 ? global::System.Math.Min(_diveSpeedRatio + (deltaTime * ReturnAccel / ReturnMaxSpeed), ReturnMaxSpeed) : 0f;

						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						// The climb follows the straight line toward the return point set on
						// enter.
						BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed = _diveTargetDirection * (_diveSpeedRatio * ReturnMaxSpeed);

						_diveDirectionRatio = DiveMaxSpeed > 0 ? global::System.Math.Min(_diveDirectionRatio + (deltaTime * ReturnAccel / ReturnMaxSpeed), 1f) : 0f;
						_diveCurrentDirection = ParisMath.Lerp(_diveStartDirection, _diveTargetDirection, global::System.Math.Min(_diveDirectionRatio * 1.2f, 1f));

						// Once back at or above spawn height, the bird's Y is snapped to the spawn
						// line so patrol resumes at that height. Motion is zeroed before the
						// switch to Fly.
						if (Position.Y <= InitialPosition.Y || _diveStop == true)
						{
							_diveStop = true;
							Position = new Vector3(Position.X, global::System.Math.Max(Position.Y, InitialPosition.Y), 0);

							BodyComponent.Displacement.Acceleration = Vector3.Zero;
							BodyComponent.Displacement.Speed = Vector3.Zero;
							BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

							_fsm.ChangeState((byte)BirdStates.Fly);
						}
						break;
					}
			}
		}
	}
}
