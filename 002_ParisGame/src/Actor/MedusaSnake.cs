/*
 * An enemy that turns toward its default target, hops, and crawls along the floor until it leaves
 * the screen. Reset turns off boundary, tile and vertical collision and, outside editor mode,
 * enters the Crawl state. Crawl's Init sets horizontal motion from WalkSpeed and WalkAcceleration
 * and vertical speed from StartingSpeedY. Its Update deactivates the snake once it is off screen,
 * and LateUpdate and Leave hold it at the boss floor height.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.System.FSM;
using Paris.Engine.Physic;
using NLog;
using Paris.Engine.Context;

namespace Paris.Game.Actor
{
	public class MedusaSnake : Enemy
	{
		public override bool IsDemon
		{
			get { return false; }
		}

		public Player DefaultTarget { get; set; }

		#region This object geek properties

		protected enum MedusaSnakeStates
		{
			Crawl = 10,
			Count
		}

		#endregion

		#region This object editor properties

		/// <summary>
		/// Vertical speed given when Crawl starts, which sets off the hop; the default is -300.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Type), global::System.ComponentModel.Category("Class"), global::System.ComponentModel.Description("")]
		public float StartingSpeedY
		{
			get;
			set;
		} = -300;

		#endregion

		#region This object methods

		public override void Init()
		{
			_canThink = false;

			base.Init();

			this._pushback.CanPushbackBeMirrored = false;
		}

		protected override void AddStates()
		{
			base.AddStates();

			_fsm.AddState(new FSM.State(StateCrawl));
		}

		public override void Reset()
		{
			base.Reset();

			if (BodyComponent != null)
			{
				BodyComponent.CollideWithBoundaryX = false;
				BodyComponent.CollideWithTiles = PlayfieldFlag.PLAYFIELD_NONE;
				// Boundary, tile and vertical collision are all dropped, so the hop and any fall
				// are limited only by the floor clamp that Crawl runs each frame and in Leave.
				BodyComponent.CollisionMask = BodyComponent.CollisionMask & ~CollisionFlag.COLLISION_VERTICAL;
			}

			if (ContextManager.Singleton.EditorMode == false)
			{
				this._fsm.SetState(MedusaSnakeStates.Crawl);
			}
		}

		/// <summary>
		/// The walk, idle and death names all resolve to "Move", so every one of these uses the
		/// same animation.
		/// </summary>
		public override string GetWalkAnimName(bool isForward = true)
		{
			return "Move";
		}

		public override string GetIdleAnimName()
		{
			return this.GetWalkAnimName();
		}

		public override string GetDeathAnimName()
		{
			return this.GetIdleAnimName();
		}

		public virtual void StateCrawl(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					// Each entry into Crawl retargets DefaultTarget before FaceTarget, so
					// IsFacingRight is settled before InvertFacing uses it for speed and max
					// speed.
					this._target = this.DefaultTarget;
					this.FaceTarget();

					this.BodyComponent.Displacement.Acceleration = new Vector3
					(
						this.WalkAcceleration,
						this.BodyComponent.Displacement.Acceleration.Y,
						0
					);
					this.BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing
					(
						new Vector3
						(
							this.WalkSpeed,
							this.BodyComponent.Displacement.MaxSpeed.Y,
							0
						),
						this.IsFacingRight
					);
					this.BodyComponent.Displacement.Speed = ParisMath.InvertFacing
					(
						new Vector3
						(
							this.WalkSpeed,
							this.StartingSpeedY,
							0
						),
						this.IsFacingRight
					);
					this.PlayAnimation(this.GetWalkAnimName());
					break;

				case FSM.StateStep.Update:
					// Once off screen the snake sets Active to false, and nothing in this state
					// turns it back on.
					if (this.IsVisibleOnScreen == false)
						this.Active = false;
					break;

				case FSM.StateStep.LATE_UPDATE:
				case FSM.StateStep.Leave:
					// A Y greater than the floor value means the body has passed the floor, so it
					// is snapped back. Multiplying by UnitX then clears the Y and Z parts of
					// acceleration and max speed.
					if (this.BodyComponent.Position.Y > MedusaBoss.FLOOR_POSITION_Y)
					{
						this.BodyComponent.Position = new Vector3
						(
							this.BodyComponent.Position.X,
							MedusaBoss.FLOOR_POSITION_Y,
							this.BodyComponent.Position.Z
						);
						this.BodyComponent.Displacement.Acceleration *= Vector3.UnitX;
						this.BodyComponent.Displacement.MaxSpeed *= Vector3.UnitX;
					}
					break;
			}
		}

		#endregion
	}
}
