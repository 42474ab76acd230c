// Stand-in for the game's engine, which is not part of this code.
// What came of one attack box meeting one vulnerability box.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine
{
    public class AttackResult
    {
        public enum Outcome
        {
            Hit = 0,
            Evaded = 1,
            Clash = 2,
            WallConnect = 3,
            Unaffected = 4,

            // Other spellings the files use for the same values.
            Connect = Hit,
            Normal = Hit,
            CollideWithWall = WallConnect,
        }

        // The files also name the outcome type HitMode, HitResult, ResultType and ResultValue:
        // each is the same Outcome values under another name.
        public static class HitMode
        {
            public const Outcome Hit = Outcome.Hit;
            public const Outcome Clash = Outcome.Clash;
        }

        public static class HitResult
        {
            public const Outcome Hit = Outcome.Hit;
            public const Outcome CollideWithWall = Outcome.WallConnect;
        }

        public static class ResultType
        {
            public const Outcome Hit = Outcome.Hit;
        }

        public static class ResultValue
        {
            public const Outcome Hit = Outcome.Hit;
        }

        /// <summary>The answer of a victim the attack does not touch.</summary>
        public static AttackResult Unaffected => new AttackResult(null) { Result = Outcome.Unaffected };

        public DamageInfo DamageInfo { get; set; }
        public GameObject2d Victim { get; set; }
        public Outcome Result { get; set; }
        public Rectangle Overlap { get; set; }

        public AttackResult() : this(null)
        {
        }

        public AttackResult(DamageInfo damageInfo)
        {
            DamageInfo = damageInfo;
            Result = Outcome.Hit;
        }
    }
}
