/*
 * Energy-draining mod with Factor -10 that does not apply at all while any active energy mod has a
 * positive factor. On success it calls Reset after base.Apply.
 */
using Paris.Game.Actor;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public class Curse : EnergyMod
    {
        public Curse()
        {
            Factor = -10;
            _statusEffect = PlayerStatus.StatusEffect.Curse;
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void Apply(Player player)
        {
            // cancel if blessed
            foreach (PlayerMod spell in player.GetActiveSpellsWithStatMod(PlayerStat.EnergyModPerSec))
                if (spell.Factor > 0)
                    return;

            // Reached only when no active energy mod has a positive factor.
            base.Apply(player);

            Reset();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
        }
    }
}
