/*
 * A Wraith variant that fires straight-line projectiles from a pool of three. Its palette's source
 * data follows the projectile's animation set; in editor mode this is loaded as soon as the path
 * is set or Init runs, otherwise it is picked up from the first spawned projectile. The primary
 * attack scores 0 whenever its reach strip covers the target. Each "Shoot" message fires unless
 * the knight's unnamed attack box already overlaps the target's unnamed vulnerability box, then
 * clears the chosen height and attack so the next attack selects again.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Combat;
using Paris.Game.Actor.Projectiles;
using System.ComponentModel;
using Paris.Engine;

namespace Paris.Game.Actor
{
    public class ThrowKnight : Wraith
    {
        public ThrowKnight()
        {
            ProjectileSpeed = 100;
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [Category("Class")]
        [Description("Palette used for projectiles")]
        public new AnimationTextureID ProjectilePalette { get; set; } = new AnimationTextureID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [Category("Class")]
        [Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [Category("Class")]
        [Description("Projectile to spawn")]
        public string ProjectilePath
        {
            get => _projectilePath;
            set
            {
                _projectilePath = value;
                // Loading the projectile's animation set here gives ProjectilePalette data to pick
                // textures from, while the path is still being edited.
                if (ContextManager.Singleton.EditorMode)
                {
                    var proj = ContextManager.Singleton.LoadContent<AnimatedProjectile>("2d\\Actor2d\\" + _projectilePath);
                    ProjectilePalette.SourceData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(proj.AnimationSet);
                }
            }
        }
        private string _projectilePath = "Projectiles\\GenericEnemyProjectile";

        private const int ATTACK_REACH_PADDING = 4;
        /// <summary>
        /// Null means "pick again on the next SelectAttackHeight". It starts as None, which has a
        /// value, so the first selection returns None without asking base; only after a Shoot does
        /// a real selection happen.
        /// </summary>
        private ShieldHeight? _selectedAttackHeight = ShieldHeight.None;

        public override bool CanBeStaggered => true;

        public override void Init()
        {
            // Pooled before base.Init, using whatever ProjectilePath holds at that point.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 3);

            base.Init();

            if ( ContextManager.Singleton.EditorMode)
            {
                var proj = ContextManager.Singleton.LoadContent<AnimatedProjectile>($"2d\\Actor2d\\{ProjectilePath}");
                ProjectilePalette.SourceData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(proj.AnimationSet);
            }
        }

        public override void Reset()
        {
            // The shield is restored before base.Reset, on every reset.
            _hasShield = true;

            base.Reset();
        }

        protected override int GetPreferenceScore(AIOperator oper)
        {
            if( oper == AIOperator.PrimaryAttack )
            {
                // Shooting is always preferred if we can
                if( CanAttackReachTarget(_primaryAttack) ) return 0;

                // A Squire target scores -5 unless the low height is selected, which gets -9 like
                // any other case.
                if( ( _target != null ) && ( _target is Squire ) && ( _selectedAttackHeight != ShieldHeight.Low ) ) return -5;

                // Character special preferences
                return -9;
            }

            return base.GetPreferenceScore(oper);
        }

        protected override ShieldHeight SelectAttackHeight()
        {
            // The height is chosen once per shot and also copied into _shieldHeight; the Shoot
            // handler clears it afterward.
            if( !_selectedAttackHeight.HasValue )
            {
                _selectedAttackHeight = base.SelectAttackHeight();
                _shieldHeight = _selectedAttackHeight.Value;
            }
            return _selectedAttackHeight.Value;
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if( messageName == "Shoot" )
            {
                bool shoot = true;
                // The shot is skipped when the knight's unnamed attack box already overlaps the
                // target's unnamed vulnerability box, that is, at point-blank range.
                _target = GetTarget();
                if( _target != null )
                {
                    Rectangle? targetHurtBox = null;
                    for( int i = 0; i < _target.GetVulnerabilityBoxCount(); i++ )
                    {
                        if( _target.GetVulnerabilityBoxName(i) == string.Empty )
                        {
                            targetHurtBox = _target.GetVulnerabilityBox(i);
                            break;
                        }
                    }

                    if( targetHurtBox.HasValue )
                    {
                        for( int i = 0; i < GetAttackBoxCount(); i++ )
                        {
                            if( GetAttackBoxName(i) == string.Empty )
                            {
                                var hitbox = GetAttackBox(i);
                                if( targetHurtBox.Value.Intersects(hitbox) )
                                {
                                    shoot = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                if( shoot )
                {
                    var projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, Animator.GetAnchorPoint(0).ToVector3(), true, true);
                    // Re-points the palette whenever the spawned projectile uses other animation
                    // data, so GetTextureID picks from the set the projectile actually draws.
                    if( !ReferenceEquals(ProjectilePalette.SourceData, projectile.Animator.AnimationData) ) ProjectilePalette.SourceData = projectile.Animator.AnimationData;
                    projectile.Animator.CurrentAnimationTextureID = ProjectilePalette.GetTextureID();
                    // Acceleration and start speed are zero; only the third vector, the one
                    // GoblinAxe uses as the speed cap, carries ProjectileSpeed along the facing
                    // direction.
                    projectile.Throw(Vector3.Zero, Vector3.Zero, Vector3.Right * (HorizontalFlipped ? -1 : 1) * ProjectileSpeed);
                }

                // Clearing both forces a new height and attack selection for the next attack.
                _selectedAttackHeight = null;
                _selectedAttack = null;
            }
        }

        private ShieldHeight GetCurrentHeight()
        {
            // With no attack selected, falls back to the last shield height that
            // SelectAttackHeight stored.
            if (_selectedAttack == null) return _shieldHeight;
            return _selectedAttack.Height;
        }

        /// <summary>
        /// Returns the index of the first frame carrying a "Shoot" string message, or 0 when the
        /// animation has none.
        /// </summary>
        private int FindShootFrameIndex(AnimatedObject2dData.Animation anim)
        {
            for (int i = 0; i < anim.Frames.Count; ++i)
            {
                var messages = anim.Frames[i].Messages;
                for (int m = 0; m < messages.Count; ++m)
                {
                    if (messages[m] is AnimationStringMessage strMsg && strMsg.Data == "Shoot") return i;
                }
            }

            return 0;
        }

        protected override Rectangle GetAttackReach(string animName)
        {
            // Off screen, or when the animation is not found, or its shoot frame lacks a
            // ShootOffset anchor, the base reach is used instead.
            if (IsVisibleOnScreen && Animator.TryGetAnimationByName(animName, out var animIndex))
            {
                var anim = Animator.AnimationData.Animations[animIndex];
                var frameIndex = FindShootFrameIndex(anim);

                if (anim.Frames[frameIndex].AnchorPointsByName.TryGetValue("ShootOffset", out var relativeChildPosition))
                {
                    var pos = relativeChildPosition.Point;

                    // A thin strip starting at the anchor, 2 × padding tall and twice the game
                    // width long. For example, a ShootOffset of (10, -20) gives x 10, y -24,
                    // height 8.
                    return new Rectangle((int)pos.X, (int)pos.Y - ATTACK_REACH_PADDING, (int)EngineSettings.Singleton.GameResolution.X * 2, 2 * ATTACK_REACH_PADDING);
                }
            }

            return base.GetAttackReach(animName);
        }
    }
}
