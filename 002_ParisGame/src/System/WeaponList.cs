/*
 * A serializable editor list holding WeaponInfo entries, exposed through the overridden Items
 * property.
 */
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Data;
using Paris.Engine.Game.Data;
using Paris.Game.Data;
using Paris.Game.Progression;
using Paris.System;

namespace Paris.Game.System
{
    [ParisSerializable]
    public class WeaponList : EditorList<WeaponInfo>
    {
        public override List<WeaponInfo> Items { get; set; }
    }
}
