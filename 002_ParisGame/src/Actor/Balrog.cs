/*
 * Balrog is an enemy that, while idle, unhurt and holding a target, plays "Attack" on a repeating
 * timer. The animation's "Shoot" message then summons a flame geyser. AnimationMessageReceived
 * casts a ray straight down from a point in front of the body to find the ground, spawns the
 * pooled projectile there and shows a separate impact animation at the same spot. The impact
 * animation is owned here: it is set up in Init, ticked while visible and hidden once finished.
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

	/// <summary>
	/// Balrog enemy summoning flame geysers
	/// </summary>
	public class Balrog : Enemy
	{
		/// <summary>
		/// Seconds until the next attack. Reset zeroes it, so the first attack starts as soon as
		/// the enemy is idle, unhurt and has a target. It only counts down under those same
		/// conditions.
		/// </summary>
		protected float _attackTimer;
		public static string FLAME_GEYSER_PROJECTILE_PROJECT_TEMPLATE = "Projectiles\\FlameGeyser";

		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Attack Delay")]
		public float AttackDelay{ get; set; }
		[ActorPath ("Projectiles", typeof(EnemyProjectile))]
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Projectile to spawn")]
		public string ProjectilePath{ get; set; } 
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Instance )]
		[Category ("Instance")]
		[Description ("Should it always face its current target?")]
		public bool AlwaysFaceTarget{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Sounds")]
		[Description ("")]
		public SoundID ShootSound { get; set; } = new SoundID() ;
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Priority of the Flame Geyser impact anim")]
		public RenderPriorityID GeyserImpactPriority{ get; set; } = new RenderPriorityID ("AboveForegroundVFX");
		AnimatedObject2d _geyserImpactAnim = new AnimatedObject2d ();
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("Priority of the Flame Geyser impact anim")]
		public Vector3 GeyserImpactOffset{ get; set; } = new Vector3 (40, 0, 0);
		/// <summary>
		/// Ray reused for finding the ground under the geyser. Init fills in the playfield and
		/// collision flags, and each shot overwrites its start, end and test direction.
		/// </summary>
		Paris.Engine.Physic.RayCastInfo _geyserRaycast;


		public Balrog()
		{
			AttackDelay = 4;
			ProjectilePath = FLAME_GEYSER_PROJECTILE_PROJECT_TEMPLATE;
			AlwaysFaceTarget = true;
		}

		public override void Init ()
		{
			_canThink = false ;
			base.Init();
			_pushback.CanPushbackBeMirrored = false;
			// pools
			GameObjectPoolManager.Singleton.AddPool (ProjectilePath, 1);
			// animation
			_geyserImpactAnim.AnimationSetPath = this.AnimationSet;
			_geyserImpactAnim.Init ();
			_geyserRaycast = new Paris.Engine.Physic.RayCastInfo (Vector2.Zero, Vector2.Zero, Paris.Engine.Physic.DirectionTests.All, 
				Paris.Engine.Physic.PlayfieldFlag.Terrain | Paris.Engine.Physic.PlayfieldFlag.NoFlyZones | Paris.Engine.Physic.PlayfieldFlag.ParallaxSolid, 
				Paris.Engine.Physic.CollisionFlag.Player);
		}

		public override void Uninit ()
		{
			base.Uninit ();
			_geyserImpactAnim.Uninit ();
			_geyserImpactAnim = null;
		}

		public override void Reset()
		{
			base.Reset();
			_attackTimer = 0;
			// With the SuperEnemy key set, AttackDelay becomes zero on this instance. DoAttack
			// then adds no wait, so a new attack starts on the first qualifying tick after the
			// previous one ends.
			if (GameGoblin.Singleton.HasKeyTrue (GameGoblin.CodeKey.SuperEnemy))
			{
				AttackDelay = 0;
			}
			_geyserImpactAnim.Reset ();
			_geyserImpactAnim.Visible = false;
		}

		public override void Tick(float deltaTime)
		{
			base.Tick (deltaTime);
			if (Animator.CurrentAnimationName != "Attack" && _fsm.IsInState (CharacterStates.Idle) && !_isHurt)
			{
				_target = GetTarget ();
				if (_target != null)
				{
					_attackTimer -= deltaTime;
					if (_attackTimer <= 0)
					{
						DoAttack ();
					}
				}
			}
			// This runs every tick, outside the attack conditions above, so the target is
			// refreshed and faced even while attacking or hurt.
			if (AlwaysFaceTarget)
			{
				_target = GetTarget();
				FaceTarget();
			}
			if (_geyserImpactAnim.Visible)
			{
				_geyserImpactAnim.Tick (deltaTime);
				if (_geyserImpactAnim.Finished)
				{
					_geyserImpactAnim.Visible = false;
				}
			}
		}

		protected virtual void DoAttack()
		{
			PlayAnimation("Attack");
			// The delay is added rather than assigned, so overshoot carries over: with a delay of
			// 4 and a timer at -0.02, the next attack is due in 3.98 seconds.
			_attackTimer += AttackDelay;
		}

		public override void Render()
		{
			base.Render();
			if (_geyserImpactAnim.Visible)
			{
				_geyserImpactAnim.Render (GeyserImpactPriority.GetRenderPriority ());
			}
		}

		public override void RenderEditor()
		{
			base.RenderEditor ();
			if (Selected)
			{
				var effectsPos = ParisMath.ToVector2 (Position + ParisMath.InvertFacing (GeyserImpactOffset, IsFacingRight));
				Renderer.Singleton.DrawDot (effectsPos, Color.Cyan, 0);
			}
		}
		//========================================================================================================================
		public override void AnimationMessageReceived(string messageName)
		{
			base.AnimationMessageReceived(messageName);

			// Off-screen enemies skip the shot entirely: no sound, no geyser and no impact
			// animation.
			if (messageName == "Shoot" && IsVisibleOnScreen)
			{
				AudioManager.Singleton.PlaySound(ShootSound);
				_geyserImpactAnim.Visible = true;
				_geyserImpactAnim.CurrentAnimationName = "Geyser";

				var geyserPos = Position + ParisMath.InvertFacing (GeyserImpactOffset, IsFacingRight);
				// The ray starts 8 units above the offset point and reaches down one
				// game-resolution height, testing only the downward direction. Positive Y points
				// down here.
				_geyserRaycast.Start = ParisMath.ToVector2 (geyserPos) - Vector2.UnitY * 8;
				_geyserRaycast.End = ParisMath.ToVector2 (geyserPos) + Vector2.UnitY * EngineSettings.Singleton.GameResolution.Y;
				_geyserRaycast.TestMask = Paris.Engine.Physic.DirectionTests.Down;
				Vector2 hitpoint;
				if (Scene2d.Active.CollisionManager.RayCast (_geyserRaycast, out hitpoint))
				{
					// On a hit the geyser moves to the ground contact point. With no hit it stays
					// at the offset point in front of the body.
					geyserPos = ParisMath.ToVector3 (hitpoint);
				}
 
				var p = GameObjectPoolManager.Singleton.SpawnObject (ProjectilePath, geyserPos, true, true) as EnemyProjectile;
				p.Throw (Vector3.Zero, Vector3.Zero, Vector3.Zero);
				_geyserImpactAnim.SetPosition (geyserPos);
			}
		}

		//========================================================================================================================
		public override void AnimationFinished()
		{
			// Only the end of "Attack" returns to idle. Tick then resumes the countdown because
			// the current animation is no longer "Attack".
			if (Animator.CurrentAnimationName == "Attack")
			{
				PlayAnimation(GetIdleAnimName());
			}
		}
	}
}
