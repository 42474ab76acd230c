/*
 * Keeps the game's weapon catalogue: a dictionary from weapon ID to WeaponInfo that holds built-in
 * weapons and user-made blacksmith weapons taken from UGC items. Preload runs Load on a loading
 * thread, and other threads block in WaitUntilPreloaded until the preloaded flag turns true. Load
 * fills the dictionary, then subscribes to UGC additions so that weapons arriving later join the
 * same dictionary. Custom weapons are also tracked in their own list, so a blacksmith filter
 * change can remove exactly those entries and query them again.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.System.UGC;
using Paris.Game.System.Weapons;
using Paris.System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;
using Paris.Game.HUD;

namespace Paris.Game.System
{
	public class WeaponManager : IPreloadable
	{
		#region Members
		// Static.
		private static Logger _log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Set by the constructor as well as by the lazy Singleton getter, so the most recently
		/// constructed instance is the one every caller sees.
		/// </summary>
		private static WeaponManager _singleton = null;
		private Texture2D _steamWorkshopBackground;
		#endregion
		#region Accessors
		public bool Preloaded => _preloaded;
		public Dictionary<string, WeaponInfo> Weapons => _weapons;
		/// <summary>
		/// True while either the context manager or this manager's own flag reports serialization;
		/// clearing the local flag leaves the context state as it is.
		/// </summary>
		public bool Serializing { get { return ContextManager.Singleton.Serializing || _serializing; } set { _serializing = value; } }
		public Texture2D SteamWorkshopBackground { get { return _steamWorkshopBackground; } }
		#endregion
		#region Serial data
		public static string DEFAULT_WEAPON_ANIMATION_SET = "2d\\Animations\\Weapons\\Weapons\\Weapons";
		#endregion
		#region Instance Members
		private bool _preloaded;
		private bool _serializing;
		private Dictionary<string, WeaponInfo> _weapons = new Dictionary<string, WeaponInfo>();
		/// <summary>
		/// Built-in weapons flagged as offline blacksmith weapons; GetRandomBlacksmithWeaponID
		/// falls back to this pool when no custom weapon is listed.
		/// </summary>
		private List<WeaponInfo> _offlineBlacksmithWeapons = new List<WeaponInfo>();
		/// <summary>
		/// Every CustomWeaponInfo currently in _weapons, kept so that BlacksmithFilterChanged can
		/// take them out again without touching built-in entries.
		/// </summary>
		private List<WeaponInfo> _customWeapons = new List<WeaponInfo>();
		private List<AnimatedObject2dData> _weaponAnimations = new List<AnimatedObject2dData>();
		#endregion

		// Static.
		public static WeaponManager Singleton { get { return _singleton ?? (_singleton = new WeaponManager()); } }

		public WeaponManager()
		{
			WeaponManager._singleton = this;
		}

		/// <summary>
		/// Polls the preloaded flag every 100 ms on the calling thread and only returns after Load
		/// has finished.
		/// </summary>
		public void WaitUntilPreloaded()
		{
			while (!this.Preloaded)
			{
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// The preloaded flag is set last, so GetWeaponInfo's assertion and WaitUntilPreloaded only
		/// pass once both the built-in and the UGC weapons are in the dictionary.
		/// </summary>
		public void Load()
		{
			_steamWorkshopBackground = ContextManager.Singleton.LoadContent<Texture2D>("Menu\\Blacksmith\\steamworkshopBGx2");

			// Preload weapons.
			WeaponList weapons = ContextManager.Singleton.LoadContent<WeaponList>("Weapons\\Weapons");
			this.AddWeapons(weapons.Items);
			AddBlacksmithWeapons();
			UGCManager.Singleton.ItemAdded += UGCItemAdded;
			this._preloaded = true;
		}

		/// <summary>
		/// Removes the old custom weapons by ID before querying again, so weapons the new filter
		/// excludes disappear and the rest are loaded fresh.
		/// </summary>
		public void BlacksmithFilterChanged()
		{
			foreach(CustomWeaponInfo weapon in _customWeapons)
			{
				_weapons.Remove(weapon.ID);
			}
			_customWeapons.Clear();
			AddBlacksmithWeapons();
		}

		/// <summary>Adds additional weapons discovered after initialization because of UGC(mods).</summary>
		private void AddBlacksmithWeapons()
		{
			List<string> requiredTags = new List<string>{ CustomWeaponInfo.UGC_TAG };
			WeaponBlacksmithSetting filter = GameInfo.Singleton.BlacksmithSettings;
			// The Personal setting drives the first flag and TributeApproved drives the third;
			// only items carrying the blacksmith weapon tag are returned.
			foreach(UGCItem ugc in UGCManager.Singleton.GetUGCItems(
					filter == WeaponBlacksmithSetting.Personal, requiredTags, filter == WeaponBlacksmithSetting.TributeApproved, true))
			{
				AddCustomWeapon(ugc);
			}
		}

		/// <summary>
		/// A load failure is logged with the item's details and the item is skipped, so one bad UGC
		/// item does not stop the rest of the list from loading.
		/// </summary>
		private void AddCustomWeapon(UGCItem ugc)
		{
			CustomWeaponInfo wpn = null;
			try
			{
				wpn = ugc.LoadContent<CustomWeaponInfo>(CustomWeaponInfo.WEAPON_FILENAME);
			}
			catch (Exception exc)
			{
				_log.Log(LogLevel.Error, "Failed to load custom weapon UGC:\nID = \"" + ugc.ID + "\"\nTitle = \"" + ugc.Title 
					+ "\"\nDescription = \"" + ugc.Description + "\"\nInstallPath = \"" + ugc.InstallPath + "\"\n(did the file get deleted by the user?)");
				_log.Log(LogLevel.Error, "Error for Weapon UGC:\n" + exc.ToString());
				return;
			}
			wpn.SetUGCItem(ugc);
			_log.Info("Custom weapon {0} \"{1}\" listed, spell {2}", wpn.ID, wpn.Name, wpn.GetSpellName().ID);
			// A repeated ID replaces the existing entry in place. If that entry was a built-in
			// weapon, removing it from the custom list does nothing, and the custom weapon simply
			// takes its slot.
			if(_weapons.Keys.Contains(wpn.ID))
			{
				_customWeapons.Remove(_weapons[wpn.ID]);
				_weapons[wpn.ID] = wpn;
				_customWeapons.Add(wpn);
			}
			else
			{
				_weapons.Add(wpn.ID, wpn);
				_customWeapons.Add(wpn);
			}
		}
		
		/// <summary>
		/// Raised by UGCManager for items that arrive after Load; only tagged items are turned into
		/// weapons.
		/// </summary>
		private void UGCItemAdded(object sender, UGCItemAddEventArgs e)
		{
			if(e.Item.HasRequiredTags(new List<string>{CustomWeaponInfo.UGC_TAG}))
			{
				AddCustomWeapon(e.Item);
			}
		}

		public WeaponInfo GetWeaponInfo(string id)
		{
			Assert.Throw(Preloaded, "Weapon manager not preloaded.");

			WeaponInfo weaponData = null;
			if (_weapons.TryGetValue(id, out weaponData))
			{
				return weaponData;
			}
			return null;
		}

		/// <summary>
		/// Picks the n-th custom weapon in dictionary order, with n drawn between 1 and the custom
		/// count. The walk wraps to the start until n custom entries have been passed; for example,
		/// with customs at positions 2 and 5 and n = 2, it returns position 5. If a full pass finds
		/// no custom weapon, it returns an offline blacksmith weapon or any non-whip weapon. An
		/// empty dictionary yields a default WeaponID.
		/// </summary>
		public WeaponID GetRandomBlacksmithWeaponID()
		{
			if (_weapons.Count > 0)
			{
				bool foundWorkshopWeapon = false;
				// Math.Max keeps count at least 1, even when there are no custom weapons, so the
				// loop always runs one full pass.
				int count = Math.Max(1, ParisMath.GetRandom(1, _customWeapons.Count));
				int index = 0;
				while (count > 0)
				{
					KeyValuePair<string, WeaponInfo> itr = _weapons.ElementAt(index);
					if (itr.Value is CustomWeaponInfo)
					{
						foundWorkshopWeapon = true;
						--count;
						if(count == 0)
						{
							return new WeaponID(itr.Key);
						}
					}
					++index;
					if(index >= _weapons.Count)
					{
						if(!foundWorkshopWeapon)
						{
							if (_offlineBlacksmithWeapons.Count > 0)
							{
								int r = ParisMath.GetRandom(0, _offlineBlacksmithWeapons.Count - 1);
								return new WeaponID(_offlineBlacksmithWeapons.ElementAt(r).ID);
							}
							else  // Special case if there are no weapons which can be found in blacksmith - only time this should happen is at the very 
							{				// beginning of the game where no medal level requirements are known. Just give a non-whip.
								int r = ParisMath.GetRandom(0, _weapons.Count - 1);
								while(_weapons.ElementAt(r).Value.DamageType == WeaponType.Whip)
								{
									// Steps forward with wrap-around from the random start until
									// it reaches a weapon whose damage type is not Whip.
									r = (r + 1) % _weapons.Count;
								}
								return new WeaponID(_weapons.ElementAt(r).Key);
							}
						}
						else
						{
							index = 0;
						}
					}
				}
			}
			return new WeaponID();
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate ID, so built-in weapon IDs must be unique.
		/// </summary>
		public void AddWeapon(WeaponInfo weapon)
		{
			_weapons.Add(weapon.ID, weapon);

			if(weapon.IsOfflineBlacksmithWeapon)
			{
				_offlineBlacksmithWeapons.Add(weapon);
			}

			// Load weapon animated object
			if (!string.IsNullOrEmpty(weapon.AnimatedObject))
			{
				AnimatedObject2dData animData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(weapon.AnimatedObject);
				// Textures are loaded from the animation asset's own folder, with the trailing
				// backslash kept: "a\\b\\Sword" gives "a\\b\\". A path without a backslash gives
				// an empty folder.
				animData.LoadTextures(weapon.AnimatedObject.Substring(0, weapon.AnimatedObject.LastIndexOf('\\') + 1));
				_weaponAnimations.Add(animData);
			}
		}

		public void AddWeapons(IEnumerable<WeaponInfo> weapons)
		{
			foreach (WeaponInfo weapon in weapons)
			{
				AddWeapon(weapon);
			}
		}

		/// <summary>
		/// Marks the current thread as a loading thread before Load runs.
		/// </summary>
		public void Preload()
		{
			Threading.SetThreadType(Threading.Type.Loading);
			Load();
		}
	}
}
