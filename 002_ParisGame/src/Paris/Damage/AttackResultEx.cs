using System;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Scene;

namespace Paris.Damage
{
    /// <summary>An attack result carrying the game's own hit details, which can show its hit effect.</summary>
    public class AttackResultEx : AttackResult
    {
        public const string HIT_FX_TEMPLATE = "FX\\HitFX";

        public DamageInfoEx DamageInfoEx
        {
            get { return DamageInfo as DamageInfoEx; }
        }

        public AttackResultEx(DamageInfoEx damageInfo) : base(damageInfo)
        {
        }

        /// <summary>Spawns the hit effect at the centre of the boxes' overlap.</summary>
        public void SpawnHitFX()
        {
            GameObjectPoolManager.Singleton.SpawnObject(HIT_FX_TEMPLATE, new Vector3(Overlap.Center.X, Overlap.Center.Y, 0f));
        }
    }
}
