/*
 * A hammer piece of the Ravenous boss's final form. Its own thinking is switched off, so it moves
 * only when its public methods are called. Reset finds the first RavenousBoss in the scene and
 * builds an Orbiter and a CurveFollower from the boss's tuning, and the states use both.
 * StartOrbiting resets the machine to state 0 and starts the orbit, which StateIdle's update step
 * advances while also spinning the sprite. MoveInPosition and Fall store their data, switch state
 * and both end in Waiting. Collision is on only during a fall, and while the boss is active a
 * dying hammer only copies the boss's visibility.
 */
using System;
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
	public class RavenousHammer : Enemy
	{
		#region FSM_CLASS declaration
		/// <summary>
		/// Ids start at 10 and are cast to byte for the FSM; IsMoving counts MoveInPosition and
		/// Fall as moving and Waiting as stopped.
		/// </summary>
		protected enum RavenousHammerStates
		{
			MoveInPosition = 10,
			Waiting,
			Fall,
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
		private Orbiter _orbiter;
		private CurveFollower _curveFollower;
		/// <summary>
		/// The rotation at the start of a move, reduced modulo a full turn, and the rotation wanted
		/// at its end; StateMoveInPosition interpolates between them.
		/// </summary>
		private float _movementInitialAngle;
		private float _movementFinalAngle;
		private Vector2 _movementDestination = Vector2.Zero;
		#endregion

		#region PROPERTIES
		/// <summary>
		/// Write-only switch: true sets the mask to all flags and false to none, then the body is
		/// invalidated in the active scene's collision manager; with no body it does nothing.
		/// </summary>
		public bool IsCollision
		{
			set
			{
				if(BodyComponent != null)
				{
					BodyComponent.CollisionMask = value ? CollisionFlag.All : CollisionFlag.None;
					Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
				}
			}
		}

		public bool IsMoving => _fsm.IsInState((byte) RavenousHammerStates.MoveInPosition) || _fsm.IsInState((byte) RavenousHammerStates.Fall);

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
			// Set before base.Init so base initialisation already sees thinking turned off;
			// movement comes only from the public calls below.
			_canThink = false;
			base.Init();
		}

		protected override void AddStates()
		{
			base.AddStates();
			_fsm.AddState(StateMoveInPosition);
			_fsm.AddState(StateWaiting);
			_fsm.AddState(StateFall);
		}

		/// <summary>
		///		Reset object to default state
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			CanBeHurt = false;
			ActivateByScreenVisibility = false;

			RigidBody bodyComponent = BodyComponent;

			// Collision starts off and is turned on only by the Fall state.
			IsCollision = false;

			// Outside editor mode a RavenousBoss must be in the scene, because its curves are read
			// at once; in editor mode no orbiter or curve follower is built, so the orbit and move
			// calls need a running game.
			if(!ContextManager.Singleton.EditorMode)
			{
				_boss = Scene.GetGameObjectsOfType<RavenousBoss>().FirstOrDefault();
				_orbiter = new Orbiter(_boss, this);
				_curveFollower = new CurveFollower(this, _boss.FinalFormHammerMoveCurveX, _boss.FinalFormHammerMoveCurveY);
			}
		}

		public void SetOrbitTarget(Vector3 position)
		{
			_orbiter.SetOrbitTarget(position);
		}

		public void StartOrbiting(float angle)
		{
			// The machine goes back to state 0 before the orbit starts, so any move or fall in
			// progress is left.
			_fsm.SetState(0);
			_orbiter.StartOrbiting(angle, false);
		}

		public void StopOrbiting()
		{
			_orbiter.StopOrbiting();
		}

		public void MoveInPosition(Vector2 destination, float finalAngle)
		{
			// Both values must be stored before the state switch, because the Begin step of
			// StateMoveInPosition reads them.
			_movementDestination = destination;
			_movementFinalAngle = finalAngle;
			_fsm.SetState((byte) RavenousHammerStates.MoveInPosition);
		}

		public void Fall()
		{
			_fsm.SetState((byte) RavenousHammerStates.Fall);
		}

		public override string GetIdleAnimName() => "Hammer";

		/// <summary>
		/// Empty override, so the base reaction to leaving the scene does not run for this piece.
		/// </summary>
		public override void OnMovedOutsideScene()
		{
		}
		#endregion

		#region PROTECTED
		protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateIdle(stateStep, deltaTime);

			switch(stateStep)
			{
				case FSM.StateStep.Begin:
					// Clears any leftover fall motion so the body adds no movement of its own
					// while the orbiter places it.
					BodyComponent.Displacement.Acceleration = Vector3.Zero;
					BodyComponent.Displacement.Speed = Vector3.Zero;
					BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
					break;

				case FSM.StateStep.Update:
					_orbiter.UpdateOrbit(deltaTime);

					// With the default RotationSpeed of PI, a deltaTime of 0.5 adds PI/2 to the
					// rotation.
					Animator.Rotation += RotationSpeed * deltaTime;
					break;
			}
		}

		protected void StateMoveInPosition(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Begin:
					BodyComponent.Displacement.Acceleration = Vector3.Zero;
					BodyComponent.Displacement.Speed = Vector3.Zero;
					BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

					_curveFollower.StartWithSpeed(_movementDestination, _boss.FinalFormHammerMoveSpeed);

					// The remainder keeps the start angle within one turn of zero, so the lerp
					// does not unwind turns piled up while spinning; a rotation of 7π becomes π.
					_movementInitialAngle = Animator.Rotation % ParisMath.TWOPI;
					break;

				case FSM.StateStep.Update:
					// The follower's progress drives the angle, so rotation and position reach
					// their targets together; a progress of 0.5 gives the midpoint angle.
					Animator.Rotation = ParisMath.Lerp(_movementInitialAngle, _movementFinalAngle, _curveFollower.Progress);
					break;

				case FSM.StateStep.PostUpdate:
					// The follower advances after the update step, and reaching the destination
					// hands over to Waiting.
					_curveFollower.PostTick(deltaTime);

					if(_curveFollower.HasReachedDestination)
					{
						_fsm.ChangeState((byte) RavenousHammerStates.Waiting);
					}

					break;

				case FSM.StateStep.End:
					// Snaps to the exact final angle on leaving, whatever the last progress value
					// was.
					Animator.Rotation = _movementFinalAngle;
					break;
			}
		}

		protected void StateWaiting(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Begin:
				// Waiting holds the hammer still by clearing all displacement.
				BodyComponent.Displacement.Acceleration = Vector3.Zero;
				BodyComponent.Displacement.Speed = Vector3.Zero;
				BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
					break;
			}
		}


		protected void StateFall(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Begin:
					// The fall uses the vertical axis only, with the boss's acceleration, start
					// speed and cap.
					BodyComponent.Displacement.Acceleration = new Vector3(0, _boss.FinalFormHammerFallAcceleration, 0);
					BodyComponent.Displacement.Speed = new Vector3(0, _boss.FinalFormHammerFallInitialSpeed, 0);
					BodyComponent.Displacement.MaxSpeed = new Vector3(0, _boss.FinalFormHammerFallMaxSpeed, 0);
					IsCollision = true;

					AudioManager.Singleton.PlaySound(FallSound);
					break;

				case FSM.StateStep.Update:
					// Landing ends the fall; the switch to Waiting runs End, which turns collision
					// off again.
					if(IsOnGround)
					{
						AudioManager.Singleton.PlaySound(ImpactSound);
						Scene2d.Active.ApplyGeneralCameraShake(GroundHitShake, GroundHitShakeDuration);
						_fsm.ChangeState((byte) RavenousHammerStates.Waiting);
					}

					break;

				case FSM.StateStep.End:
					// End runs on any exit from Fall, so collision is off again even when another
					// call interrupts the fall.
					IsCollision = false;
					break;
			}
		}

		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Update:
					// While the boss object is active, the dying update only copies the boss's
					// visibility, so the piece shows and hides with it; once the boss is gone or
					// inactive the base dying update runs.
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
		/// Spin rate used by StateIdle; it defaults to PI per second.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor), Category("Class"), Description("")]
		public float RotationSpeed { get; set; } = ParisMath.PI;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor), Category("Class"), Description("")]
		public Vector2 GroundHitShake { get; set; } = new Vector2(0, 6);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor), Category("Class"), Description("")]
		public float GroundHitShakeDuration { get; set; } = 0.1f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor), Category("Sounds"), Description("")]
		public SoundID ImpactSound { get; set; } = new SoundID("FoeGashFistImpact");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor), Category("Sounds"), Description("")]
		public SoundID FallSound { get; set; } = new SoundID("FoeGashFistPrepare");
		#endregion
	}
}
