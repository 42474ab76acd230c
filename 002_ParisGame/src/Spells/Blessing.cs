/*
 * Energy mod whose Factor starts at 0 and which clears harmful effects before applying. It removes
 * active non-permanent mods that drain energy (negative factor), that apply any non-zero mind
 * control, or that slow the player (negative factor). Permanent mods are left alone. After
 * base.Apply it calls Reset.
 */
using System.Collections.Generic;
using Paris.Game.Actor;

namespace Paris.Game.Spells
{
    public class Blessing : EnergyMod
    {
        public Blessing()
        {
            Factor = 0;
            _statusEffect = Progression.PlayerStatus.StatusEffect.Blessing;
        }

        public override void Apply(Player player)
        {
            // remove conflicting spells
            foreach (PlayerMod spell in player.GetActiveSpellsWithStatMod(PlayerStat.EnergyModPerSec))
                if (spell.Factor < 0 && !spell.IsPermanent)
                    spell.Remove();
            // Mind control is removed for any non-zero factor, not only for negative ones.
            foreach (PlayerMod spell in player.GetActiveSpellsWithStatMod(PlayerStat.MindControl))
                if (spell.Factor != 0 && !spell.IsPermanent)
                    spell.Remove();
            foreach (PlayerMod spell in player.GetActiveSpellsWithStatMod(PlayerStat.Slowdown))
                if (spell.Factor < 0 && !spell.IsPermanent)
                    spell.Remove();

            base.Apply(player);

            Reset();
        }
    }
}
