/*
 * A hand piece of the Ravenous boss's final form, moved only through MoveUp, MoveBack and
 * MoveDown. Each call stores a destination and switches state. That state's Begin step starts a
 * CurveFollower built in Reset from the boss's hand curves and speed, and PostUpdate advances it
 * until arrival returns the machine to state 0. _isOpen picks the idle animation: MoveUp sets it
 * and plays the opening, MoveDown's End clears it, and StateIdle plays the closing transition
 * after a move down. Physical displacement and collision are disabled, and while the boss is
 * active a dying hand only copies its visibility.
 */
using System.ComponentModel;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Gameplay;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.Types;
using Paris.Game.Data;
using Paris.System.FSM;
using Microsoft.Xna.Framework;

namespace Paris.Game.Actor
{
	public class RavenousHand : Enemy
	{
		#region FSM_CLASS declaration
		/// <summary>
		/// Ids start at 10; every move returns the machine to state 0.
		/// </summary>
		protected enum RavenousHandStates
		{
			MoveUp = 10,
			MoveDown,
			Count,
		}
		#endregion

		#region VARIABLES declaration

		#region STATIC
		#endregion

		#region PARAMETERS

		#endregion

		#region ATTRIBUTES
		private RavenousBoss _boss;
		/// <summary>
		/// Chooses between the open loop and the ground idle animation.
		/// </summary>
		private bool _isOpen;
		private Vector2 _movementDestination;
		private CurveFollower _curveFollower;
		#endregion

		#region PROPERTIES
		/// <summary>
		/// True in any state other than 0, not only in the two move states.
		/// </summary>
		public bool IsMoving => !_fsm.IsInState(0);

		public override bool SpawnDefaultVFXOnDeath => false;
		#endregion

		#endregion

		#region FUNCTIONS

		#region PUBLIC
		/// <summary>
		///		Called just after serialization is complete, before reset
		/// </summary>
		public override void Init()
		{
			_canThink = false;
			base.Init();

			// Pushback direction is not mirrored for this piece.
			_pushback.CanPushbackBeMirrored = false;
		}

		protected override void AddStates()
		{
			base.AddStates();
			_fsm.AddState(StateMoveUp);
			_fsm.AddState(StateMoveDown);
		}

		/// <summary>
		///		Reset object to default state
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			CanBeHurt = false;
			ActivateByScreenVisibility = false;

			if(BodyComponent != null)
			{
				// With displacement disabled and no collision flags, the body is placed only by
				// the curve follower and touches nothing.
				BodyComponent.Displacement.Enabled = false;
				BodyComponent.CollisionMask = CollisionFlag.None;
			}

			_isOpen = false;

			// A RavenousBoss must be in the scene here; unlike the hammer there is no editor-mode
			// check before its curves are read.
			_boss = Scene.GetGameObjectsOfType<RavenousBoss>().FirstOrDefault();
			_curveFollower = new CurveFollower(this, _boss.FinalFormHandMoveCurveX, _boss.FinalFormHandMoveCurveY);

			_fsm.SetState(0);
		}

		public override string GetIdleAnimName() => _isOpen ? "Handopenloop" : "Handidleground";

		public override string GetDeathAnimName() => GetIdleAnimName();

		public void MoveUp(Vector2 position, bool instant = false)
		{
			// Instant mode puts the hand open at the target with no transition animation, sound or
			// shake, and returns the machine to state 0.
			if(instant)
			{
				_isOpen = true;
				Position = position.ToVector3();
				_fsm.SetState(0);
			}
			else
			{
				// Stored before the switch because StateMoveUp's Begin step reads it.
				_movementDestination = position;
				_fsm.SetState((byte) RavenousHandStates.MoveUp);
			}
		}

		public void MoveBack()
		{
			// Goes back to the position the hand had at placement, through the same down move as
			// MoveDown, impact included.
			_movementDestination = InitialPosition.ToVector2();
			_fsm.SetState((byte) RavenousHandStates.MoveDown);
		}

		public void MoveDown(Vector2 position)
		{
			_movementDestination = position;
			_fsm.SetState((byte) RavenousHandStates.MoveDown);
		}
		#endregion

		#region PROTECTED
		protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateIdle(stateStep, deltaTime);

			switch(stateStep)
			{
				case FSM.StateStep.Begin:
					// After a move down the hand plays its closing transition, unless it already
					// shows the idle animation.
					if(_fsm.PreviousState == (byte) RavenousHandStates.MoveDown && Animator.CurrentAnimationName != GetIdleAnimName())
					{
						PlayAnimation("Handopentoground");
					}
					break;

				case FSM.StateStep.Update:
					// When the closing transition ends, play whichever idle animation _isOpen
					// selects.
					if(Animator.Finished && Animator.CurrentAnimationName == "Handopentoground")
					{
						PlayAnimation(GetIdleAnimName());
					}
					break;
			}
		}

		private void StateMoveUp(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Begin:
					_curveFollower.StartWithSpeed(_movementDestination, _boss.FinalFormHandMoveSpeed);
					PlayAnimation("Handidletoopen");
					// Set at the start so the next GetIdleAnimName call already returns the open
					// loop.
					_isOpen = true;
					break;

				case FSM.StateStep.Update:
					// Once the opening ends, the open loop plays while the hand keeps moving.
					if(Animator.Finished && Animator.CurrentAnimationName == "Handidletoopen")
					{
						PlayAnimation(GetIdleAnimName());
					}
					break;

				case FSM.StateStep.PostUpdate:
					_curveFollower.PostTick(deltaTime);

					if(_curveFollower.HasReachedDestination)
					{
						_fsm.ChangeState(0);
					}
					break;
			}
		}

		private void StateMoveDown(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Begin:
					_curveFollower.StartWithSpeed(_movementDestination, _boss.FinalFormHandMoveSpeed);
					break;

				case FSM.StateStep.PostUpdate:
					_curveFollower.PostTick(deltaTime);

					if(_curveFollower.HasReachedDestination)
					{
						// Only a downward move ends with the impact sound and camera shake.
						AudioManager.Singleton.PlaySound(ImpactSound);
						Scene2d.Active.ApplyGeneralCameraShake(GroundHitShake, GroundHitShakeDuration);
						_fsm.ChangeState(0);
					}
					break;

				case FSM.StateStep.End:
					// Cleared on any exit from MoveDown, so the idle animation after it is the
					// ground one.
					_isOpen = false;
					break;
			}
		}

		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Update:
					// While the boss is active the dying update only copies its visibility; the
					// base dying update runs once the boss is gone or inactive.
					if(_boss != null && _boss.GameObject.Active)
					{
						MasterVisibility = _boss.MasterVisibility;
					}
					else
					{
						base.StateDying(stateStep, deltaTime);
					}
					break;

				default:
					base.StateDying(stateStep, deltaTime);
					break;
			}
		}
		#endregion

		#region PRIVATE





		#endregion
		#endregion

		#region EDITOR PROPERTIES
		/// <summary>
		/// Half the hammer's default shake, for half as long.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor), Category("Class"), Description("")]
		public Vector2 GroundHitShake { get; set; } = new Vector2(0, 3);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor), Category("Class"), Description("")]
		public float GroundHitShakeDuration { get; set; } = 0.05f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor), Category("Sounds"), Description("")]
		public SoundID ImpactSound { get; set; } = new SoundID("FoeBabaYagaGroundImpact");
		#endregion
	}
}
