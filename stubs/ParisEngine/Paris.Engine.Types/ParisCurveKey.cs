// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Types
{
    /// <summary>One key of a ParisCurve.</summary>
    public class ParisCurveKey
    {
        public float Position;
        public float Value;
        public float TangentIn;
        public float TangentOut;
        public CurveContinuity Continuity;
    }
}
