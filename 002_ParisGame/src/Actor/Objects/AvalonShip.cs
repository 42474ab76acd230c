/*
 * Runs a scripted stage-end sequence for a ship object. A game message starts the sequence and
 * hands over a weapon, then each tick moves the main animation from Down through Rise to Up. While
 * the ship is Up, a shared event timer spawns a pooled weapon object once. Two further timers then
 * reveal turbine and booster overlay sprites, each playing a one-shot start animation before
 * falling back to a loop. Reset returns the ship to the lowered state with hidden overlays, and
 * Render draws the four overlays as left/right mirrored pairs every frame.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Game.Combat;
using Paris.Engine.Messaging;
using Paris.Game.Data;
using MessageInfoType = Paris.Engine.Messaging.MessageExtraInfo;
using Paris.Engine;

namespace Paris.Game.Actor
{
	public class AvalonShip : global::Paris.Engine.GameObject.AnimatedGameObject
	{
		/// <summary>
		/// Offsets from the ship's position for each overlay pair; Render passes each one through
		/// InvertFacing with false and with true to place the two sides of the pair.
		/// </summary>
		private static readonly Vector3 TURBINE_OFFSET = new Vector3(87, -32, 0);
		private static readonly Vector3 BOOSTER_OFFSET = new Vector3(92, 8, 0);

		/// <summary>
		/// Delay between the start of the event and the ship starting to rise.
		/// </summary>
		private const float EVENT_START_RISE_TIME = 0.5f;

		/// <summary>
		/// Seconds after event start before the little weapon ship appears.
		/// </summary>
		private const float EVENT_SUMMON_WEAPON_TIME = 7f;

		/// <summary>
		/// Delay between the ship being up and start of turbine animation.
		/// </summary>
		private const float TURBINE_DELAY = 0.5f;

		/// <summary>
		/// Delay between start of turbine animation and start of booster animation.
		/// </summary>
		private const float BOOSTER_DELAY = 2f;
		/// <summary>
		/// Weapon taken from the event message; SpawnOutroWeapon hands it to the spawned object and
		/// clears it, and a null value skips the spawn.
		/// </summary>
		private Weapon _outroWeapon = null;

		/// <summary>
		/// Turbine state; _turbineTimer advances only while the main animation is Up, so turbines
		/// appear 0.5 s after the ship reaches Up.
		/// </summary>
		private bool _turbineActive = false;
		private float _turbineTimer = 0f;
		private AnimatedObject2d _turbineAnimLeft = new AnimatedObject2d();
		private AnimatedObject2d _turbineAnimRight = new AnimatedObject2d();

		/// <summary>
		/// _boosterTimer advances only once turbines are active, so boosters appear 0.5 + 2 = 2.5 s
		/// after the ship reaches Up.
		/// </summary>
		private bool _boosterActive = false;
		private float _boosterTimer = 0f;
		private AnimatedObject2d _boosterAnimLeft = new AnimatedObject2d();
		private AnimatedObject2d _boosterAnimRight = new AnimatedObject2d();

		/// <summary>
		/// Set by the AvalonShipEvent message and cleared only by Reset; Tick does nothing until it
		/// is set.
		/// </summary>
		private bool _eventActive = false;
		private float _eventTimer = 0f;


		public AvalonShip() : base() { }

		public override void Init()
		{
			base.Init();

			// Overlays share the ship's animation set, so the Turbine* and Boosters* animations
			// must exist in it.
			_turbineAnimLeft.AnimationSetPath = AnimationSet;
			_turbineAnimLeft.Init();
			_turbineAnimRight.AnimationSetPath = AnimationSet;
			_turbineAnimRight.Init();

			_boosterAnimLeft.AnimationSetPath = AnimationSet;
			_boosterAnimLeft.Init();
			_boosterAnimRight.AnimationSetPath = AnimationSet;
			_boosterAnimRight.Init();
		}

		protected override void AddMessageLinks()
		{
			base.AddMessageLinks();
			// Subscribing here is what routes the event to ProcessMessage.
			LinkMessage((int)GameMessageType.AvalonShipEvent);
		}

		public override void Reset()
		{
			base.Reset();

			// Down is the state Tick waits in until the event starts.
			Animator.CurrentAnimationName = "Down";

			_outroWeapon = null;

			_turbineAnimLeft.Reset();
			_turbineAnimLeft.CurrentAnimationName = "TurbineLoop";
			// Hidden until Tick activates the overlay; Render still draws all four every frame, so
			// visibility alone keeps them off screen.
			_turbineAnimLeft.Visible = false;

			_turbineAnimRight.Reset();
			_turbineAnimRight.CurrentAnimationName = "TurbineLoop";
			// The right-hand overlays are flipped so they mirror the left ones.
			_turbineAnimRight.HorizontalFlipped = true;
			_turbineAnimRight.Visible = false;

			_turbineActive = false;
			_turbineTimer = 0f;

			_boosterAnimLeft.Reset();
			_boosterAnimLeft.CurrentAnimationName = "BoostersLoop";
			_boosterAnimLeft.Visible = false;
			
			_boosterAnimRight.Reset();
			_boosterAnimRight.CurrentAnimationName = "BoostersLoop";
			_boosterAnimRight.HorizontalFlipped = true;
			_boosterAnimRight.Visible = false;

			_boosterActive = false;
			_boosterTimer = 0f;

			_eventActive = false;
			_eventTimer = 0f;
		}

		public override void Render()
		{
			base.Render();

			var turbineOffset = TURBINE_OFFSET;
			_turbineAnimLeft.SetPosition(Position + ParisMath.InvertFacing(turbineOffset, false));
			_turbineAnimLeft.Render(this.GetRenderPriority());
			_turbineAnimRight.SetPosition(Position + ParisMath.InvertFacing(turbineOffset, true));
			_turbineAnimRight.Render(this.GetRenderPriority());

			var boosterOffset = BOOSTER_OFFSET;
			_boosterAnimLeft.SetPosition(Position + ParisMath.InvertFacing(boosterOffset, false));
			_boosterAnimLeft.Render(this.GetRenderPriority());
			_boosterAnimRight.SetPosition(Position + ParisMath.InvertFacing(boosterOffset, true));
			_boosterAnimRight.Render(this.GetRenderPriority());
		}

		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);

			if (_eventActive)
			{
				// The previous value lets the summon check fire only on the tick that crosses 7 s;
				// for example, ticks at 6.99 and then 7.01 spawn once, and later ticks do not.
				float lastEventTimer = _eventTimer;
				_eventTimer += deltaTime;

				// Only one transition happens per tick: Down goes to Rise at 0.5 s, and Rise goes
				// to Up when its animation finishes.
				switch (Animator.CurrentAnimationName)
				{
					case "Down":
					{
						// Start rising shortly after the event starts
						if (_eventTimer >= EVENT_START_RISE_TIME)
						{
							Animator.CurrentAnimationName = "Rise";
						}

						break;
					}

					case "Rise":
					{
						// Once risen, switch to the Up animation
						if (Animator.Finished)
						{
							Animator.CurrentAnimationName = "Up";
						}

						break;
					}

					case "Up":
					{
						// Send out the weapon ship
						if (_eventTimer >= EVENT_SUMMON_WEAPON_TIME && lastEventTimer < EVENT_SUMMON_WEAPON_TIME)
						{
							if (_outroWeapon != null)
							{
								SpawnOutroWeapon();
							}
						}

						// Overlay animations are advanced only here, so they freeze in any other
						// main animation.
						_turbineTimer += deltaTime;
						if (_turbineActive)
						{
							// Animate turbines
							_turbineAnimLeft.Tick(deltaTime);
							_turbineAnimRight.Tick(deltaTime);
							// Start plays once; the name check switches to the loop only on the
							// first finish instead of restarting it on every loop end.
							if (_turbineAnimLeft.Finished && _turbineAnimLeft.CurrentAnimationName != "TurbineLoop")
							{
								_turbineAnimLeft.CurrentAnimationName = "TurbineLoop";
							}
							if (_turbineAnimRight.Finished && _turbineAnimRight.CurrentAnimationName != "TurbineLoop")
							{
								_turbineAnimRight.CurrentAnimationName = "TurbineLoop";
							}

							_boosterTimer += deltaTime;
							if (_boosterActive)
							{
								// Animate boosters
								_boosterAnimLeft.Tick(deltaTime);
								_boosterAnimRight.Tick(deltaTime);
								if (_boosterAnimLeft.Finished && _boosterAnimLeft.CurrentAnimationName != "BoostersLoop")
								{
									_boosterAnimLeft.CurrentAnimationName = "BoostersLoop";
								}
								if (_boosterAnimRight.Finished && _boosterAnimRight.CurrentAnimationName != "BoostersLoop")
								{
									_boosterAnimRight.CurrentAnimationName = "BoostersLoop";
								}
							}
							else if (_boosterTimer >= BOOSTER_DELAY)
							{
								// Activate boosters
								_boosterAnimLeft.Visible = true;
								_boosterAnimLeft.CurrentAnimationName = "BoostersStart";
								_boosterAnimRight.Visible = true;
								_boosterAnimRight.CurrentAnimationName = "BoostersStart";
								_boosterAnimRight.HorizontalFlipped = true;
								_boosterActive = true;
							}
						}
						else if (_turbineTimer >= TURBINE_DELAY)
						{
							// Activate turbines
							_turbineAnimLeft.Visible = true;
							_turbineAnimLeft.CurrentAnimationName = "TurbineStart";
							_turbineAnimRight.Visible = true;
							_turbineAnimRight.CurrentAnimationName = "TurbineStart";
							_turbineAnimRight.HorizontalFlipped = true;
							_turbineActive = true;
						}

						break;
					}
				}
			}
		}

		public override void ProcessMessage(ParisObject sender, int messageType, MessageInfoType param)
		{
			base.ProcessMessage(sender, messageType, param);

			if (messageType == (int)GameMessageType.AvalonShipEvent)
			{
				// A payload of any other type is ignored, and the event does not start.
				AvalonShipEventMessageInfo ptevmi = param as AvalonShipEventMessageInfo;
				if (ptevmi != null)
				{
					_outroWeapon = ptevmi.StageEndWeaponInstance;

					_eventActive = true;
				}
			}
		}

		private void SpawnOutroWeapon()
		{
			// Hand the weapon over to the spawned weapon ship
			StageEndWeapon weaponAircraft = (StageEndWeapon)GameObjectPoolManager.Singleton.SpawnObject("Weapons\\StageEndWeapon", Position, true, true);
			weaponAircraft.Weapon = _outroWeapon;
			// Cleared so the weapon belongs only to the spawned object.
			_outroWeapon = null;
		}
	}
}
