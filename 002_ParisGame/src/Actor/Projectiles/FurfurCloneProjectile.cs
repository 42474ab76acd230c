/*
 * Makes the projectile's sprite point along its direction of travel. The velocity angle is split
 * into 32 steps, and for each step a frame number, an optional quarter turn and horizontal and
 * vertical flips are chosen, so a few frames cover every direction. The result is applied right
 * after every Throw and on every idle update. The animator is paused so that these manually chosen
 * frames are not advanced by playback.
 */
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Game.System;
using Paris.System.FSM;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Paris.Game.Actor.Projectiles {
    public class FurfurCloneProjectile : EnemyProjectile {
        private struct RotationInfo {
            public bool Rotate90;
            public bool HorizontalFlip;
            public bool VerticalFlip;
            public int FrameIndex;
            public RotationInfo(bool rotate90, bool horizontalFlip, bool verticalFlip, int frameIndex) {
                Rotate90 = rotate90;
                HorizontalFlip = horizontalFlip;
                VerticalFlip = verticalFlip;
                FrameIndex = frameIndex;
            }
        }

        /// <summary>
        /// Wraps the angle into [0, 2π) and clamps the step to 0–31. Each sector of four steps
        /// spans 45°. Even sectors count frames up (step % 4) and odd sectors count down (4 − step
        /// % 4). For example, an angle of π/2 gives step 8 and sector 2, so the quarter turn,
        /// horizontal flip and vertical flip are all on, with frame 0.
        /// </summary>
        private static RotationInfo GetRotationInfo(float angle) {
            angle = angle < 0 ? (MathHelper.TwoPi + (angle % MathHelper.TwoPi)) : angle % MathHelper.TwoPi;
            int step = (int)ParisMath.Clamp(angle / (MathHelper.TwoPi / 32), 0, 31);
            int sector = step / 4;
            bool r90 = (sector%2 == 0) != (sector % 4 < 2);
            bool hflip = (sector%2 == 0) != (sector >= 4);
            bool vflip = sector < 4;
            int frame = (sector % 2 == 0) ? (step % 4) : (4 - (step % 4));
            return new RotationInfo(r90, hflip, vflip, frame);
        }

        private void ApplyRotation() {
            RotationInfo info = GetRotationInfo(ParisMath.Angle(BodyComponent.Displacement.Speed));
            Animator.Paused = true;
            Animator.CurrentFrameID = info.FrameIndex;
            // The quarter turn is applied as −π/2 radians; otherwise the rotation is reset to
            // zero.
            Animator.Rotation = info.Rotate90 ? -MathHelper.PiOver2 : 0;
            Animator.HorizontalFlipped = info.HorizontalFlip;
            Animator.VerticalFlipped = info.VerticalFlip;
        }

        public override void Throw(Vector3 acceleration, Vector3 speed, Vector3 maxSpeed) {
            base.Throw(acceleration, speed, maxSpeed);
            // Orientation is set immediately after the throw, so the first rendered frame already
            // matches the new velocity.
            ApplyRotation();
        }

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime) {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep) {
                case FSM.StateStep.Update:
                    ApplyRotation();
                    break;
            }
        }
    }
}
