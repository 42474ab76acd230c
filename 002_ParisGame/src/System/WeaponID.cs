/*
 * Links weapon identifiers to WeaponManager data. The provider lists the manager's weapon keys as
 * the allowed values and wraps a chosen string in a WeaponID. A WeaponID resolves and caches its
 * WeaponInfo on demand. Both load the manager first if it hasn't preloaded.
 */
using System;

using System.Collections.Generic;
using NLog;

using Paris.Engine.System;
using Paris.Game;
using Paris.Game.System;
using Paris.System;

namespace Paris.Game.System
{
    public class WeaponIDProvider : ICollectionIDProvider
    {
        public Type IDType
        {
            get
            {
                return typeof(WeaponID);
            }
        }
        public bool CacheList { get { return true; } }


        public CollectionID CreateID(CollectionID source, string id)
        {
            return new WeaponID(id);
        }

        /// <summary>
        /// Loading first ensures the key list isn't empty merely because weapons were never loaded.
        /// </summary>
        public IEnumerable<string> GetValues(CollectionID source)
        {
            if (!WeaponManager.Singleton.Preloaded)
            {
                WeaponManager.Singleton.Load();
            }
            return WeaponManager.Singleton.Weapons.Keys;
        }
    }

    public class WeaponID : CollectionID
    {
        public WeaponID()
        {
        }
        public WeaponID(string id)
        {
            ID = id;
        }

        private WeaponInfo _weaponInfo;

        public override string ID 
        { 
            get 
            { 
                return base.ID; 
            } 
            // Drops the cached info so a changed ID never returns the previous weapon's data.
            set 
            { 
                _weaponInfo = null;
                base.ID = value; 
            } 
        }
        /// <summary>
        /// Returns null for an empty ID. A null lookup result isn't cached, so it is retried on the
        /// next call.
        /// </summary>
        public WeaponInfo GetWeaponInfo()
        {
            if (!IsEmpty)
            {
                if (!WeaponManager.Singleton.Preloaded)
                {
                    WeaponManager.Singleton.Load();
                }

                if( _weaponInfo == null)
                {
                    _weaponInfo = WeaponManager.Singleton.GetWeaponInfo(ID);
                }
                return _weaponInfo;
            }

            return null;
        }

    }
}
