// Stand-in for the game's engine, which is not part of this code.
// What one attack deals: who, how much, its properties and its pushback. Each attack has its own
// AttackID: a victim takes one AttackID once, so refreshing the attack lets it hit again.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine
{
    public class DamageInfo
    {
        private static int _lastAttackID;

        public GameObject2d Owner { get; set; }
        public float Damage { get; set; }
        public DamageFlag DamageProperties { get; set; }
        public int AttackID { get; set; }
        public float PushbackImpulse { get; set; }
        /// <summary>A nullified attack hits nothing until it is refreshed.</summary>
        public bool IsNullified { get; private set; }

        public DamageInfo() : this(null, 0f, DamageFlag.None)
        {
        }

        public DamageInfo(GameObject2d owner, float damage, DamageFlag properties)
        {
            Owner = owner;
            Damage = damage;
            DamageProperties = properties;
            AttackID = NewAttackID();
        }

        public DamageInfo(DamageInfo other)
        {
            Owner = other.Owner;
            Damage = other.Damage;
            DamageProperties = other.DamageProperties;
            AttackID = other.AttackID;
            PushbackImpulse = other.PushbackImpulse;
            IsNullified = other.IsNullified;
        }

        private static int NewAttackID()
        {
            _lastAttackID = _lastAttackID == int.MaxValue ? 1 : _lastAttackID + 1;
            return _lastAttackID;
        }

        public bool HasProperty(DamageFlag flag)
        {
            return (DamageProperties & flag) == flag;
        }

        /// <summary>
        /// Makes this a new attack (a new AttackID), so the targets it already hit can be hit
        /// again (rehitTargets says so at the call; a new AttackID always allows it).
        /// </summary>
        public void RefreshAttack(bool rehitTargets = false)
        {
            AttackID = NewAttackID();
            IsNullified = false;
        }

        public void NullifyAttack()
        {
            IsNullified = true;
        }

        /// <summary>Clears what one use of the attack left (sub-classes add theirs); the attack itself stays.</summary>
        public virtual void Reset()
        {
            IsNullified = false;
        }
    }
}
