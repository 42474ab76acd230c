/*
 * Hand is a fixed enemy that, while idle and visible, shoots a pooled projectile at its target's
 * middle on a timer. Tick counts down and starts "Attack" only when the target is on the side
 * chosen by FaceRightOnStart. The "Shoot" message aims from anchor point 0 toward the target
 * stored by Tick, and AnimationFinished returns to idle.
 */
namespace Paris.Game.Actor
{
	using Paris;
	using Paris.Game.Combat;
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
	using global::System;
	using global::System.ComponentModel ;

	//================================================================================
	/// <summary>
	/// Stationary hand that shoots projectiles at its target.
	/// </summary>
	public class Hand : Enemy
	{
		protected float _attackTimer;
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Additional delay to apply before first attack")]
		public float InitialAttackDelay{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Attack Delay")]
		public float AttackDelay{ get; set; }
		[ActorPath ("Projectiles", typeof(EnemyProjectile))]
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Projectile to spawn")]
		public string ProjectilePath{ get; set; } = "Projectiles\\GenericEnemyProjectile" ;
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Projectile Speed")]
		public float ProjectileSpeed{ get; set; }
		/// <summary>
		/// Backing field for FaceUpOnStart. The setter keeps VerticalFlipped as its opposite, and
		/// Reset applies that again.
		/// </summary>
		protected bool _faceUpOnStart = true;
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Decides the facing position on start")]
		public virtual bool FaceUpOnStart
		{
			get { 
				return _faceUpOnStart;
			}
			set { 
				_faceUpOnStart = value;
				VerticalFlipped = !_faceUpOnStart;
			}
		}

		//========================================================================================================================
		public Hand()
		{
			InitialAttackDelay = 0;
			AttackDelay = 2f;
			ProjectileSpeed = 200;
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
				// Displacement is disabled so the hand does not move.
				BodyComponent.Displacement.Enabled = false;
			}
			VerticalFlipped = !FaceUpOnStart;
			// The first attack waits InitialAttackDelay seconds of countdown; later ones wait
			// AttackDelay.
			_attackTimer = InitialAttackDelay;

			if (GameGoblin.Singleton.HasKeyTrue (GameGoblin.CodeKey.SuperEnemy))
			{
				AttackDelay = 0;
			}
		}

		//========================================================================================================================
		public override void Tick(float deltaTime)
		{
			base.Tick (deltaTime);

			if (Animator.CurrentAnimationName != "Attack" && _fsm.IsInState (CharacterStates.Idle) && !_isHurt && IsVisibleOnScreen)
			{
				_target = GetTarget ();
				if (_target != null)
				{
					// The countdown runs whenever a target exists, even while the target is on the
					// wrong side. A target crossing over can therefore be shot at once if the
					// timer has already run out.
					_attackTimer -= deltaTime;
					if ((FaceRightOnStart && _target.Position.X > Position.X) || (!FaceRightOnStart && _target.Position.X < Position.X))
					{
						if (_attackTimer <= 0)
						{
							PlayAnimation ("Attack");
							// The delay is assigned rather than added, so any overshoot is
							// dropped.
							_attackTimer = AttackDelay;
						}
					}
				}
			}
		}

		//========================================================================================================================
		public override void AnimationMessageReceived(string messageName)
		{
			base.AnimationMessageReceived(messageName);

			// This fires even when off screen, though Tick only starts attacks while visible.
			if (messageName == "Shoot")
			{
				var projectilePos = ParisMath.ToVector3 (this.GetAnchorPoint (0));
				var p = GameObjectPoolManager.Singleton.SpawnObject (ProjectilePath, projectilePos, true, true) as EnemyProjectile;
				// The shot aims at half the target's height above its position. With the
				// projectile at (0, 0, 0) and that point at (30, 40, 0), the direction is (0.6,
				// 0.8, 0) and the velocity is (120, 160, 0) at speed 200.
				var targetCenter = _target.Position - Vector3.UnitY * _target.GetHeight () * .5f;
				p.Throw (Vector3.Zero, Vector3.Zero, Vector3.Normalize (targetCenter - projectilePos) * ProjectileSpeed);
			}
		}

		//========================================================================================================================
		public override void AnimationFinished()
		{
			if (Animator.CurrentAnimationName == "Attack")
			{
				PlayAnimation(GetIdleAnimName());
			}
		}
	}
}
