using System;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Audio;
using System.ComponentModel;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Scene;
using Paris.Engine.Graphics.Animations;

   
namespace Paris.Game.Actor.Obstacle {
    /// <summary>
    /// Launches projectiles to a direction until it hits a solid surface.
    /// </summary>
    public class ArrowShooter : OrientableObstacle {
        #region Editor property
        //Editor: Initial Delay
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Initial Delay")]
        public float InitialDelay { get; set; }
        //Editor: Fire Delay
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Fire Delay")]
        public float FireDelay { get; set; }
        //*New Data* : Projectile Speed
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; }
        /// <summary>
        /// True = uses the arrowshooter's position for visibility testing. Efficient, but might make the projectile "pop up" in the middle of the screen and avoid attacking.
        /// False = traces the projectile trajectory with the max reach of the projectile speed X fire delay. Less efficient, but avoids the popup.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Should use only position for visibility testing or the full projectile trajectory (reach)?")]
        public bool UseOnlyPositionForVisibility { get; set; }
        //*New Data* : Projectile Spawn Offset
        /// <summary>
        /// Spawn offset applied to the instance by which the spawned projectile will be relative to.
        /// X points in the direction of the instance, Y orthogonal to it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Offset in pixels to spawn the projectile relative to the arrow shooter. (rotated 90 if trap is vertical)")]
        public Vector2 ProjectileSpawnOffset { get; set; } = new Vector2(18, 3);
        //*New Data* : Projectile Path.
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Path to projectile project to spawn (NOTE: projectile must be a compatible EnemyProjectile type)")]
        public string ProjectilePath { get; set; } = "Projectiles\\GenericEnemyProjectile";
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID ShootSound { get; set; } = new SoundID();
        #endregion
        #region Instance data
        private float _timer;
        private Rectangle _reach;
        private const float RANGE_MAX = 512; //Used in case no collision is found when being raycast.
        private const float TIME_LIMIT = 3; //Used in case no collision is found on the element's raycast.
        private bool _isInInitialDelay = true;
        #endregion Instance data
        #region Constructors

        public ArrowShooter() {
            this.InitialDelay = 0;
            this.FireDelay = 2;
            this.ProjectileSpeed = 200;
            this.UseOnlyPositionForVisibility = true;
        }
        #endregion

        #region GameObject2d implementation
        public override void Init() {
            base.Init();
            //Initial reach to match its position
            _reach = new Rectangle(0, 0, 1, 1);
            _reach.Offset(ParisMath.ToPoint(Position));
            int howManyToCreateInAdvance = 0;
            Vector2 from = Position2D;
            Vector2 to = Position2D + (ParisMath.ToVector2(Orientation2Normal()) * RANGE_MAX);
            RayCastInfo ray = new RayCastInfo(from, to, PlayfieldFlag.Everything & ~PlayfieldFlag.Player & ~PlayfieldFlag.Dynamic, CollisionFlag.Solid);
            if (Scene2d.Active.CollisionManager.RayCast(ray, out Vector2 collisionPoint)) {
                // _reach grows from the shooter's 1x1 box out to the wall hit, and
                // GetVisibilityZone uses it when full-trajectory visibility is chosen.
                _reach = ParisMath.Union(_reach, collisionPoint);
                if(this.IsVertical) {
                    // This estimates how many projectiles can be in flight at once. It is travel
                    // time (reach / speed) divided by FireDelay, rounded up. For example, a reach
                    // of 400 at speed 200 with a delay of 2 gives 1.
                    howManyToCreateInAdvance = (int)Math.Ceiling(_reach.Height / this.ProjectileSpeed / this.FireDelay);
                }
                else {
                    howManyToCreateInAdvance = (int)Math.Ceiling(_reach.Width / this.ProjectileSpeed / this.FireDelay);
                }
            }
            else {
                _reach = ParisMath.Union(_reach, to);
                // With no wall within RANGE_MAX, projectiles are assumed to live TIME_LIMIT
                // seconds. 3 / 2 rounds up to 2.
                howManyToCreateInAdvance = (int)Math.Ceiling(TIME_LIMIT / this.FireDelay);
            }
            // One extra object is added to the pool as a margin over the estimate.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, howManyToCreateInAdvance + 1);
        }

        public override void Reset() {
            base.Reset();
            _isInInitialDelay = true;
            _timer = InitialDelay;
        }
        public override void Tick(float deltaTime) {
            base.Tick(deltaTime);
            if (_isInInitialDelay) {
                _timer -= deltaTime;
                if (_timer <= 0) {
                    _isInInitialDelay = false;
                }
                return;
            }
            _timer -= deltaTime;
            if (_timer <= 0) {
                // When the shooter is off screen, no shot is fired, but the timer still resets, so
                // firing stays on its fixed rhythm.
                if (IsVisibleOnScreen) {
                    AudioManager.Singleton.PlaySound(ShootSound, -1);
                    //Spawn projectile passing it as argument
                    Vector3 spawnOffset = IsVertical ? new Vector3(ProjectileSpawnOffset.Y, Orientation2Normal().Y * ProjectileSpawnOffset.X, 0) : new Vector3(Orientation2Normal().X * ProjectileSpawnOffset.X, ProjectileSpawnOffset.Y, 0);
                    Vector3 spawnPosition = Position + spawnOffset;
                    EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, spawnPosition, true, true);
                    projectile.Throw(Vector3.Zero, Vector3.Zero, Orientation2Normal() * ProjectileSpeed);
                    // This checks the gap between the shooter and the spawn point against
                    // breakable objects, so something in that gap can still be struck.
                    projectile.RaycastAttack(new RayCastInfo(this.Position2D, ParisMath.ToVector2(spawnPosition), DirectionTests.All, PlayfieldFlag.None, CollisionFlag.Breakable));
                }
                // FireDelay is added rather than assigned, so any overshoot from a long frame
                // carries over and the average rate holds.
                _timer += FireDelay;
            }
        }
        public override Rectangle GetVisibilityZone() {
            if(!UseOnlyPositionForVisibility) return _reach; else return Animator.GetCurrentFrameRect(true);
        }
        #endregion
    }
}
