/*
 * The head piece of the Ravenous boss's final form; it carries a separate eye animation and passes
 * damage on to the boss. Init builds a second AnimatedObject2d from the same animation set. Tick
 * steps it from open to vulnerable and hides it after closing, Render draws it over the head with
 * matching colour, flip and palette flash, and Uninit releases it. OpenEye and CloseEye also
 * toggle CanBeHurt, so Hurt reaches the boss only while the eye is open. Move sends the head along
 * a curve built from the boss's Y curve, and while the boss is active a dying head only copies its
 * visibility.
 */
using System.Linq;
using Paris.Damage;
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
	public class RavenousHead : Enemy
	{
		#region FSM_CLASS declaration
		protected enum RavenousHeadStates
		{
			Moving = 10,
		}
		#endregion

		#region VARIABLES declaration

		#region STATIC
		#endregion

		#region PARAMETERS

		#endregion

		#region ATTRIBUTES
		private RavenousBoss _boss;
		private CurveFollower _headCurveFollower;
		private Vector2 _destination;
		/// <summary>
		/// Eye overlay, created in Init, reset and hidden in Reset, and released in Uninit.
		/// </summary>
		private AnimatedObject2d _eyeAnimator;
		#endregion

		#region PROPERTIES

		public bool IsMoving => _fsm.IsInState((byte) RavenousHeadStates.Moving);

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

			_pushback.CanPushbackBeMirrored = false;

			// Uses the head's animation set path, so the eye animations come from the same set.
			_eyeAnimator                  = new AnimatedObject2d();
			_eyeAnimator.AnimationSetPath = AnimationSet;
			_eyeAnimator.Init();
		}

		public override void Uninit()
		{
			if(_eyeAnimator != null)
			{
				_eyeAnimator.Uninit();
				_eyeAnimator = null;
			}

			base.Uninit();
		}

		protected override void AddStates()
		{
			base.AddStates();
			_fsm.AddState(StateMoving);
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
				BodyComponent.Displacement.Enabled = false;
				BodyComponent.CollisionMask = CollisionFlag.None;
			}

			_boss = Scene.GetGameObjectsOfType<RavenousBoss>().FirstOrDefault();
			// Built with no X curve; only the boss's head Y curve is supplied.
			_headCurveFollower = new CurveFollower(this, null, _boss.FinalFormHeadMoveCurveY);

			_eyeAnimator.Reset();
			// The eye starts hidden; only OpenEye or CloseEye show it.
			_eyeAnimator.Visible = false;

			_fsm.SetState(0);
		}

		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);

			// Checked before ticking: a finished Eyeopen turns into the Eyevulnerable animation
			// and a finished Eyeclose hides the eye, while other finished animations are left
			// alone.
			if(_eyeAnimator.Visible && _eyeAnimator.Finished)
			{
				if(_eyeAnimator.CurrentAnimationName == "Eyeopen")
				{
					_eyeAnimator.CurrentAnimationName = "Eyevulnerable";
				}
				else if(_eyeAnimator.CurrentAnimationName == "Eyeclose")
				{
					_eyeAnimator.Visible = false;
				}
			}

			_eyeAnimator.Tick(deltaTime);
		}

		public override void Render()
		{
			base.Render();

			// The eye takes the head's colour, flip and position each frame and is drawn after the
			// head at the same priority; an active palette flash is drawn on it too, so hits flash
			// both layers.
			if(ShouldRenderAnimator && _eyeAnimator.Visible)
			{
				_eyeAnimator.AnimColor   = Animator.AnimColor;
				_eyeAnimator.HorizontalFlipped = HorizontalFlipped;
				_eyeAnimator.SetPosition(Position2D);
				_eyeAnimator.Render(this.GetRenderPriority());

				if(_paletteFlashFX.Active)
				{
					_paletteFlashFX.Render(_eyeAnimator, 1, this.GetRenderPriority());
				}
			}
		}

		/// <summary>
		/// Pausing the head also pauses the eye, so the two stay in step.
		/// </summary>
		public override bool AnimationPaused
		{
			get => base.AnimationPaused;

			set
			{
				base.AnimationPaused = value;
				_eyeAnimator.Paused  = value;
			}
		}

		public override string GetIdleAnimName() => "Head";

		public override string GetDeathAnimName() => GetIdleAnimName();

		public override bool Hurt(DamageInfo damageInfo)
		{
			// Damage counts only while OpenEye has set CanBeHurt and the boss accepts it; the
			// flash plays only then, and otherwise false is returned.
			if(CanBeHurt && _boss.Hurt(damageInfo))
			{
				StartHurtPaletteFlash();
				return true;
			}
			else
			{
				return false;
			}
		}

		public override void HurtDirect(int damage)
		{
			// Skips the CanBeHurt check: the flash always plays and the damage always goes to the
			// boss.
			StartHurtPaletteFlash();
			_boss.HurtDirect(damage);
		}

		public void OpenEye()
		{
			_eyeAnimator.CurrentAnimationName = "Eyeopen";
			_eyeAnimator.Visible              = true;
			// Opening the eye is what makes the head hurtable; CloseEye turns this off again.
			CanBeHurt                         = true;
		}

		public void CloseEye()
		{
			_eyeAnimator.CurrentAnimationName = "Eyeclose";
			_eyeAnimator.Visible              = true;
			CanBeHurt                         = false;
		}

		public void Move(Vector2 destination)
		{
			// Stored before the change because StateMoving's Begin step reads it.
			_destination = destination;
			_fsm.ChangeState((byte) RavenousHeadStates.Moving);
		}

		public virtual void StateMoving(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Begin:
					_headCurveFollower.StartWithSpeed(_destination, _boss.FinalFormHeadMoveSpeed);
					break;

				case FSM.StateStep.Update:
					// Arrival is checked here while the follower advances in PostUpdate, so this
					// check sees the result of an earlier PostUpdate.
					if(_headCurveFollower.HasReachedDestination)
					{
						_fsm.ChangeState(0);
					}
					break;

				case FSM.StateStep.PostUpdate:
					_headCurveFollower.PostTick(deltaTime);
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

		#region PROTECTED
		#endregion

		#region PRIVATE





		#endregion
		#endregion
	}
}
