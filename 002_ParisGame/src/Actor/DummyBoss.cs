using System;
using Paris.Engine;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Actor
{
    /// <summary>
    /// A boss with no attacks and no intro of its own: it stands idle, shows the boss gauge,
    /// takes hits and dies like every boss.
    /// </summary>
    public class DummyBoss : EnemyBoss, IBoss
    {
        public LocID BossName { get; } = new LocID("bossDummy");

        public BossIntroTypes BossIntroType
        {
            get { return BossIntroTypes.NoWarningPlayerFree; }
        }

        public bool IsHUDVisible
        {
            get { return !IsDead; }
        }

        public bool IsEndOfStageBoss
        {
            get { return true; }
        }

        public DummyBoss()
        {
            _canThink = false;
        }
    }
}
