/*
 * Eyeball is a flying enemy that steers each tick by combining a push away from nearby Eyeballs
 * with a pull toward its target, and turns the result into a direction and a maximum speed. Reset
 * switches off tile, boundary and body collisions so it moves freely. A facing change goes through
 * a "Turn" animation that starts only after the desired facing has disagreed for a while, and
 * AnimationFinished applies the flip.
 */
namespace Paris.Game.Actor
{
	using Paris;
	using Paris.Game;
	using Paris.Engine ;
	using Paris.Engine.Physic ;
	using Paris.Engine.Graphics ;
	using Paris.Engine.Data ;
	using Paris.Engine.System ;
	using Paris.Engine.Scene ;
	using Microsoft.Xna.Framework ;
	using Microsoft.Xna.Framework.Input ;
	using global::System.ComponentModel ;

	/// <summary>
	/// A flying floating enemy.
	/// </summary>
	public class Eyeball : Enemy
	{
		/// <summary>
		/// Squared 16-unit radius within which another Eyeball pushes this one away.
		/// </summary>
		const float DISPERSION_DISTANCE_SQR = 16 * 16;
		const float DIRECTION_CHANGE_THRESHOLD = .4f;
		float _directionChangeTimer;
		bool _desiredHorizontalFlip;
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("How repulsed by other Eyeballs")]
		float DispersionFactor{ get; set; }
		[GameObjectAttributes (GameObjectAttributes.PropertyScope.Class )]
		[Category ("Class")]
		[Description ("How attracted to their target")]
		float AttractionFactor{ get; set; }

		public Eyeball ()
		{
			DispersionFactor = 1;
			AttractionFactor = .25f;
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
				BodyComponent.CollideWithTiles = 0;
				BodyComponent.CollisionMask &= ~CollisionFlag.Body;
				BodyComponent.CollideWithBoundaryX = false;
				BodyComponent.CollideWithBoundaryY = false;
				BodyComponent.Displacement.Acceleration = new Vector3 (WalkAcceleration, WalkAcceleration, 0);
			}
		}

		public override void Tick(float deltaTime)
		{
			base.Tick (deltaTime);
			if (CanDoBehavior ())
			{
				Vector2 desiredSpeed3d = Position2D;

				// Add dispersion factor
				foreach (Eyeball eye in Scene.GetGameObjectsOfType<Eyeball> ())
				{
					if (eye != this)
					{
						Vector2 dispersionVector = eye.Position2D - Position2D;
						if (dispersionVector.LengthSquared () < DISPERSION_DISTANCE_SQR)
						{
							desiredSpeed3d -= dispersionVector;
						}
					}
				}
				// Add attraction factor
				Player target = GetTarget ();
				if (target != null)
				{
					// Only update the target if we found one (otherwise it should keep seeking the global target)
					_target = target;
				}
				var targetPos = _target != null ? _target.Position2D : Position2D;
				// desiredSpeed3d held this Eyeball's position minus every close neighbour's
				// offset, so subtracting Position2D leaves only the summed repulsion. Example: one
				// neighbour at (+10, 0) and a target at (0, -100) give (-10, 0) * 1 + (0, -100) *
				// 0.25 = (-10, -25), which normalizes to about (-0.37, -0.93).
				desiredSpeed3d = (desiredSpeed3d - Position2D) * DispersionFactor + (targetPos - Position2D) * AttractionFactor;

				float SpeedMultiplier = 1;
				// A zero vector, for instance with no close neighbours and no target, is left
				// unnormalized, so MaxSpeed becomes zero.
				if (desiredSpeed3d.LengthSquared () > 0)
				{
					desiredSpeed3d.Normalize ();
				}

				BodyComponent.Displacement.MaxSpeed = ParisMath.ToVector3 (desiredSpeed3d * WalkSpeed * SpeedMultiplier);
				if (Animator.CurrentAnimationName != "Turn")
				{
					_desiredHorizontalFlip = BodyComponent.Displacement.MaxSpeed.X < 0;
					if (HorizontalFlipped == _desiredHorizontalFlip)
					{
						_directionChangeTimer = 0;
					}
					else
					{
						_directionChangeTimer += deltaTime;
					}
					// The turn starts only after more than 0.4 seconds of continuously wanting the
					// other facing. Any tick that already faces the desired way resets the count.
					if (_directionChangeTimer > DIRECTION_CHANGE_THRESHOLD)
					{
						Animator.CurrentAnimationName = "Turn";
					}
				}
			}
		}

		public override string GetIdleAnimName()
		{
			return "Fly";
		}

		public override string GetDeathAnimName()
		{
			return "Fly";
		}

		public override void AnimationFinished()
		{
			if (Animator.CurrentAnimationName == "Turn")
			{
				HorizontalFlipped = _desiredHorizontalFlip;
				PlayAnimation(GetIdleAnimName());
			}
		}
	}
}
