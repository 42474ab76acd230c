/*
 * PitDweller is an enemy that waits at its initial position until a target comes within a
 * horizontal range. It then rises at constant speed, turns over after a set height and falls under
 * acceleration. Once back below its start, it snaps home and rearms. Tick handles the emerge
 * trigger while displacement is disabled, and PostTick handles the turn and the return after the
 * position update. CanDoDamage and CanBeHurt are set true on emerging and false on Reset and on
 * resubmerging.
 */
namespace Paris.Game.Actor
{
	using Paris;
	using Paris.Engine;
	using Paris.Game;
	using Paris.Engine.Physic ;
	using Paris.Engine.Audio ;
	using Paris.Engine.Graphics ;
	using Paris.Engine.Graphics.Animations ;
	using Paris.Engine.Data ;
	using Paris.Engine.System ;
	using Paris.Engine.Scene ;
	using Microsoft.Xna.Framework ;
	using global::System.ComponentModel ;
	using global::System ;

	/// <summary>
	/// Enemy that comes out of the pit outside the game screen.  It will jump up when the player approaches it.
	/// </summary>
	public class PitDweller : Enemy
	{
		/// <summary>
		/// Seconds before another emerge is allowed: zero after Reset, and AttackDelay after each
		/// submerge.
		/// </summary>
		float _attackTimer;
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Initial speed at which it jumps up")]
		public float UpImpulse{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Distance to move upward before peaking & falling back down")]
		public float DisplacementDistance{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Distance on the X axis to make it jump up")]
		public float DetectionDistance{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Delay between falling outside the screen and jumping up again (if player is detected)")]
		public float AttackDelay{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Sounds")]
		[Description ("")]
		public SoundID EmergeSound { get; set; } = new SoundID ();
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Sounds")]
		[Description ("")]
		public SoundID SubmergeSound { get; set; } = new SoundID() ;

		//========================================================================================================================
		public PitDweller()
		{
			UpImpulse = 250f;
			DisplacementDistance = 128;
			DetectionDistance = 64;
			AttackDelay = 2f;
			FallAcceleration = 700f;
			StartActive = true;
		}

		public override void Init ()
		{
			_canThink = false ;
			base.Init();
			_pushback.CanPushbackBeMirrored = false;
		}

		public override void Reset()
		{
			base.Reset();
			if (BodyComponent != null)
			{
				BodyComponent.Displacement.ResetSpeed ();
				BodyComponent.Displacement.Enabled = false;
			}
			_attackTimer = 0;

			CanDoDamage = false;
			CanBeHurt = false;
		}

		//========================================================================================================================
		public override void Tick(float deltaTime)
		{
			base.Tick (deltaTime);
			if (!IsDead && !IsFrozen)
			{
				if (!BodyComponent.Displacement.Enabled)
				{
					Player target = GetTarget ();
					if (target != null)
					{
						_attackTimer -= deltaTime;
						// The check is strictly below zero, so even after Reset at least one tick
						// with a target must pass before the first emerge.
						if (_attackTimer < 0 && Math.Abs (target.Position.X - Position.X) < DetectionDistance)
						{
							AudioManager.Singleton.PlaySound (EmergeSound);

							CanDoDamage = true;
							CanBeHurt = true;
							Animator.CurrentAnimationName = "Up";
							BodyComponent.Displacement.Enabled = true;
							// Speed and MaxSpeed both equal the upward impulse and there is no
							// acceleration. It therefore rises at a constant 250 units per second
							// by default and reaches the 128-unit peak in about 0.51 seconds.
							BodyComponent.Displacement.Speed = Vector3.UnitY * -UpImpulse;
							BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.Speed;
							BodyComponent.Displacement.Acceleration = Vector3.Zero;
						}
					}
				}
			}
		}

		public override void PostTick (float deltaTime)
		{
			base.PostTick (deltaTime);
			if (BodyComponent != null)
			{
				// Rise is measured as InitialPosition.Y minus Position.Y because upward is
				// negative Y. The "Up" check keeps this from firing again after the turn.
				if (InitialPosition.Y - Position.Y > DisplacementDistance && Animator.CurrentAnimationName == "Up")
				{ // if it jumped high enough, turn over and fall down
					Animator.CurrentAnimationName = "Turn";
					BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * FallMaxSpeed;
					// The downward acceleration first cancels the upward speed, which takes about
					// 0.36 seconds at 700 against 250. It then pulls the enemy down until
					// FallMaxSpeed.
					BodyComponent.Displacement.Acceleration = Vector3.UnitY * FallAcceleration;
				}
				else if (Position.Y > InitialPosition.Y && !IsDead && BodyComponent.Displacement.Enabled && BodyComponent.Displacement.Speed.Y > 0)
				{ // If it fell back & underwent, reset it
					// This is reached only while alive, moving downward and below the starting
					// height. The enemy is stopped, snapped back to InitialPosition and rearmed
					// with AttackDelay.
					AudioManager.Singleton.PlaySound(SubmergeSound);

					BodyComponent.Displacement.ResetSpeed ();
					BodyComponent.Displacement.Enabled = false;
					Position = InitialPosition;
					_attackTimer = AttackDelay;

					CanDoDamage = false;
					CanBeHurt = false;
				}
			}
		}

		//========================================================================================================================
		public override void RenderEditor()
		{
			base.RenderEditor();
		}

		/// <summary>
		/// Left empty, replacing the base handling for when the object moves outside the scene.
		/// </summary>
		public override void OnMovedOutsideScene ()
		{
		}

		public override void AnimationFinished()
		{
			if (Animator.CurrentAnimationName == "Attack")
			{
				PlayAnimation(GetIdleAnimName());
			}
			else if (Animator.CurrentAnimationName == "Turn")
			{
				PlayAnimation("Down");
			}
		}

		//========================================================================================================================
		public override string GetIdleAnimName()
		{
			// Rising gives "Up"; stopped or falling gives "Down". The death animation uses the
			// same choice.
			if (BodyComponent.Displacement.Speed.Y < 0)
				return "Up";
			else
				return "Down";
		}

		//========================================================================================================================
		public override string GetDeathAnimName()
		{
			return GetIdleAnimName();
		}
	}
}
