/*
 * Pushes the player along the generator's orientation while it cycles on and off. Every change to
 * width, length, drop-off length, orientation or position recomputes two world-space rectangles:
 * the full zone stretching out from the generator and a drop-off zone adjoining its far end. Reset
 * starts an initial delay, after which Tick alternates active and inactive phases. While on, Tick
 * picks a targetable Paladin, otherwise a Squire, and pushes it with a force scaled by where its
 * collision box centre lies, either as a fixed passive speed or as acceleration added to its
 * displacement speed.
 */
using System.Linq;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Obstacle
{
	/// <summary>
	/// Generate a wind that pushes (or holds back) the player.
	/// </summary>
	public class WindGenerator : OrientableObstacle
	{
		#region Attributes

		/// <summary>
		/// Width of the detection zone.
		/// </summary>
		[Description("")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public int DetectionZoneWidth
		{
			get
			{
				return _detectionZoneWidth;
			}
			// Each zone setter recomputes both rectangles at once, so the yellow and orange editor
			// outlines and the push area follow edits immediately.
			set
			{
				_detectionZoneWidth = value;
				ComputeDetectionZone();
			}
		}
		private int _detectionZoneWidth;

		/// <summary>
		/// Length of the zone.
		/// </summary>
		[Description("")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public int DetectionZoneLength
		{
			get
			{
				return _detectionZoneLength;
			}
			set
			{
				_detectionZoneLength = value;
				ComputeDetectionZone();
			}
		}
		private int _detectionZoneLength;

		/// <summary>
		/// Size of the zone inside which the 
		/// wind effect drops off (becomes weaker and weaker) linearly.
		/// </summary>
		[Description("Size of the zone inside which the wind effect drops off (becomes weaker and weaker) linearly.")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public int DropOffLength
		{
			get
			{
				return _dropOffLength;
			}
			set
			{
				_dropOffLength = value;
				ComputeDetectionZone();
			}
		}
		private int _dropOffLength;

		[Description("Initial Delay")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public float InitialDelay { get; set; }

		[Description("")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public float ActiveDuration { get; set; }

		[Description("")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public float InactiveDuration { get; set; }

		[Description("")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public float Force { get; set; }

		/// <summary>
		/// If TRUE, will use a different system than the Player's Displacement. The PlayfieldPassiveSpeed
		/// system is simpler but works only on the ground.
		/// </summary>
		[Description("If TRUE, will use a different system than the Player's Displacement. The PlayfieldPassiveSpeed system is simpler but works only on the ground.")]
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public bool UsePlayfieldPassiveSpeed { get; set; }

		/// <summary>
		/// When false, no animation is played and the animator is hidden, but the wind cycle and
		/// the push still run.
		/// </summary>
		[Description("")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public bool Visible { get; set; } = true;

		/// <summary>
		/// SFX to play when on.
		/// </summary>
		[Description("")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Instance)]
		[Category("Sounds")]
		public SoundID ActiveSound { get; set; } = new SoundID();

		[Description("")]
		[GameObjectAttributes( GameObjectAttributes.PropertyScope.Class)]
		[Category("Instance")]
		public bool Silent { get; set; }

		public override Direction Orientation
		{
			get
			{
				return base.Orientation;
			}
			set
			{
				base.Orientation = value;
                ComputeDetectionZone();
			}
		}

		public override Vector3 Position
		{
			get
			{
				return base.Position;
			}
			set
			{
				base.Position = value;
				ComputeDetectionZone();
			}
		}

		#endregion

		#region State

		/// <summary>
		/// Counts down the current phase: the initial delay first, then each active or inactive
		/// duration.
		/// </summary>
		private float _stateTimer;
		private bool _isOn;
		private bool _isInInitialDelay;

		#endregion

		#region Data

		/// <summary>
		/// Complete detection zone.
		/// </summary>
		private Rectangle _detectionZone;

		/// <summary>
		/// Zone inside which wind strength drops off linearly.
		/// </summary>
		private Rectangle _detectionZoneDropOff;

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public WindGenerator() : base()
		{
			// Default params.
			ActiveDuration = 4.0f;
			InactiveDuration = 4.0f;
			Force = 500.0f;
			DetectionZoneWidth = 32;
			DetectionZoneLength = 64;

			ComputeDetectionZone();
		}

		#endregion

		#region Editor

		public override void RenderEditor()
		{
			base.RenderEditor ();

			if (Selected)
			{
				Renderer.Singleton.DrawRectangle(_detectionZone, Color.Yellow, 0, false);
				Renderer.Singleton.DrawRectangle(_detectionZoneDropOff, Color.Orange, 0, false);
			}
		}

		#endregion

		#region Misc

		/// <summary>
		/// Example facing Right with width 32, length 64, drop-off 16 at position (100,200): the
		/// zone is 64x32 offset by (0,-16), giving (100,184,64,32), and the drop-off zone starts at
		/// its right edge as (164,184,16,32).
		/// </summary>
		protected void ComputeDetectionZone()
		{
			// Rect
			_detectionZone = new Rectangle(0, 0,
				IsVertical ? DetectionZoneWidth : DetectionZoneLength,
				IsVertical ? DetectionZoneLength : DetectionZoneWidth);

			// Reposition
			switch (Orientation)
			{
				case Direction.Up:
					_detectionZone.Offset(-DetectionZoneWidth / 2, -DetectionZoneLength);
					break;

				case Direction.Down:
					_detectionZone.Offset(-DetectionZoneWidth / 2, 0);
					break;

				case Direction.Left:
					_detectionZone.Offset(-DetectionZoneLength, -DetectionZoneWidth / 2);
					break;

				case Direction.Right:
					_detectionZone.Offset(0, -DetectionZoneWidth / 2);
					break;
			}

			_detectionZone.Offset(ParisMath.ToPoint(Position2D));


			// Then same for dropoff zone.
			_detectionZoneDropOff = new Rectangle(0, 0,
				IsVertical ? DetectionZoneWidth : DropOffLength,
				IsVertical ? DropOffLength : DetectionZoneWidth);

			switch (Orientation)
			{
				case Direction.Up:
					// Facing Up the zone grows toward negative Y, so the drop-off sits above the
					// zone's top edge.
					_detectionZoneDropOff.Offset(_detectionZone.X, _detectionZone.Y - DropOffLength);
					break;

				case Direction.Down:
					_detectionZoneDropOff.Offset(_detectionZone.X, _detectionZone.Y + _detectionZone.Height);
					break;

				case Direction.Left:
					_detectionZoneDropOff.Offset(_detectionZone.X - DropOffLength, _detectionZone.Y);
					break;

				case Direction.Right:
					_detectionZoneDropOff.Offset(_detectionZone.X + _detectionZone.Width, _detectionZone.Y);
					break;
			}
		}

		#endregion

		#region GameLoop

		public override void Init()
		{
			base.Init();
			ComputeDetectionZone();
		}

		public override void Reset()
		{
			base.Reset ();

			_isOn = false;

			if (Visible)
			{
				PlayAnimation("Inactive");
			}
			// The generator starts off and waits InitialDelay seconds before the first active
			// phase.
			_stateTimer = InitialDelay;
			_isInInitialDelay = true;
			Animator.Visible = Visible;
		}

		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);

			if (_isInInitialDelay)
			{
				_stateTimer -= deltaTime;

				if (_stateTimer <= 0)
				{
					// Adding rather than assigning carries the overshoot into the first active
					// phase: with InitialDelay 0.5 and ticks of 0.3 the timer reaches -0.1, then
					// becomes 3.9 with the default ActiveDuration of 4.
					_stateTimer += ActiveDuration;
					_isOn = true;

					if (Visible)
					{
						PlayAnimation("Active");
					}

					_isInInitialDelay = false;
				}
				// Returning here means no push on any delay tick, including the one that switches
				// the wind on.
				return;
			}
			else
			{
				_stateTimer -= deltaTime;

				if (_stateTimer <= 0)
				{
					_isOn = !_isOn;

					// Later phases assign the duration outright, so the overshoot past zero is
					// dropped.
					_stateTimer = _isOn ? ActiveDuration : InactiveDuration;

					if (Visible)
					{
						PlayAnimation(_isOn ? "Active" : "Inactive");
					}
				}
			}

			if (_isOn)
			{
				if (IsVisibleOnScreen && (!Silent))
				{
					AudioManager.Singleton.PlaySound(ActiveSound);
				}

				Player foundPlayer = null;

				// Priority to Paladin if both playable.
				Paladin playerPaladin = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
				// A Paladin that exists but cannot be targeted falls through to the Squire; at
				// most one player is pushed per tick.
				if (playerPaladin != null && (playerPaladin.CanBeTargetted))
				{
					foundPlayer = playerPaladin;
				}
				else
				{
					Squire playerSquire = Scene.GetGameObjectsOfType<Squire>().FirstOrDefault();
					if (playerSquire != null && (playerSquire.CanBeTargetted))
					{
						foundPlayer = playerSquire;
					}
				}

				// Found a player?
				if (foundPlayer != null)
				{
					// Push it.

					// Compute distance for drop-off.
					Rectangle playerRect = foundPlayer.BodyComponent.GetCollisionAtWorldPos();

					Vector2 playerBoxCenter = ParisMath.ToVector2(playerRect.Center);

					float dist = 0;

					// Drop-off
					if (_detectionZoneDropOff.Intersects(playerRect))
					{
						// The drop-off zone is checked first, so a player overlapping both zones
						// gets the weaker fractional strength.
						switch (Orientation)
						{
							case Direction.Up:
								// The fraction runs from 0 at the far edge to 1 next to the full
								// zone: with a drop-off height of 32 and the centre 8 pixels below
								// the top, dist is 0.25. The centre can lie outside the rectangle
								// while the boxes overlap, which is why the result is clamped
								// later.
								dist = (playerBoxCenter.Y - _detectionZoneDropOff.Top) / (float)_detectionZoneDropOff.Height;
								break;

							case Direction.Down:
								dist = (_detectionZoneDropOff.Bottom - playerBoxCenter.Y) / (float)_detectionZoneDropOff.Height;
								break;

							case Direction.Left:
								dist = (playerBoxCenter.X - _detectionZoneDropOff.Left) / (float)_detectionZoneDropOff.Width;
								break;

							case Direction.Right:
								dist = (_detectionZoneDropOff.Right - playerBoxCenter.X) / (float)_detectionZoneDropOff.Width;
								break;
						}
					}
					else if (_detectionZone.Intersects(playerRect))
					{
						// Anywhere in the full zone outside the drop-off area the wind acts at
						// full strength.
						dist = 1;
					}

					// A player touching neither zone keeps dist at 0 and is not pushed. The
					// passive-speed mode overwrites the speed each tick without deltaTime, while
					// the displacement mode adds Force times dist times deltaTime, about 8.3 per
					// tick for Force 500, dist 1 at 60 ticks per second.
					if (dist > 0)
					{
						// Use playfield passive system?
						if (UsePlayfieldPassiveSpeed)
						{
							// Apply constant force.
							foundPlayer.BodyComponent.PlayfieldPassiveSpeed = Orientation2Normal() * Force * ParisMath.Clamp(dist, 0, 1);
						}
						else
						{
							// Apply physic (displacement)
							foundPlayer.BodyComponent.Displacement.Speed += 
								Orientation2Normal() * Force * ParisMath.Clamp(dist, 0, 1) * deltaTime;
						}
					}
				}
			}
		}

		public override void OnScreenVisibilityChanged()
		{
			base.OnScreenVisibilityChanged();
			// Reapplied after the base call so animator visibility keeps following the Visible
			// setting.
			Animator.Visible = Visible;
		}

		public override Rectangle GetVisibilityZone ()
		{
			// The visibility zone is the full detection zone, not the sprite's bounds.
			return _detectionZone;
		}

		#endregion
	}
}
