/*
 * On each Reset, the effect sends itself along TravelCurve at TravelSpeed toward a point whose Y
 * is VerticalDistanceToTravel less than its current Y. It stops once the curve follower reports
 * arrival. Init must run before Reset, because Reset uses the follower that Init creates. PostTick
 * advances the follower each frame, and Tick checks for arrival.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Effects;
using Paris.Engine.Gameplay;
using Paris.Engine.Graphics;
using Paris.Engine.Types;

namespace Paris.Game.Effects
{
    public class WispFX : FX
    {
        private CurveFollower _curveFollower;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("")]
        public float VerticalDistanceToTravel { get; set; } = 128.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("")]
        public float TravelSpeed { get; set; } = 128.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("")]
        public ParisCurve TravelCurve { get; set; } = new ParisCurve();

        #region Public Methods

        public WispFX()
        {
            // The effect ends through Stop on arrival, rather than when its animation finishes.
            this.DieOnAnimationFinish = false;
        }

        public override void Init()
        {
            base.Init();

            _curveFollower = new CurveFollower(this, curve: TravelCurve);
        }

        public override void Reset()
        {
            base.Reset();

            _curveFollower.Reset();
            // The target keeps the current X. With the defaults, a wisp at Y 300 heads for Y 172
            // with TravelSpeed 128.
            _curveFollower.StartWithSpeed(
                this.Position2D.WithY(this.Position.Y - this.VerticalDistanceToTravel),
                this.TravelSpeed);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Arrival detected during one frame's PostTick stops the effect on the following Tick.
            if (_curveFollower.HasReachedDestination)
            {
                this.Stop();
            }
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);

            _curveFollower.PostTick(deltaTime);
        }

        #endregion // Public Methods
    }
}
