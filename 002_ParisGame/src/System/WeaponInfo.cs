using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor;
using Paris.Game.Spells;
using NLog;

namespace Paris.Game.System
{
	/// <summary>
	/// A weapon within the game that the player can use.
	/// </summary>
	public class WeaponInfo : IEditorListItem, INotifyPropertyChanged
	{
		private static Logger _log = LogManager.GetCurrentClassLogger();

		#region Fields
		private AnimatedObject2dData _animatedObjectData;
		protected Spell _spell;
		private string _name = "";
		private string _animatedObjectPath = "";
		private string _spellPath = "";
		private LocID _nameId = new LocID();
		private int _damage = 30;
		#endregion
		#region Properties
		/// <summary>
		/// Semicolon seperated list of tags
		/// </summary>
		[Description("Semicolon seperated list of tags")]
		public string Tags { get; set; } = "";
		/// <summary>
		/// The animation ID of the weapon. Specifies which animation within an animated object to use.
		/// </summary>
		public AnimationID Animation { get; set; } = new AnimationID();
		/// <summary>
		/// The type of damage that the weapon deals out.
		/// </summary>
		public virtual WeaponType DamageType { get; set; } = WeaponType.Impact;
		/// <summary>
		/// How many uses a weapon has before disappearing.
		/// </summary>
		public virtual int Durability { get; set; } = 100;
		/// <summary>
		/// The speed at which a player swings this weapon.
		/// </summary>
		public virtual float Speed { get; set; } = 1.0f;
		/// <summary>
		/// Everything is considered on a 1 - 100 scale, hence when thrown it's easr to multiple 
		/// all the damage collected with 3.b so it's more balanced with future weapons.
		/// Units have alot of health inversly this would mean weapons would not be as effective
		/// </summary>
		public virtual float ThrownDamageModifier { get; set; } = 3.0f;

		/// <summary>
		/// Sound for when activating checkpoint beacons.
		/// </summary>
		[global::System.ComponentModel.Category("Sounds")]
		public SoundID ActivateCheckpointSound { get; set; } = new SoundID();

		[global::System.ComponentModel.Category("Sounds")]
		public SoundID AttackSoundUpward { get; set; } = new SoundID();
		[global::System.ComponentModel.Category("Sounds")]
		public List<SoundItem> AttackSounds { get; set; } = new List<SoundItem>();
		[global::System.ComponentModel.Category("Sounds")]
		public SoundID ThrowSound { get; set; } = new SoundID();
		[global::System.ComponentModel.Category("Sounds")]
		public SoundID WallHitSound { get; set; } = new SoundID();
		[global::System.ComponentModel.Category("Sounds")]
		public SoundID BreakSound { get; set; } = new SoundID();

		
		
		#endregion

        public WeaponInfo()
        {
			// Defaults are filled only for weapons created in the editor. During XML loading the
			// list would already hold defaults, so loaded attack sounds would be appended to them.
			if(ContextManager.Singleton.EditorMode==true
			   && !WeaponManager.Singleton.Serializing
				)
			{
				AssignDefaultSounds();
			}
        }

        public virtual string Name 
		{ 
			get { return _name; }
			set {
				_name = value;
				// The localisation key is "wpn" followed by the name, so "Sword" becomes
				// "wpnSword".
				_nameId.ID = "wpn"+_name;

				PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs("Name"));
			}
		}

		/// <summary>
		/// Location of spell that affects player on attack.
		/// </summary>
		[SpellPath]
		public string Spell { get { return _spellPath; } 
			set { 
				_spellPath = value; 
				// A null or empty path skips loading. A loaded spell is initialised immediately.
				if (_spellPath!=null && _spellPath.Length > 0)
				{
					_spell = ContextManager.Singleton.LoadContent<Spell>(_spellPath);
					_spell.Init();
				}
		
		
			} }
		/// <summary>
		/// Location of animation resource in resource path &amp; name without file 
		/// extension. Extension is assumed to be .file
		/// </summary>
		[AnimationPath("Weapons")]
		public string AnimatedObject { get { return _animatedObjectPath; } 
			set { 
				_animatedObjectPath = value;
				if (!string.IsNullOrEmpty(_animatedObjectPath))
				{
					// auto-province weapon name too
					if (string.IsNullOrEmpty(Name))
					{
						Name = Path.GetFileName(_animatedObjectPath);
					}
					try
					{
						_animatedObjectData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(_animatedObjectPath);
					}
					catch(Exception ex)
					{
						_log.Error("WeaponInfo: Could not load animation '{0}' (failed during LoadContent)", _animatedObjectPath);
					}
					// During serialization the data is kept, but Init and texture loading are
					// skipped.
					if (_animatedObjectData != null && !ContextManager.Singleton.Serializing)
					{
						bool loaded = false;
						_animatedObjectData.Init();
						// Load the textures we reference
						try
						{
							// The texture folder is everything up to and including the last
							// backslash, so "Weapons\Sword" gives "Weapons\". With no backslash,
							// LastIndexOf gives -1 and the +1 turns that into an empty prefix.
							_animatedObjectData.LoadTextures(_animatedObjectPath.Substring(0, _animatedObjectPath.LastIndexOf('\\') + 1));
							loaded = true;
						}
						catch (Exception ex)
						{
							_log.Error("WeaponInfo: Could not load animation '{0}' (failed during LoadTextures)", _animatedObjectPath);

						}
						// SourceData is assigned only after both LoadContent and LoadTextures
						// succeed. On any failure the error is logged and the animation stays
						// unbound, with no exception thrown.
						if (loaded)
						{
							Animation.SourceData = _animatedObjectData;
						}

					}


				}
				PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs("AnimatedObject"));
			} }

		[Browsable(false)]
		public virtual string ID { get { return Name; } }
		[Browsable(false)]
		public LocID NameLocID { get { return _nameId; } }
		[Browsable(false), XmlIgnore]
		public string ItemLabel { get { return Name; } }


		/// <summary>
		/// The damage this weapon deals out.
		/// </summary>
		public virtual int Damage { 
			// The cheat multiplier starts at 1 and is changed only through HasKey while
			// WeaponPower is active. Whips are never scaled. If HasKey set dmg to 2, a base of 30
			// would return 60. The setter stores the unscaled base.
			get { 
				var dmg = 1;
				//only modify melee not whip
				if(DamageType!=WeaponType.Whip){					
					GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.WeaponPower, ref dmg);
				}
				return _damage * dmg; 
			} 
			set { _damage = value; } }

		[Description("Is this weapon counted as a blacksmith weapon (dropped by Horseman) if no blacksmith/custom weapons are available (none crafted, not online)?")]
		public bool IsOfflineBlacksmithWeapon { get; set; } = false;

		[Description("Is this is an Ultimate weapon? They are permenently in inventory, break but regen on stage start, are unique (no duplicates).")]
		public bool IsUltimate { get; set; } = false;

		/// <summary>
		/// The height of this weapon (this is intended to be used for offsetting attacks)
		/// </summary>
		[XmlIgnore]
		public virtual int Height {
			get { 
				var animID = Animation.GetAnimID();
				// Uses the first frame of the chosen animation. Returns 0 if no data is loaded or
				// the animation index is out of range.
				if(_animatedObjectData!=null && 
				   animID>=0 && animID < _animatedObjectData.Animations.Count)
					return _animatedObjectData.Animations[animID].Frames[0].Rect.Height; 
				
				return 0; 
			} }

		/// <summary>
		/// Retrieve the localisation string for the specified weapon type.
		/// </summary>
		/// <returns>The weapon type as displayed in the HUD, etc.</returns>
		/// <param name="wpnType">Wpn type.</param>
		public static string GetWeaponTypeLoc(WeaponType wpnType)
		{
			// The key is "wpnType" followed by the enum name, so Impact looks up "wpnTypeImpact".
			return LocManager.Singleton.GetString("wpnType" + wpnType.ToString());
		}

		// PropertyChanged event implementation
		public event PropertyChangedEventHandler PropertyChanged;

		public override string ToString()
		{
			if (string.IsNullOrEmpty(Name))
				return "New Weapon";
			return Name;
		}


		public LocID GetSpellName()
		{
			if (_spell!=null)
			{
				return _spell.SpellNameLocID;
			}
			// With no spell, an empty LocID is returned instead of null.
			return new LocID();
		}

		// Implementation of main spell effect
		public bool CastSpell(Paris.Game.Actor.Player instigator)
		{
			// The return value tells the caller whether the spell wants the break sound. It is
			// false when there is no spell.
			if (_spell != null)
			{
				_log.Info("Spell {0} cast by {1} ({2})", _spell.SpellName, instigator.Name, Name);
				_spell.Apply(instigator);
				return _spell.PlayWeaponBreakSound;
			}
			return false;
		}

		protected void AssignDefaultSounds()
		{
			
				// Attack sounds are added only to an empty list. The single sound fields are
				// always overwritten.
				if (AttackSounds.Count == 0)
				{
					AttackSounds.Add(new SoundItem(new SoundID("PaladinSlash1")));
					AttackSounds.Add(new SoundItem(new SoundID("PaladinSlash2")));
				}
				AttackSoundUpward = new SoundID("PaladinSlash1");
				ThrowSound = new SoundID("WeaponThrow");
				WallHitSound = new SoundID("WeaponWallHit");
				BreakSound = new SoundID("PaladinWeaponShatter");
			
		}

	}

}
