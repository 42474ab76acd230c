/*
 * Defense-lowering mod whose only code sets the DefenseDown status effect; the DefenseDamageFactor
 * stat and all other behavior come from DefenseMod and PlayerMod.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Game.Actor;
using Paris.Game.System;
using Paris.Engine.Effects;
using Paris.Engine.Scene;
using Paris.Game.Effects;
using Paris.Game.Progression;

using Paris.Engine.Messaging;

namespace Paris.Game.Spells
{
    public class DefenseDown : DefenseMod
    {
        public DefenseDown()
        {
            _statusEffect = PlayerStatus.StatusEffect.DefenseDown;
        }
    }
}
