/*
 * An enemy that rises at WalkSpeed while swaying sideways, and is moved back below the camera view
 * when it goes out of sight above it. Reset turns off playfield collision and sets two flags. The
 * first Tick places the specter just below the screen, then motion waits for InitialMotionDelay.
 * After that each tick sets the horizontal max speed from a sine of an accumulated phase.
 * _accumulatedTime first counts the delay, then is reset to 0 and reused as that phase.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris;
using Paris.Engine;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
	public class Specter : Enemy
	{
		#region GOLib

			/// <summary>
			/// Amplitude of the horizontal max speed; with the default 100 it swings between -100
			/// and 100.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Motion Range")]
			public float MotionRange { get; set; }

			/// <summary>
			/// Sway cycles per second, because the phase grows by 2π times this per second.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Motion Speed")]
			public float MotionSpeed { get; set; }

			/// <summary>
			/// Added on each side of the screen rectangle before the out-of-view test in Tick;
			/// OnMovedOutsideScene uses the vertical value as a margin.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Horizontal deactivation distance from camera rectangle (current screen)")]
			public int DeactivationDistanceHorizontal { get; set; }

			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Vertical deactivation distance from camera rectangle (current screen)")]
			public int DeactivationDistanceVertical { get; set; }

			/// <summary>
			/// Distance below the bottom of the camera rectangle where the specter is placed when
			/// it loops back.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("When looping back (reposition at the bottom, out of view), the reposition distance from bottom of the camera rectangle (current screen)")]
			public int LoopRepositionDistance { get; set; }

			/// <summary>
			/// When true, the target is fetched and faced on every moving tick.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Should it always face its current target?")]
			public bool AlwaysFaceTarget { get; set; }

			/// <summary>
			/// Amount of time after activation before the Specter shows up & moves.
			/// </summary>
			[GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Amount of time after activation before the Specter shows up & moves.")]
			public float InitialMotionDelay { get; set; }


			public Specter()
			{
				DeactivationDistanceHorizontal = 50;
				DeactivationDistanceVertical = 50;
				LoopRepositionDistance = 36;
				MotionRange = 100.0f;
				MotionSpeed = 1.0f;

				AlwaysFaceTarget = true;
				InitialMotionDelay = 0.0f;
			}
		#endregion

		public override void Init()
		{
			_canThink = false;

			base.Init();

			_pushback.CanPushbackBeMirrored = false;
		}

		public override void Reset()
		{
			base.Reset();

			if (BodyComponent != null)
			{
				BodyComponent.Displacement.ResetSpeed();
				BodyComponent.CollideWithTiles = PlayfieldFlag.None;
				// Removing playfield collision lets it pass through level geometry as it rises.
				BodyComponent.CollisionMask &= ~CollisionFlag.Playfield;
			}

			// The move below the screen is left to the next Tick instead of being done here.
			_initializingPosition = true;
			_accumulatedTime = 0.0f;
			_isInInitialMotionDelay = true;

		}
		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);

			if (_initializingPosition)
			{
				// One-time placement below the screen before any motion.
				LoopBackReposition();
				_initializingPosition = false;
			}

			if (_isInInitialMotionDelay)
			{
				// While waiting, this method sets no motion and skips the off-screen check below.
				_accumulatedTime += deltaTime;
				if (_accumulatedTime >= InitialMotionDelay)
				{
					// Reset to 0 so the sway phase starts at zero once motion begins.
					_accumulatedTime = 0.0f;
					_isInInitialMotionDelay = false;
				}

				return; // return early.
			}

			if (!IsDead && !IsFrozen)
			{
				// With MotionSpeed 1, the phase grows by 2π per second, giving one full sway per
				// second.
				_accumulatedTime += deltaTime * MotionSpeed * ParisMath.TwoPi;
				var sin = (float)Math.Sin(_accumulatedTime);

				// Y is capped at -WalkSpeed, which moves it upward given that smaller Y is treated
				// as above the screen.
				BodyComponent.Displacement.MaxSpeed = new Vector3(sin * MotionRange, -WalkSpeed, 0.0f);

				if (AlwaysFaceTarget)
				{
					// We always get our target!!!
					_target = GetTarget();
					// The target is fetched again on every tick, so facing follows target changes
					// at once.
					FaceTarget();
				}
			}

			if (!IsVisibleOnScreen) // if not visible, then respawn it
			{
				var screenRect = Scene2d.Active.CurrentCamera.GetScreenZone();

				// Only a specter that has gone above the screen is moved; one that is off to a
				// side or below is left alone.
				if (Position.Y < screenRect.Y) // if going out of sight.
				{
					// Example: with the default 50 and 50, the rectangle grows by 50 on every
					// side, so the specter is moved only once it is more than 50 units outside.
					screenRect.Inflate(DeactivationDistanceHorizontal, DeactivationDistanceVertical);

					if (!ParisMath.Contains(screenRect, Position))
					{
						LoopBackReposition(); // loop back!
					}
				}
			}
		}

		public override string GetIdleAnimName()
		{
			return "Move";
		}

		public override string GetDeathAnimName()
		{
			return GetIdleAnimName();
		}

		public override void OnMovedOutsideScene()
		{
			var rect = Animator.GetCurrentFrameRect();
			var levelRect = Scene2d.Active.Playfield.GOLayer.CollisionLayerBounds;

            // The specter is moved back only when the bottom of its frame plus the vertical margin
            // is still above the top of the level bounds.
            if ((rect.Bottom + DeactivationDistanceVertical) < levelRect.Top)
			{
				LoopBackReposition();
			}
		}
        
		private void LoopBackReposition()
		{
			var screenRect = Scene2d.Active.CurrentCamera.GetScreenZone();
			// Only Y changes; the horizontal position is kept.
			Position = Position.WithY(screenRect.Bottom + LoopRepositionDistance);
		}

		    #region States

		    /// <summary>
		    /// Starts true; Reset sets it again so each reset repeats the delay.
		    /// </summary>
		    protected bool _isInInitialMotionDelay = true;
		    private bool _initializingPosition;
		    protected float _accumulatedTime;

		    #endregion
	}
}
