// Stand-in for the game's engine, which is not part of this code.
// A camera that follows a target across the playfield, keeps inside it and can shake.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Scene.HUD;

namespace Paris.Engine.Scene
{
    public class GameCamera2d : GameObject2d
    {
        public enum CameraStyle
        {
            Follow = 0,
            Fixed = 1,
        }

        private const float DEFAULT_FOLLOW_ACCEL = 600f;

        private Vector2 _shakeAmplitude;
        private float _shakeTimer;
        private Random _shakeRandom = new Random(0);
        private float _followDelay;

        public CameraStyle Style { get; set; } = CameraStyle.Follow;
        public GameObject2d Target { get; private set; }
        public GameObject2d MustFrameActor { get; set; }
        public Vector2 FollowOffset { get; set; }
        public float FollowAccel { get; set; } = DEFAULT_FOLLOW_ACCEL;
        public float FollowAdjustDelay { get; set; }
        public bool ForceReset { get; set; }
        public bool UseLastVerticalDelta { get; set; }
        public float LastVerticalDelta { get; set; }
        public GameHUD HUD { get; set; }
        public FadeFX Fader { get; } = new FadeFX();
        public Viewport RenderViewport { get; set; }
        public Vector2 ShakeOffset { get; private set; }

        // Movement settings: the camera's speed stays between MinSpeed and MaxSpeed (0: no limit).
        public float MinSpeed { get; set; }
        public float MaxSpeed { get; set; }
        public float Accel { get; set; }
        /// <summary>A zone of the playfield the view keeps inside (empty: the whole playfield).</summary>
        public Rectangle LockedZone { get; set; }
        /// <summary>A zone around the view's centre where the target moves without moving the camera.</summary>
        public Rectangle? CustomDeadZone { get; set; }

        /// <summary>Half the size of the view, in playfield pixels.</summary>
        public Vector2 Size
        {
            get
            {
                return ScreenResolution() / 2f;
            }
        }

        /// <summary>The centre of the view (the camera's position).</summary>
        public Vector2 CenterPos => Position2D + ShakeOffset;

        public GameCamera2d()
        {
            Vector2 res = ScreenResolution();
            RenderViewport = new Viewport(0, 0, (int)res.X, (int)res.Y);
        }

        private static Vector2 ScreenResolution()
        {
            Vector2 res = EngineSettings.Singleton != null ? EngineSettings.Singleton.GameResolution : Vector2.Zero;
            return res.X > 0 && res.Y > 0 ? res : new Vector2(640, 360);
        }

        public void SwitchTarget(GameObject2d target)
        {
            Target = target;
            _followDelay = FollowAdjustDelay;
        }

        public void RestoreFollowSettings()
        {
            FollowAccel = DEFAULT_FOLLOW_ACCEL;
            FollowAdjustDelay = 0f;
            FollowOffset = Vector2.Zero;
        }

        public void RestoreMovementSettings()
        {
            MinSpeed = 0f;
            MaxSpeed = 0f;
            Accel = 0f;
        }

        public void ApplyCameraShake(Vector2 amplitude, float duration)
        {
            _shakeAmplitude = amplitude;
            _shakeTimer = duration;
        }

        public Rectangle GetScreenZone()
        {
            Vector2 size = Size;
            Vector2 center = CenterPos;
            return new Rectangle((int)(center.X - size.X), (int)(center.Y - size.Y), (int)(size.X * 2f), (int)(size.Y * 2f));
        }

        public bool InView(Rectangle rect)
        {
            return GetScreenZone().Intersects(rect);
        }

        public bool InView(Vector2 point)
        {
            return GetScreenZone().Contains(point);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (Style == CameraStyle.Follow && Target != null)
            {
                Vector2 wanted = Target.Position2D + FollowOffset;
                Vector2 pos = Position2D;
                if (ForceReset)
                {
                    pos = wanted;
                    ForceReset = false;
                }
                else if (_followDelay > 0f)
                {
                    _followDelay -= deltaTime;
                }
                else
                {
                    Vector2 delta = wanted - pos;
                    if (CustomDeadZone.HasValue)
                    {
                        Rectangle dz = CustomDeadZone.Value;
                        delta.X = delta.X < dz.Left ? delta.X - dz.Left : delta.X > dz.Right ? delta.X - dz.Right : 0f;
                        delta.Y = delta.Y < dz.Top ? delta.Y - dz.Top : delta.Y > dz.Bottom ? delta.Y - dz.Bottom : 0f;
                    }
                    float speed = Accel > 0f ? Accel : FollowAccel;
                    if (MaxSpeed > 0f)
                        speed = Math.Min(speed, MaxSpeed);
                    speed = Math.Max(speed, MinSpeed);
                    float step = speed * deltaTime;
                    float length = delta.Length();
                    if (length > 0f)
                        pos = length <= step ? pos + delta : pos + delta / length * step;
                }
                LastVerticalDelta = pos.Y - Position2D.Y;
                Position2D = ClampToPlayfield(pos);
            }
            if (_shakeTimer > 0f)
            {
                _shakeTimer -= deltaTime;
                ShakeOffset = new Vector2(((float)_shakeRandom.NextDouble() * 2f - 1f) * _shakeAmplitude.X, ((float)_shakeRandom.NextDouble() * 2f - 1f) * _shakeAmplitude.Y);
            }
            else
            {
                ShakeOffset = Vector2.Zero;
            }
            Fader.Tick(deltaTime);
        }

        private Vector2 ClampToPlayfield(Vector2 pos)
        {
            Rectangle zone = LockedZone;
            if (zone.IsEmpty)
            {
                if (Scene == null || Scene.Playfield == null)
                    return pos;
                zone = Scene.Playfield.Bounds;
            }
            Vector2 size = Size;
            pos.X = zone.Width > size.X * 2f ? MathHelper.Clamp(pos.X, zone.Left + size.X, zone.Right - size.X) : zone.Center.X;
            pos.Y = zone.Height > size.Y * 2f ? MathHelper.Clamp(pos.Y, zone.Top + size.Y, zone.Bottom - size.Y) : zone.Center.Y;
            return pos;
        }
    }
}
