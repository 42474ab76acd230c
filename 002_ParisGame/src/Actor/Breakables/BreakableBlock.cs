/*
 * A breakable wall tied to one of four weapon kinds. The chosen kind picks its Block animation by
 * name and decides, through ProcessSpecialBlock, which incoming damage type is handled apart from
 * all others.
 */
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Physic;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.Recorder;
using Paris.System.FSM;
using System.ComponentModel;

namespace Paris.Game.Actor.Breakables
{
    public class BreakableBlock : BreakableWall
    {
        public enum BlockWeaponType
        {
            Cut = 0,
            Impact,
            Pierce,
            Whip,
        }

        /// <summary>
        /// -1 lies outside the enum and marks the kind as not yet chosen; Reset turns it into Cut.
        /// </summary>
        BlockWeaponType _weaponDamageType = (BlockWeaponType)(-1);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("WeaponDamageType")]
        public BlockWeaponType WeaponDamageType
        {
            get
            {
                return _weaponDamageType;
            }
            set
            {
                // Only an editor change from one chosen kind to another swaps the animation. If no
                // animation such as BlockWhip exists, the early return rejects the new value and
                // keeps the old one.
                if (ContextManager.Singleton.EditorMode && _weaponDamageType != value && _weaponDamageType != (BlockWeaponType)(-1))
                {
                    string anim = string.Format(@"Block{0}", value.ToString());
                    if (!Animator.TryGetAnimationByName(anim, out int _))
                    {
                        return;
                    }
                    PlayAnimation(anim, false, 1f);
                }
                _weaponDamageType = value;
            }
        }

        public override void Reset()
        {
            base.Reset();
            if (_weaponDamageType == (BlockWeaponType)(-1))
            {
                _weaponDamageType = BlockWeaponType.Cut;
            }
            PlayAnimation(string.Format(@"Block{0}", _weaponDamageType.ToString()), false, 1f);
        }

        public override void RenderEditor()
        {
            // Puts back the animation ID saved before base rendering, so the block keeps showing
            // its kind's animation.
            int animID = Animator.CurrentAnimationID;
            base.RenderEditor();
            Animator.CurrentAnimationID = animID;
        }

        protected override bool ProcessSpecialBlock(DamageInfoEx damageInfoEx)
        {
            // Compares by number, so Pierce (2) matches only a damage type whose value is 2. That
            // case returns false and every other type returns true.
            if ((int)damageInfoEx.DamageType == (int)WeaponDamageType)
                return false;
            return true;
        }
    }
}
