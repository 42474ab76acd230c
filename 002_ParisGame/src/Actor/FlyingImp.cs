/*
 * FlyingImp is a flying enemy that bobs vertically on a sine wave. On a repeating timer it halts,
 * waits a short pause, then plays "Attack", and the animation's "Shoot" message fires one pooled
 * projectile diagonally. While the pause timer is positive, Tick only counts it down and starts
 * the attack when it expires. Otherwise, outside the attack animation, Tick updates the bobbing
 * and the attack countdown. AnimationFinished returns to idle after the attack, which resumes the
 * bobbing.
 */
namespace Paris.Game.Actor
{
	using Paris;
	using Paris.Game;
	using Paris.Game.Actor.Projectiles;
	using Paris.Engine ;
	using Paris.Engine.Physic ;
	using Paris.Engine.Audio ;
	using Paris.Engine.Graphics ;
	using Paris.Engine.Graphics.Animations ;
	using Paris.Engine.Data ;
	using Paris.Engine.System ;
	using Paris.Engine.Scene ;
	using Microsoft.Xna.Framework ;
	using Microsoft.Xna.Framework.Graphics ;
	using global::System.ComponentModel ;
	using global::System ;

	//================================================================================
	/// <summary>
	///  Flying imp enemy
	/// </summary>
	public class FlyingImp : Enemy
	{
		protected float _attackTimer;
		protected float _pauseTimer;
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Motion Range")]
		public float MotionRange{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Motion Speed")]
		public float MotionSpeed{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Attack Delay")]
		public float AttackDelay{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Pause duration before attacking")]
		public float AttackPauseDuration{ get; set; }
		[ActorPath ("Projectiles", typeof(EnemyProjectile))]
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Projectile to spawn")]
		public string ProjectilePath{ get; set; } = "Projectiles\\GenericEnemyProjectile" ;
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Projectile Speed")]
		public float ProjectileSpeed{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Should it always face its current target?")]
		public bool AlwaysFaceTarget{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Sounds")]
		[Description ("")]
		public SoundID ShootSound { get; set; } = new SoundID();
		/// <summary>
		/// Phase of the bobbing sine wave in radians, zeroed by Reset.
		/// </summary>
		protected float _accumulatedTime;

		public FlyingImp()
		{
			MotionRange = 100f;
			MotionSpeed = 1f;
			AttackDelay = 2f;
			AttackPauseDuration = .25f;
			ProjectileSpeed = 200;
			AlwaysFaceTarget = true;
		}

		public override void Init ()
		{
			_canThink = false ;
			base.Init();
			_pushback.CanPushbackBeMirrored = false;
			// pools
			GameObjectPoolManager.Singleton.AddPool (ProjectilePath, 1);
		}

		public override void Reset()
		{
			base.Reset();
			if (BodyComponent != null)
			{
				BodyComponent.Displacement.ResetSpeed ();
			}
			_attackTimer = 0;
			_pauseTimer = 0;
			_accumulatedTime = 0;
			// The SuperEnemy key zeroes both the attack delay and the pause on this instance.
			if (GameGoblin.Singleton.HasKeyTrue (GameGoblin.CodeKey.SuperEnemy))
			{
				AttackDelay = 0;
				AttackPauseDuration = 0;
			}

		}

		public override void Tick(float deltaTime)
		{
			base.Tick (deltaTime);

			// Dead or frozen imps neither move, count down nor turn to face the target.
			if (!IsDead && !IsFrozen)
			{
				if (_pauseTimer > 0)
				{
					_pauseTimer -= deltaTime;
					if (_pauseTimer <= 0)
					{
						PlayAnimation("Attack");
					}
				}
				else if (Animator.CurrentAnimationName != "Attack")
				{
					// Calculate fly position
					_accumulatedTime += deltaTime * MotionSpeed * MathHelper.TwoPi;
					// _accumulatedTime grows by 2π per second times MotionSpeed, so MotionSpeed is
					// the number of up-and-down cycles per second.
					float yOffset = (float)Math.Sin(_accumulatedTime);

					// Only the vertical maximum speed is driven, swinging between -MotionRange and
					// +MotionRange (±100 by default). The horizontal component is kept as it was.
					BodyComponent.Displacement.MaxSpeed = new Vector3(BodyComponent.Displacement.MaxSpeed.X, yOffset * MotionRange, 0);

					// Count down for attack
					_attackTimer -= deltaTime;
					if (_attackTimer <= 0)
					{
						// The delay is added so overshoot carries into the next cycle. Zeroing
						// MaxSpeed stops the bobbing for the pause. The countdown does not run
						// during the pause or the attack animation.
						_attackTimer += AttackDelay;
						_pauseTimer = AttackPauseDuration;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
					}
				}
				// Face target
				if (AlwaysFaceTarget)
				{
					_target = GetTarget();
					FaceTarget();
				}
			}
		}

		//========================================================================================================================
		public override void AnimationMessageReceived(string messageName)
		{
			base.AnimationMessageReceived(messageName);

			// Off-screen imps fire nothing.
			if (messageName == "Shoot" && IsVisibleOnScreen)
			{
				AudioManager.Singleton.PlaySound(ShootSound);
				var p = GameObjectPoolManager.Singleton.SpawnObject (ProjectilePath, ParisMath.ToVector3 (this.GetAnchorPoint (0)), true, true) as EnemyProjectile;
				// The shot goes at 45 degrees downward toward the facing side, since positive Y
				// points down. At speed 200 the velocity is about (141, 141, 0), with negative X
				// when flipped.
				p.Throw (Vector3.Zero, Vector3.Zero, new Vector3 (.707f * (HorizontalFlipped ? -1 : 1), .707f, 0) * ProjectileSpeed);
			}
		}

		//========================================================================================================================
		public override void AnimationFinished()
		{
			base.AnimationFinished();
			if (Animator.CurrentAnimationName == "Attack")
			{
				PlayAnimation(GetIdleAnimName());
			}
		}

		//========================================================================================================================
		public override string GetDeathAnimName()
		{
			return "Idle";
		}
	}
}
