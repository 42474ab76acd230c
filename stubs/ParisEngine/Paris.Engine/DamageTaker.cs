// Stand-in for the game's engine, which is not part of this code.
// Takes damage into a health stat, with a spell of invulnerability after each hit.
using System;

namespace Paris.Engine
{
    public class DamageTaker
    {
        private float _invulnerableTimer;

        public IHealthStat HealthStat { get; set; }
        public bool CanBeHurt { get; set; } = true;
        public bool CanBeInvulnerable { get; set; } = true;
        public float InvulnerabilityDuration { get; set; } = 1f;
        public bool IsInvulnerable => _invulnerableTimer > 0f;
        public bool IsDead => HealthStat != null && HealthStat.HP <= HealthStat.MinHP;

        public DamageTaker()
        {
        }

        public DamageTaker(IHealthStat healthStat)
        {
            HealthStat = healthStat;
        }

        /// <summary>Back to a fresh start: full health, hurtable, not invulnerable.</summary>
        public void ResetDamageTaker()
        {
            _invulnerableTimer = 0f;
            CanBeHurt = true;
            if (HealthStat != null)
                HealthStat.HP = HealthStat.MaxHP;
        }

        public void StartInvulnerability()
        {
            if (CanBeInvulnerable)
                _invulnerableTimer = InvulnerabilityDuration;
        }

        public void StopInvulnerability()
        {
            _invulnerableTimer = 0f;
        }

        public void Tick(float deltaTime)
        {
            if (_invulnerableTimer > 0f)
                _invulnerableTimer = Math.Max(0f, _invulnerableTimer - deltaTime);
        }

        /// <summary>Takes the damage off the health stat; returns the hit points actually lost.</summary>
        public int TakeDamage(float damage)
        {
            if (!CanBeHurt || IsInvulnerable || HealthStat == null || damage <= 0f)
                return 0;
            int before = HealthStat.HP;
            HealthStat.HP = Math.Max(HealthStat.MinHP, before - (int)Math.Ceiling(damage));
            return before - HealthStat.HP;
        }

        public void Heal(int amount)
        {
            if (HealthStat != null)
                HealthStat.HP = Math.Min(HealthStat.MaxHP, HealthStat.HP + amount);
        }
    }
}
