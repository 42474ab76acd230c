/*
 * A body or tail segment of a segmented boss that never steers itself: each Idle update copies
 * position, depth and flip flags from the head's movement offset for its segment index. The stored
 * depth then feeds the boss's render priority. HandleTurn, driven from elsewhere, plays a turn
 * animation and a short delay before the sprite is flipped to a target orientation. While dying,
 * the part follows its owner's visibility for as long as the owner stays active.
 */
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
	public class PazuzuGiantBodyPart : SegmentedEnemyPart
	{
		private const float TURN_DELAY_BODY = 0.1f;
		private const float TURN_DELAY_TAIL = 0.1f;

		private bool _turnTargetHorizontalFlip;
		private bool _turnTargetVerticalFlip;
		private bool _turnAnimationFinished;
		private float _turnTimer;

		private float _partDepth;

		public PazuzuGiantHead Head { get { return (PazuzuGiantHead)SegmentOwner; } }
		public PazuzuBoss Boss { get { return Head.Boss; } }
		/// <summary>
		/// The tail is the segment whose index equals the head's BodyPartCount; with 5 body parts,
		/// index 5 is the tail. There must be an owner before Head is read.
		/// </summary>
		public bool IsTail { get { return (SegmentOwner != null) && (SegmentIndex == Head.BodyPartCount); } }

		public override bool SpawnDefaultVFXOnDeath
		{
			get { return false; }
		}

		public override bool CanBeAffectedBySpell
		{
			get { return false; }
		}

		//////////////////////////////////////////////////////////////////////////
		public override void Init()
		{
			// The part gets no thinking of its own; its movement comes from the head through
			// ApplyMovement.
			_canThink = false;
			base.Init();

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
			if (BodyComponent != null)
			{
				BodyComponent.Displacement.ResetSpeed();
				// With displacement off and collision with tiles and general bodies cleared, the
				// position changes only when ApplyMovement writes it.
				BodyComponent.Displacement.Enabled = false;
				BodyComponent.CollideWithTiles = PlayfieldFlag.NONE;
				BodyComponent.CollisionMask &= ~CollisionFlag.General;
			}
			// Setting the targets to the current flips leaves HandleTurn idle until they differ,
			// and the timer starts at its full delay.
			_turnTargetHorizontalFlip = HorizontalFlipped;
			_turnTargetVerticalFlip = VerticalFlipped;
			_turnAnimationFinished = true;
			_turnTimer = IsTail ? TURN_DELAY_TAIL : TURN_DELAY_BODY;

			_fsm.SetState(CharacterStates.Idle);
		}

		protected override bool ProcessSpecialBlock(DamageInfoEx damageInfoEx)
		{
			return true;
		}

		public override void OnMovedOutsideScene()
		{ }

		public override float GetRenderPriority()
		{
			if ((SegmentOwner == null) || (Boss == null))
				return base.GetRenderPriority();

			// Uses the depth last written by ApplyMovement, so the order of parts follows the
			// head's offsets.
			return Boss.GetPartPriority(_partDepth, SegmentIndex);
		}

		//////////////////////////////////////////////////////////////////////////
		public override string GetIdleAnimName()
		{
			if (IsTail)
				return "Tail";
			else
				return "Segment";
		}

		//////////////////////////////////////////////////////////////////////////
		public override void SetupSegment(ISegmentedEnemyRoot owner, int index)
		{
			base.SetupSegment(owner, index);
			PlayAnimation(GetIdleAnimName(), false, 1f);
		}

		//////////////////////////////////////////////////////////////////////////
		public void HandleTurn(float deltaTime)
		{
			// "Segment" switches to "Segmentturn" and waits for it to finish, then pauses on its
			// last frame. Any other animation, such as "Tail", goes straight to the countdown.
			if ((HorizontalFlipped != _turnTargetHorizontalFlip) || (VerticalFlipped != _turnTargetVerticalFlip))
			{
				//Handle animation
				if (Animator.CurrentAnimationName == "Segment")
				{
					Animator.CurrentAnimationName = "Segmentturn";
				}
				else if (Animator.CurrentAnimationName == "Segmentturn")
				{
					if (Animator.Finished)
					{
						_turnAnimationFinished = true;
						Animator.Paused = true;
					}
				}
				else
				{
					_turnAnimationFinished = true;
				}

				//Turn on sprite
				if (_turnAnimationFinished)
				{
					// At 60 fps the 0.1 s delay runs out about six frames after the turn animation
					// ends. The flips are then applied and the timer is rearmed.
					_turnTimer -= deltaTime;
					if (_turnTimer <= 0.0f)
					{
						Animator.CurrentAnimationName = GetIdleAnimName();
						HorizontalFlipped = _turnTargetHorizontalFlip;
						VerticalFlipped = _turnTargetVerticalFlip;
						_turnAnimationFinished = false;
						_turnTimer = IsTail ? TURN_DELAY_TAIL : TURN_DELAY_BODY;
					}
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public void ApplyMovement()
		{
			PazuzuBoss.PartOffset offset = Head.GetMovementOffset(SegmentIndex);
			// An invalid offset leaves the part where it last was.
			if (offset.Valid)
			{
				Position =	offset.Position.ToVector3();
				_partDepth = offset.Depth;
				HorizontalFlipped = offset.HorizontalFlipped;
				VerticalFlipped = offset.VerticalFlipped;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateIdle(stateStep, deltaTime);

			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					PlayAnimation(GetIdleAnimName(), false, 1f);
					break;
				case FSM.StateStep.Update:
					// A frozen part, or one with no head, keeps its last position.
					if (IsFrozen == false && Head != null)
					{
						ApplyMovement();
					}
					break;
				case FSM.StateStep.Exit:
				default:
					break;
			}
		}

		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Update:
				{
					// While the owner is active, only visibility is copied and the base dying
					// logic waits. Once the owner is gone or inactive, that logic runs.
					if (((SegmentOwner != null) == true) && (SegmentOwner.GameObject.Active == true))
					{
						MasterVisibility = SegmentOwner.Enemy.MasterVisibility;
					}
					else
					{
						base.StateDying(stateStep, deltaTime);
					}
				}
				break;
				default:
					base.StateDying(stateStep, deltaTime);
					break;
			}
		}
	}
}
