// Stand-in for the game's engine, which is not part of this code.
// One kind of particle: its animations, life time and motion.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Graphics
{
    public class ParticlePattern
    {
        public string AnimationPath;
        public bool BlinkNearDeath;
        public bool Disabled;
        public bool DisappearAtEndSpeed;
        public bool EnableMidSpeedAdjust;
        public float EndAngularSpeed;
        public AnimationID EndAnimation = new AnimationID();
        public bool EndAnimationEnabled;
        public Vector2 EndSpeed;
        public Vector2 GravityAccel;
        public Vector2 GravityEndSpeed;
        public Vector2 GravityStartSpeedMax;
        public Vector2 GravityStartSpeedMin;
        public bool Hidden;
        public AnimationID IdleAnimation = new AnimationID();
        public int IdleAnimationLoopCount;
        public Vector2 MidAccel;
        public float MidAccelDelay;
        public float MidAngularAccel;
        public float MidAngularSpeed;
        public Vector2 MidSpeed;
        public string Name;
        public bool RotationSnap90;
        public float RotationSpeed;
        public int SpawnEmitterOnDeathClusterID;
        public Vector2 StartAccel;
        public float StartAccelDelay;
        public float StartAngularAccel;
        public float StartAngularSpeed;
        public AnimationID StartAnimation = new AnimationID();
        public bool StartAnimationEnabled;
        public Vector2 StartSpeed;
        public float TimeLimitMax;
        public float TimeLimitMin;

        internal ParticlePattern MemberwiseCopy()
        {
            return (ParticlePattern)MemberwiseClone();
        }
    }
}
