/*
 * An enemy that hops in a loop. Idle counts _jumpTimer down, then goes to Antic, which holds it
 * still until its animation ends. Jump applies an impulse from JumpSpeed, mirrored by facing, and
 * records a wall contact that opposes its travel. Once it is on the ground with downward speed it
 * moves to Land, which returns to Idle or, after a wall contact, passes through Uturn to flip
 * facing first. _jumpTimer is reloaded when a jump starts and keeps counting in the air, so the
 * delay between jumps includes airtime.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Scene;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
	/// <summary>
	/// Non flying enemy that jumps around and has decent chase speed when jumping.
	/// </summary>
	public class Frog : Enemy
	{
		#region GOLib

			/// <summary>
			/// Wait before the first jump after Reset; with the default 0 the frog jumps on the
			/// first update where behavior is allowed.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("")]
			public float InitialJumpDelay { get; set; }

			/// <summary>
			/// Delay between jumps, counted from the start of the previous jump; 2 s by default.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("")]
			public float JumpDelay { get; set; }

			/// <summary>
			/// Jump impulse speed. See also FallAcceleration.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Jump impulse speed. See also FallAcceleration.")]
			public Vector2 JumpSpeed { get; set; }

			/// <summary>
			/// Played when a jump starts, but only if the frog is visible on screen.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sounds"), Description("")]
			public SoundID JumpSound { get; set; } = new SoundID();

			public Frog()
			{
				InitialJumpDelay = 0.0f;
				JumpDelay = 2.0f;
				JumpSpeed = new Vector2(150.0f, 300.0f);
			}

		#endregion

		public override void Init()
		{
			_canThink = false;

			base.Init();

			// Pushback is not mirrored for this enemy.
			_pushback.CanPushbackBeMirrored = false;
		}

		protected override void AddStates()
		{
			base.AddStates();


			// Add our on-ground jumping anim
			_fsm.AddState(new FSM.State(StateJump));

			// Add our mid air uturn anim
			_fsm.AddState(new FSM.State(StateAntic));

			// Add our land anim
			_fsm.AddState(new FSM.State(StateLand));

			// Add our mid air uturn anim
			_fsm.AddState(new FSM.State(StateUturn));
		}

		public override void Reset()
		{
			base.Reset();

			// Each reset restarts the countdown from InitialJumpDelay instead of JumpDelay.
			_jumpTimer = InitialJumpDelay;

			_uturnDir = 0;

			// CODE ITEM!!
			if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
			{
				// With the SuperEnemy code key the frog jumps again as soon as it is back in Idle;
				// nothing in this class sets JumpDelay back to its constructor value.
				JumpDelay = 0.0f;
			}
		}

		#region States

			protected float _jumpTimer;

			private int _uturnDir;

			/// <summary>
			/// The IDs continue from EnemyStates.Count so they do not collide with the base states;
			/// Count marks where a further subclass could continue.
			/// </summary>
			protected enum FrogStates
			{
				Jump = EnemyStates.Count,
				Antic,
				Land,
				Uturn,

				Count
			}

			/// <summary>
			/// The frog uses its idle animation as its death animation.
			/// </summary>
			public override string GetDeathAnimName()
			{
				return GetIdleAnimName();
			}


			protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
			{
				base.StateIdle(stateStep, deltaTime);

				switch (stateStep)
				{
					case FSM.StateStep.Update:
					{
						if (CanDoBehavior())
						{
							// The timer only runs while CanDoBehavior allows it.
							_jumpTimer -= deltaTime;
							if (_jumpTimer <= 0.0f)
							{
								// The jump always passes through the Antic wind-up first.
								_fsm.ChangeState((byte)FrogStates.Antic);
							}
						}

						break;
					}
				}
			}

			protected void StateAntic(FSM.StateStep stateStep, float deltaTime)
			{
				switch (stateStep)
				{
					case FSM.StateStep.Init:
					{
						PlayAnimation("Antic");

						// A zero X limit keeps the frog from sliding sideways during the wind-up;
						// falling stays capped at FallMaxSpeed.
						BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, FallMaxSpeed, 0.0f);
						break;
					}
					case FSM.StateStep.Update:
					{
						if (Animator.Finished)
						{
							_fsm.ChangeState((byte)FrogStates.Jump);
						}
						break;
					}
				}
			}

			protected void StateJump(FSM.StateStep stateStep, float deltaTime)
			{
				switch (stateStep)
				{
					case FSM.StateStep.Init:
						{
							PlayAnimation("Jump");

							if (IsVisibleOnScreen)
							{
								AudioManager.Singleton.PlaySound(JumpSound, -1);
							}

							// Initial jump force.
							var jumpSpeed = new Vector3(JumpSpeed.X, -JumpSpeed.Y, 0.0f);
							// With the default JumpSpeed (150, 300), the vector is (150, -300)
							// before mirroring by facing; negative Y goes up, which is why
							// PostUpdate treats positive Y speed as falling.
							jumpSpeed = ParisMath.InvertFacing(jumpSpeed, IsFacingRight);

							BodyComponent.Displacement.Speed = jumpSpeed;
							// The X limit is raised to the jump speed so the horizontal impulse is
							// not clamped; the Y limit is left as it was.
							BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(jumpSpeed.X);

							_jumpTimer = JumpDelay;
							_uturnDir = 0;
						}
						break;
					case FSM.StateStep.Update:
						{
							_jumpTimer -= deltaTime;

							// A contact is recorded only when its sign is nonzero and differs from
							// the sign of the travel limit. Example: with MaxSpeed.X = +150 and a
							// collision X of -1, _uturnDir becomes -1.
							var playfieldCollisionX = Math.Sign(BodyComponent.PlayfieldCollision.X);
							if (playfieldCollisionX != 0 &&
								playfieldCollisionX != Math.Sign(BodyComponent.Displacement.MaxSpeed.X))
							{
								_uturnDir = (int)playfieldCollisionX;
							}
						}
						break;
					case FSM.StateStep.PostUpdate:
						{
							// Land if we started falling.
							if (IsOnGround && BodyComponent.Displacement.Speed.Y > 0.0f)
							{
								_fsm.ChangeState((byte)FrogStates.Land);
							}
						}
						break;
					case FSM.StateStep.Uninit:
						// Any exit from Jump drops the horizontal limit back to zero.
						BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, FallMaxSpeed, 0.0f);
						break;
				}
			}

			protected void StateLand(FSM.StateStep stateStep, float deltaTime)
			{
				switch (stateStep)
				{
					case FSM.StateStep.Init:
						{
							PlayAnimation("Land");

							BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, FallMaxSpeed, 0.0f);
						}
						break;
					case FSM.StateStep.Update:
						// Land waits for its animation to end before choosing the next state.
						if (Animator.Finished)
						{
							// If no uturn, run back to the idle.
							if (_uturnDir == 0)
							{
								_fsm.ChangeState((byte)CharacterStates.Idle);
							}
							else // else do the uturn anim first
							{
								_fsm.ChangeState((byte)FrogStates.Uturn);
							}
						}
						break;
				}
			}

			protected void StateUturn(FSM.StateStep stateStep, float deltaTime)
			{
				switch (stateStep)
				{
					case FSM.StateStep.Init:
						{
							// Uturn is only entered with a nonzero _uturnDir, so the frog faces
							// left for negative values and right for positive ones.
							HorizontalFlipped = (_uturnDir < 0);
						}
						break;
					case FSM.StateStep.Update:
						{
							// Go back to idle for now
							_fsm.ChangeState((byte)CharacterStates.Idle);
						}
						break;
				}
			}

		#endregion
	}
}
