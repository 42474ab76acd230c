/*
 * A shielded Deprived variant: the high shield is enabled before the base setup runs, set back to
 * high on each Reset, and CanBeStaggered always returns true.
 */
using Paris.Game.Combat;

namespace Paris.Game.Actor
{
    public class SkullImp : Deprived
    {
        public override bool CanBeStaggered
        {
            get
            {
                return true;
            }
        }

        public SkullImp()
        {
        }

        public override void Init()
        {
            _hasShield = true;
            _shieldHeight = ShieldHeight.High;
            base.Init();
        }

        public override void Reset()
        {
            base.Reset();
            _shieldHeight = ShieldHeight.High;
        }
    }
}
