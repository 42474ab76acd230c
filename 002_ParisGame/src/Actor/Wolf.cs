/*
 * Drives a wolf enemy that does no planning and only rushes horizontally, using three states:
 * Idle, Rush and Turn, added on top of the base enemy states. Idle waits for its timer or the end
 * of the idle animation, then picks a target and either rushes forward or turns first, based on
 * CheckIfFacingWall lookaheads in both directions. Rush accelerates toward the facing side, turns
 * on reaching or nearing a wall, and periodically checks whether the target is still ahead. Turn
 * brakes, plays the turn animation, flips the facing, then goes back to Rush or Idle. Idle and
 * Turn share _rushAfterTurn and _wasHurtDuringIdle, the latter set from Hurt.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
	public class Wolf : Enemy
	{
		// Must follow the state count of Enemy!
		enum WolfStates
		{
			/// <summary>
			/// Rush and Turn are registered in this order by AddStates after the base states, and
			/// the FSM is switched to them by casting these values to byte.
			/// </summary>
			Rush = 10,
			Turn,

			Count,
		}

		/// <summary>
		/// Used in Idle to decide whether to rush straight ahead, and in Rush to choose between
		/// turning and idling once the target falls behind.
		/// </summary>
		[Category("Class"), Description("Max lookahead for walls before rushing ahead"), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public int RushWallCheckForwardMaxRange { get; set; } = 128;

		/// <summary>
		/// Lookahead on the opposite side, used in Idle when the forward path is blocked; if this
		/// side is clear the wolf turns and then rushes.
		/// </summary>
		[Category("Class"), Description("Max lookahead for walls before rushing the opposite way"), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public int RushWallCheckTurnAroundMaxRange { get; set; } = 64;

		/// <summary>
		/// Lower bound of the stop lookahead drawn at random each time Rush is entered; the drawn
		/// value lies between this and RushWallCheckStopRangeMax, so 56 to 96 with the defaults.
		/// </summary>
		[Category("Class"), Description("Max lookahead for walls before rushing the opposite way"), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public int RushWallCheckStopRangeMin { get; set; } = 56;

		[Category("Class"), Description("Max lookahead for walls before rushing the opposite way"), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public int RushWallCheckStopRangeMax { get; set; } = 96;

		[Category("Class"), Description("Duration to play the turn animation"), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public float TurnDuration { get; set; } = 0.3f;

		[Category("Sounds"), Description(""), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public SoundID RunSoundLoop { get; set; } = new SoundID("FoeHellHoundRunCycle");

		/// <summary>
		/// A target counts as blocking the path only when its Y is greater than the wolf's Y minus
		/// this value.
		/// </summary>
		private const int CHECK_TARGET_WITHIN_PATH_DISTANCE_Y = 24;
		/// <summary>
		/// In Turn, a wall closer than this starts the turn animation even while the wolf is still
		/// sliding.
		/// </summary>
		private const int TURN_AWAY_BEFORE_STOPPED_DISTANCE_X = 28;

		/// <summary>
		/// _turnStarted is set once the turn animation begins; _turnFlipFinished once the facing
		/// has been flipped, which Leaving relies on so the flip happens exactly once.
		/// </summary>
		private bool _turnStarted;
		private bool _turnFlipFinished;

		/// <summary>
		/// Counts down in Rush; once below zero the wolf checks whether the target is still in
		/// front.
		/// </summary>
		private float _recheckTargetTimer;
		/// <summary>
		/// Set by Hurt while idling or turning; Idle uses it to shorten its wait, and Turn uses it
		/// to end early.
		/// </summary>
		private bool _wasHurtDuringIdle;

		/// <summary>
		/// _rushAfterTurn is set only by Idle before turning, so turns entered from Rush end in
		/// Idle; _rushWallCheckStopRange is redrawn on each Rush entry.
		/// </summary>
		private bool _rushAfterTurn;
		private int _rushWallCheckStopRange;

		/// <summary>
		/// Defaults for the movement and delay properties; Reset may overwrite the delays, and
		/// nothing here restores them.
		/// </summary>
		public Wolf()
			: base()
		{
			RushAccel = 800;
			RushMaxSpeed = 160;
			RushTargetCheckDelayMin = .5f;
			RushTargetCheckDelayMax = 1.2f;

			StopDecel = 480;

			FallAcceleration = 800;
			FallMaxSpeed = 230;

			HurtAngryRushDelay = 0.3f;
		}

		/// <summary>
		/// Acceleration when rushing.
		/// </summary>
		[Category("Class"), Description("Acceleration when rushing."), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public float RushAccel { get; set; }

		/// <summary>
		/// Maximum speed when rushing.
		/// </summary>
		[Category("Class"), Description("Maximum speed when rushing."), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public float RushMaxSpeed { get; set; }

		/// <summary>
		/// Minimum delay before checking the target again when rushing.
		/// </summary>
		[Category("Class"), Description("Minimum delay before checking the target again when rushing."), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public float RushTargetCheckDelayMin { get; set; }

		/// <summary>
		/// Maximum delay before checking the target again when rushing.
		/// </summary>
		[Category("Class"), Description("Maximum delay before checking the target again when rushing."), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public float RushTargetCheckDelayMax { get; set; }

		/// <summary>
		/// Deceleration when stopping (idle or turning).
		/// </summary>
		[Category("Class"), Description("Deceleration when stopping (idle or turning)."), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public float StopDecel { get; set; }

		/// <summary>
		/// Maximum delay to wait before rushing, if hit
		/// </summary>
		[Category("Class"), Description("Maximum delay to wait before rushing, if hit"), GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
		public float HurtAngryRushDelay { get; set; }

		public override void Init()
		{
			_canThink = false;	// It's super basic and will rush at the first opportunity.

			base.Init();
		}

		protected override void AddStates()
		{
			base.AddStates();

			_fsm.AddState(new FSM.State(StateRush));
			_fsm.AddState(new FSM.State(StateTurn));
		}

		public override void Reset()
		{
			base.Reset();

			_weaponDamageInfo.NullifyAttack();

			_recheckTargetTimer = 0;
			_wasHurtDuringIdle = false;

			_rushAfterTurn = false;
			_rushWallCheckStopRange = 0;

			_turnStarted = false;
			_turnFlipFinished = false;

			// With the SuperEnemy code key, the hurt delay and the target recheck delays are
			// zeroed, so a hurt wolf rushes at once and Rush rechecks the target every frame; the
			// constructor values are not restored on later resets.
			if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
			{
				HurtAngryRushDelay = 0;
				RushTargetCheckDelayMax = 0;
				RushTargetCheckDelayMin = 0;
			}

			// Every reset starts the wolf in Idle, whose first pass waits on the idle animation.
			_fsm.SetState(CharacterStates.Idle);
		}

		public override bool Hurt(DamageInfo damageInfo)
		{
			// Hits during Turn count as well, so a hurt wolf cuts its turn short and reacts right
			// away.
			if (_fsm.IsInState((byte)WolfStates.Turn) || _fsm.IsInState(CharacterStates.Idle))
				_wasHurtDuringIdle = true;

			return base.Hurt(damageInfo);
		}

		/// <summary>
		/// Casts a horizontal ray from the body's collision center over range units and reports a
		/// wall ahead, treating a ray that ends at or past a playfield edge as a wall too. With
		/// checkTargetInBetween set, a target standing between the wolf and the hit point cancels
		/// the wall, so the wolf keeps charging at it. For example, facing right from X 100 with
		/// range 128 on a 200-wide playfield, the end X of 228 passes the edge and counts as a
		/// wall.
		/// </summary>
		private bool CheckIfFacingWall(bool facingRight, int range, bool checkTargetInBetween)
		{
			Vector2 startPos = ParisMath.ToVector2(BodyComponent.GetCollisionAtWorldPos().Center);
			Vector2 endPos = startPos + range * (facingRight ? 1 : -1) * Vector2.UnitX;

			RayCastInfo rayCastInfo = new RayCastInfo(startPos, endPos);

			bool checkRayAgain = false;
			Vector2 originalLedge;

			checkRayAgain = Scene2d.Active.CollisionManager.RayCast(rayCastInfo, out originalLedge);

			Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;

			// Need to also test against playfield bounds due to the raycast only colliding with tilemaps present in the collision module in collision manager (so it doesn't collide against the background alone), especially for intra-room collision.
			if (!checkRayAgain)
			{
				if ((!facingRight && endPos.X <= 0) ||
					(facingRight && endPos.X >= playfieldSize.X))
				{
					checkRayAgain = true;
				}
			}

			if (checkRayAgain)
			{
				// Check if target is blocking (within the path) before reacting to the wall. This is so (more) manual precision per room (while adding walls) isn't necessary.
				if (checkTargetInBetween && _target != null && ParisMath.IsFacingTarget(Position, !facingRight, _target.Position) && _target.Position.Y > Position.Y - CHECK_TARGET_WITHIN_PATH_DISTANCE_Y)
				{
					// Facing right with a hit at X 300 and the target at X 250, the target is in
					// the way and the wall is ignored.
					if ((!facingRight && originalLedge.X < _target.Position.X) || (facingRight && _target.Position.X < originalLedge.X))
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}


		// STATES

		protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					// A large timer, so Idle in effect waits for the idle animation to finish
					// unless a hit shortens the wait.
					_localTimer = 999;
					break;

				case FSM.StateStep.Inside:
					_localTimer -= deltaTime;

					bool isFullyIdle = (Animator.CurrentAnimationName == "Idle");
					bool isOnGround = (TimeOffGround < 0.1f);

					// Friction.
					if (isOnGround)
					{
						// Multiplying MaxSpeed by UnitY clears its X part, so StopDecel brakes the
						// wolf to a stop while it is on the ground.
						BodyComponent.Displacement.Acceleration = new Vector3(StopDecel, BodyComponent.Displacement.Acceleration.Y, 0);
						BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
					}

					// Stop when crashing against wall.
					if (BodyComponent.HasCollidedWithPlayfieldOnX)
					{
						BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(0);
						// Hitting a wall while sliding reverses the facing, so the next wall check
						// looks away from it.
						HorizontalFlipped = !HorizontalFlipped;
					}

					if (BodyComponent.Displacement.Speed.X == 0 && !isFullyIdle && isOnGround)
					{
						BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(0);
						PlayAnimation("Idle");
					}

					if (_wasHurtDuringIdle)
					{
						// A hit cuts the remaining wait to at most HurtAngryRushDelay, 0.3 seconds
						// by default.
						_localTimer = Math.Min(HurtAngryRushDelay, _localTimer);
						_wasHurtDuringIdle = false;
					}

					// Go on only once the timer expires or the idle animation has finished
					// playing.
					if (_localTimer > 0 && !(isFullyIdle && Animator.Finished))
						return;

					_target = GetTarget();
					if (_target != null)
					{
						// Rush straight ahead if no wall lies within the forward range, or if the
						// wolf faces a target farther away than that range; with a range of 128, a
						// target 200 units ahead triggers a rush even with a wall close by.
						if (!CheckIfFacingWall(IsFacingRight, RushWallCheckForwardMaxRange, true) || (IsFacingTarget() && Math.Abs(Position.X - _target.Position.X) > RushWallCheckForwardMaxRange))
						{
							_fsm.ChangeState((byte)WolfStates.Rush);
						}
						else if (!CheckIfFacingWall(!IsFacingRight, RushWallCheckTurnAroundMaxRange, true))
						{
							_rushAfterTurn = true;
							_fsm.ChangeState((byte)WolfStates.Turn);
						}
					}
					break;

				case FSM.StateStep.Leaving:
					_wasHurtDuringIdle = false;
					break;
			}
		}

		protected void StateRush(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					// The recheck delay is drawn at random between the min and max delays on each
					// rush.
					_recheckTargetTimer = ParisMath.GetRandom(BehaviorRandomizer, RushTargetCheckDelayMin, RushTargetCheckDelayMax);

					BodyComponent.Displacement.Acceleration = new Vector3(RushAccel, BodyComponent.Displacement.Acceleration.Y, 0);
					// MaxSpeed.X carries the rush direction, and its sign is later compared with
					// the side the target is on.
					BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(RushMaxSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0), IsFacingRight);

					PlayAnimation(GetWalkAnimName(true));
					_rushWallCheckStopRange = ParisMath.GetRandom(BehaviorRandomizer, RushWallCheckStopRangeMin, RushWallCheckStopRangeMax);
					break;

				case FSM.StateStep.Inside:
					if (IsVisibleOnScreen)
						AudioManager.Singleton.PlaySound(RunSoundLoop, -1);

					_recheckTargetTimer -= deltaTime;

					_target = GetTarget();

					// Turn around if hit a wall.
					if (BodyComponent.HasCollidedWithPlayfieldOnX)
					{
						BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(0);
						_fsm.ChangeState((byte)WolfStates.Turn);
						break;
					}

					// Stop just before wall.
					if (CheckIfFacingWall(IsFacingRight, _rushWallCheckStopRange, true))
					{
						_fsm.ChangeState((byte)WolfStates.Turn);
						break;
					}

					// Check if the target isn't in front anymore, and stop rushing. If there's a wall, will rush again shortly after, though.
					if (_target != null && _recheckTargetTimer < 0)
					{
						// The target's side differs from the rush direction, so it is behind; turn
						// if a wall lies ahead within the forward range and PlayfieldCollision.Y
						// is negative, otherwise go idle.
						if (Math.Sign(_target.Position.X - Position.X) != Math.Sign(BodyComponent.Displacement.MaxSpeed.X))
						{
							if (CheckIfFacingWall(IsFacingRight, RushWallCheckForwardMaxRange, true) && BodyComponent.PlayfieldCollision.Y < 0)
							{
								_fsm.ChangeState((byte)WolfStates.Turn);
							}
							else
							{
								_fsm.ChangeState(CharacterStates.Idle);
							}
							break;
						}

						// The target is still ahead, so draw a new delay and keep rushing.
						_recheckTargetTimer = ParisMath.GetRandom(BehaviorRandomizer, RushTargetCheckDelayMin, RushTargetCheckDelayMax);
					}

					break;
			}
		}

		protected void StateTurn(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					// Same braking as Idle: the X max speed is cleared and StopDecel is applied.
					BodyComponent.Displacement.Acceleration = new Vector3(StopDecel, BodyComponent.Displacement.Acceleration.Y, 0);
					BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;

					// TurnDuration only counts down after the animation starts, so it sets a
					// minimum time spent turning from that point.
					_localTimer = TurnDuration;

					_turnStarted = false;
					_turnFlipFinished = false;
					break;

				case FSM.StateStep.Inside:
					// Play the animation directly if at a wall.
					if (!_turnStarted)
					{
						// The turn starts once the wolf has stopped or is touching a wall, or when
						// a wall is within TURN_AWAY_BEFORE_STOPPED_DISTANCE_X; the target is not
						// considered here.
						if (BodyComponent.HasCollidedWithPlayfieldOnX || BodyComponent.Displacement.Speed.X == 0 || CheckIfFacingWall(IsFacingRight, TURN_AWAY_BEFORE_STOPPED_DISTANCE_X, false))
						{
							BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(0);
							PlayAnimation("Turn");

							_turnStarted = true;
						}
					}

					// Wait for the animation to be played.
					if (_turnStarted)
					{
						_localTimer -= deltaTime;

						if (Animator.CurrentAnimationName == "Turn" && Animator.Finished)
						{
							PlayAnimation("Idle");

							// The facing flips only after the turn animation ends.
							HorizontalFlipped = !HorizontalFlipped;
							_turnFlipFinished = true;
						}
					}

					// A hit ends the turn at once, even before the flip; Leaving then performs the
					// flip.
					if ((_turnStarted && _turnFlipFinished && _localTimer < 0) || _wasHurtDuringIdle)
					{
						if (_rushAfterTurn)
						{
							// The hurt flag is cleared only on the way to Rush, so a hit carried
							// into Idle still shortens its wait there.
							_wasHurtDuringIdle = false;
							_fsm.ChangeState((byte)WolfStates.Rush);
						}
						else
						{
							_fsm.ChangeState(CharacterStates.Idle);
						}
					}
					break;

				case FSM.StateStep.Leaving:
					// An interrupted turn still ends facing the other way.
					if (!_turnFlipFinished)
					{
						PlayAnimation("Idle");
						HorizontalFlipped = !HorizontalFlipped;
						_turnFlipFinished = true;
					}

					// Cleared on every exit, so a later turn entered from Rush does not rush
					// again.
					_rushAfterTurn = false;
					break;
			}
		}
	}
}
