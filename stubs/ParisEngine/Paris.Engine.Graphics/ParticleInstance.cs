// Stand-in for the game's engine, which is not part of this code.
// How an emitter spawns one particle pattern: interval, chance, spread, range, direction.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Data;

namespace Paris.Engine.Graphics
{
    public class ParticleInstance
    {
        public enum SpawnShapes
        {
            Rectangle,
            Ellipse,
        }

        public float Angle;
        public float AngleSpreadMax;
        public float AngleSpreadMin;
        public float AngleSpreadPerExtraParticle;
        public bool AttachToSystem;
        public bool Disabled;
        public bool Hidden;
        public bool HorizontalFlipped;
        public Vector2 Offset;
        public Vector2 OffsetStep;
        public float ParticleInstanceDelay;
        public int PatternID;
        public RenderPriorityID Priority = new RenderPriorityID();
        public float RotationAngle;
        public bool RotationClockwise;
        public float RotationDelayMax;
        public float RotationDelayMin;
        public float SpawnChance = 1f;
        public int SpawnExtraParticlesPerEmit;
        public float SpawnIntervalMax;
        public float SpawnIntervalMin;
        public int SpawnMaxLoops;
        public Vector2 SpawnRange;
        public Vector2 SpawnRangeMin;
        public Vector2 SpawnScatter;
        public SpawnShapes SpawnShape;
        public float SpeedRatioMax = 1f;
        public float SpeedRatioMin = 1f;
        public bool TargetEnabled;
        public Vector2 TargetOffset;
        public bool TimeLimitOverrideEnabled;
        public float TimeLimitOverrideMax;
        public float TimeLimitOverrideMin;
        public bool VerticalFlipped;

        internal ParticleInstance MemberwiseCopy()
        {
            return (ParticleInstance)MemberwiseClone();
        }
    }
}
