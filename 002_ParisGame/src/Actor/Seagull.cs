/*
 * A decorative bird driven by a three-state machine. Idle waits a random 2–6 s, counting down only
 * while on screen, then switches to Walk. Walk flips facing, walks briefly, decelerates and
 * returns to Idle. Both Idle and Walk call ShouldFlyAway each tick. That check triggers flight
 * after more than 0.1 s off the ground, after a witnessed on-screen paladin spell, or when a
 * visible player or dangerous actor comes within a computed radius or its attack box touches a
 * 32-unit circle. FlyAway turns away from the threat, launches at a random angle with collisions
 * off, and deactivates the bird once it leaves the screen. Reset, which is also used for
 * checkpoint reset, restores ground collision and the Idle state.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System;
using Paris.System.FSM;
using System;
using Paris.Game.Actor.Objects;
using Paris.Game.Data;
using MessageInfoType = Paris.Engine.Messaging.MessageExtraInfo;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Playfield;


namespace Paris.Game.Actor
{
	/// <summary>
	/// A bird which walks, flies and observes the hunt.
	/// When something disruptive happens it will fly away.
	/// </summary>
	public class Seagull : Actor2d, ICheckpointedObject
	{
		/// <summary>
		/// Values fed into BodyComponent.Displacement; FALL_MAX_DURATION is compared with
		/// _timeOffGround to detect falling off a ledge.
		/// </summary>
		private const float WALK_ACCEL = 120.0f;
		private const float WALK_SPEED = 20.0f;
		private const float WALK_DECEL = 300.0f;
		private const float FALL_ACCEL = 900.0f;
		private const float FALL_SPEED = 100.0f;
		private const float FALL_MAX_DURATION = 0.1f;

		// Avoid idling for too long
		// When in idle, start walking after 2 to 6 seconds
		private const float WALK_DELAY_MIN = 2.0f;
		private const float WALK_DELAY_MAX = 2.0f + 4.0f;

		// Avoid walking off portable platforms
		// Switch at a random time or when hitting wall, max ~1.2 seconds
		private const float WALK_DURATION_MIN = 0.5f;
		private const float WALK_DURATION_MAX = WALK_DURATION_MIN + 0.7f;
		private const int   TURN_AROUND_CHECK_MIN = 1;
		private const int   TURN_AROUND_CHECK_MAX = 3;

		// Fly buildup
		private const float FLY_ACCEL_INITIAL = 30.0f;
		private const float FLY_ACCEL_TAKEOFF = 120.0f;
		private const float FLY_ANGLE_MIN = 30.0f;
		private const float FLY_ANGLE_MAX = 85.0f;
		private const float FLY_MAX_SPEED = 350.0f;

		// How close must a threat get before we fly off?
		// Perception is based on screen visibility and should be close
		private const float FLY_AWAY_FAST_DROP_DISTANCE_BONUS = 11 * 4;
		private const float FLY_AWAY_THREAT_DISTANCE_BONUS = 3 * 4;
		private const float FLY_AWAY_LARGE_DISTANCE_BONUS = 4 * 4;
		private const float FLY_AWAY_NORMAL_DISTANCE = 5 * 4;
		private const float FLY_AWAY_ATTACKBOX_DISTANCE = 8 * 4;

		// Detect direction to turn around
		// Done randomly only with a few checks during walking
		private int _turnAroundCheckNext;

		// Fly away
		private bool _witnessedSpell;
		/// <summary>
		/// The actor that triggered flight, used to choose the flight direction; it stays null when
		/// a fall or a spell triggered it.
		/// </summary>
		private GameObject2d _threat;

		// Fly plume
		private float _flySpeedRatio;
		/// <summary>
		/// Number of Rapidfly plays left before the takeoff acceleration and the Fly animation
		/// begin.
		/// </summary>
		private int _flyInitialLoopCount;

		private enum States
		{
			Idle,
			Walk,
			FlyAway,
			Count
		}

		public Seagull() : base() { }

		public override void Init()
		{
			base.Init();
		}

		public override void Uninit()
		{
			base.Uninit();
		}

		protected override void AddStates()
		{
			base.AddStates();

			_fsm.AddState(new FSM.State(StateIdle));
			_fsm.AddState(new FSM.State(StateWalk));
			_fsm.AddState(new FSM.State(StateFlyAway));
		}

		protected override void AddMessageLinks()
		{
			base.AddMessageLinks();

			// PlayerCastSpell is read below as a paladin spell cast.
			LinkMessage((int)GameMessageType.PlayerCastSpell);
		}

		public override void Reset()
		{
			base.Reset();

			if (BodyComponent != null)
			{
				// Collide with the playfield while on the ground
				BodyComponent.CollisionMask = CollisionFlag.Playfield;
				// After the mask changes, the body is invalidated in the collision manager, as
				// FlyAway also does when it clears the mask.
				Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
			}

			_turnAroundCheckNext = ParisMath.GetRandom(TURN_AROUND_CHECK_MIN, TURN_AROUND_CHECK_MAX);

			_witnessedSpell = false;
			_threat = null;

			Animator.CurrentAnimationName = "Idle";
			// A random start frame keeps several seagulls from animating in lockstep.
			Animator.CurrentFrameID = ParisMath.GetRandom(0, Animator.CurrentAnimationFrameCount - 1);

			_fsm.SetState((byte)States.Idle);
		}

		#region ICheckpointedObject members

		public void ResetCheckpoint()
		{
			Reset();
		}

		public void ActivatedCheckpoint(Checkpoint checkpoint)
		{
		}

		public void DeactivatedCheckpoint(Checkpoint checkpoint)
		{
		}

		#endregion

		public override void ProcessMessage(ParisObject sender, int messageType, MessageInfoType param)
		{
			base.ProcessMessage(sender, messageType, param);

			if ( messageType == (int)GameMessageType.PlayerCastSpell )
			{
				// The direct cast means a PlayerCastSpell payload must be
				// PaladinCastSpellMessageInfo; only visible paladins in this bird's scene count.
				var pcsmi = (PaladinCastSpellMessageInfo)param;
				if ( pcsmi.Paladin.Scene == Scene && pcsmi.Paladin.IsVisibleOnScreen )
				{
					_witnessedSpell = true;
				}
			}
		}

		private bool ShouldFlyAway()
		{
			// More than 0.1 s without ground means the bird has stepped off an edge, so it flies
			// instead of falling.
			if (_timeOffGround > FALL_MAX_DURATION)
			{
				return true;
			}

			if (_witnessedSpell)
			{
				return true;
			}

			var gameObjectDataList = Scene2d.Active.GameObject2dList;
			var myPosition = Position2D;

			for (int i = 0; i < gameObjectDataList.Count; ++i)
			{
				var actor = gameObjectDataList[i].GameObject;
				if (!actor.Active)
				{
					continue;
				}

				var player = actor as Player;
				// An actor counts as a threat when flag value 4 is set in its default attack box
				// type and it has damage info at index 0.
				bool isThreat = ((int)actor.GetAttackBoxDefaultType() & 4) != 0 && actor.GetAttackBoxDamageInfo(0) != null;
				if (isThreat || player != null && player.BodyComponent.Enabled)
				{
					if ( actor.IsVisibleOnScreen )
					{
						var paladin = player as Paladin;
						// A backstepping paladin is treated as a threat, which adds the threat
						// bonus to the radius.
						if ( paladin != null && paladin.IsBackstepping )
						{
							isThreat = true;
						}

						float lengthSq = (actor.Position2D - myPosition).LengthSquared();
						float originalDistance = FLY_AWAY_NORMAL_DISTANCE + (player != null && player.BodyComponent.Displacement.Speed.Y >= 400 ? FLY_AWAY_FAST_DROP_DISTANCE_BONUS : 0) + (paladin != null ? FLY_AWAY_LARGE_DISTANCE_BONUS : 0) + (isThreat ? FLY_AWAY_THREAT_DISTANCE_BONUS : 0);
						float distance = originalDistance;
						float distanceSq = distance * distance;
						if ( lengthSq < distanceSq )
						{
							_threat = actor;
							return true;
						}

						// Even outside the radius, any non-empty attack box that intersects a
						// 32-unit circle around the bird triggers flight.
						for (int attackBoxIdx = 0; attackBoxIdx < actor.GetAttackBoxCount(); ++attackBoxIdx)
						{
							var attackBox = actor.GetAttackBox(attackBoxIdx);
							if (attackBox != Rectangle.Empty && ParisMath.IntersectsCircle(attackBox, myPosition, FLY_AWAY_ATTACKBOX_DISTANCE))
							{
								_threat = actor;
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		public void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entry:
					// The countdown and the flight checks below run only while the bird is
					// visible, so an off-screen gull stays idle.
					_localTimer = ParisMath.GetRandom(WALK_DELAY_MIN, WALK_DELAY_MAX);

					Animator.CurrentAnimationName = "Idle";

					BodyComponent.Displacement.Acceleration = new Vector3(WALK_DECEL, FALL_ACCEL, 0);
					BodyComponent.Displacement.MaxSpeed = new Vector3(0, FALL_SPEED, 0);
					break;
				case FSM.StateStep.Repeat:
					if (IsVisibleOnScreen)
					{
						_localTimer -= deltaTime;
						if (_localTimer <= 0)
						{
							_fsm.ChangeState((int)States.Walk);
						}

						UpdateGroundDetection(deltaTime);
						if (ShouldFlyAway())
						{
							_fsm.ChangeState((int)States.FlyAway);
						}
					}

					break;
			}
		}

		private void StateWalk(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entry:
					// Each walk flips facing, so consecutive walks alternate direction.
					HorizontalFlipped = !HorizontalFlipped;

					Animator.CurrentAnimationName = "Walk";

					BodyComponent.Displacement.Acceleration = new Vector3(WALK_ACCEL, FALL_ACCEL, 0);
					BodyComponent.Displacement.Speed = ParisMath.WithX(BodyComponent.Displacement.Speed, 0);
					// InvertFacing signs the X speed limit by facing, so walking moves toward the
					// direction the bird faces.
					BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WALK_SPEED, FALL_SPEED, 0), IsFacingRight);
					_localTimer = ParisMath.GetRandom(WALK_DURATION_MIN, WALK_DURATION_MAX);
					break;
				case FSM.StateStep.Repeat:
					_localTimer -= deltaTime;
					// Hitting a wall ends the walk at once and stops horizontal motion.
					if (BodyComponent.HasCollidedWithPlayfieldOnX)
					{
						_localTimer = 0;
						_turnAroundCheckNext = 0;
						BodyComponent.Displacement.Speed = ParisMath.WithX(BodyComponent.Displacement.Speed, 0);
					}

					if (_localTimer <= 0)
					{
						// Once walk time runs out, the bird decelerates at WALK_DECEL and returns
						// to Idle only when X speed reaches exactly zero.
						BodyComponent.Displacement.Acceleration = ParisMath.WithX(BodyComponent.Displacement.Acceleration, WALK_DECEL);
						BodyComponent.Displacement.MaxSpeed = ParisMath.WithX(BodyComponent.Displacement.Acceleration, 0);
						if (Math.Abs(BodyComponent.Displacement.Speed.X) == 0)
						{
							_fsm.ChangeState((int)States.Idle);
						}
					}

					UpdateGroundDetection(deltaTime);
					if (ShouldFlyAway())
					{
						_fsm.ChangeState((int)States.FlyAway);
					}

					break;
			}
		}

		private void StateFlyAway(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entry:
					Animator.CurrentAnimationName = "Rapidfly";
					Animator.CurrentFrameID = ParisMath.GetRandom(0, Animator.CurrentAnimationFrameCount - 1);

					// Without a threat the bird simply flips facing. With a threat, a threat on
					// the left sets HorizontalFlipped false and one on the right sets it true;
					// equal X keeps the flipped value.
					HorizontalFlipped = !HorizontalFlipped;
					if (_threat != null)
					{
						if (_threat.Position.X < Position.X)
						{
							HorizontalFlipped = false;
						}
						else if (_threat.Position.X > Position.X)
						{
							HorizontalFlipped = true;
						}
					}

					float angleRadians = ParisMath.GetRandom(ParisMath.DegreeToRadian(FLY_ANGLE_MIN), ParisMath.DegreeToRadian(FLY_ANGLE_MAX));
					// Mirrors the angle by facing; for example, with 45° the speed direction is
					// -45° when facing right and 180° + 45° = 225° when facing left.
					float speedAngleRadians = (IsFacingRight ? 0.0f : ParisMath.PI) + (IsFacingRight ? -1 : 1) * angleRadians;
					_flySpeedRatio = ParisMath.GetRandom(0.9f, 1.3f);

					// Slow initial acceleration of 30 × ratio lasts for two Rapidfly plays; the
					// Repeat step then raises it to 120 × ratio.
					BodyComponent.Displacement.Acceleration = new Vector3(FLY_ACCEL_INITIAL, FLY_ACCEL_INITIAL, 0.0f) * _flySpeedRatio;
					BodyComponent.Displacement.MaxSpeed = FLY_MAX_SPEED * ParisMath.Vector3FromAngle(speedAngleRadians) * _flySpeedRatio;
					BodyComponent.Displacement.Speed = Vector3.Zero;

					// Pass through walls while flying away
					BodyComponent.CollisionMask = 0;
					Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);

					_flyInitialLoopCount = 2;
					break;
				case FSM.StateStep.Repeat:
					if (Animator.CurrentAnimationName == "Rapidfly" && Animator.Finished)
					{
						--_flyInitialLoopCount;
						if (_flyInitialLoopCount <= 0)
						{
							BodyComponent.Displacement.Acceleration = new Vector3(FLY_ACCEL_TAKEOFF, FLY_ACCEL_TAKEOFF, 0.0f) * _flySpeedRatio;
							Animator.CurrentAnimationName = "Fly";
							Animator.CurrentFrameID = ParisMath.GetRandom(0, Animator.CurrentAnimationFrameCount - 1);
						}
					}

					// Leaving the screen deactivates the bird; Reset later restores its ground
					// state.
					if (!IsVisibleOnScreen)
					{
						Active = false;
					}

					break;
			}
		}
	}
}
