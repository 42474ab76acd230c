// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine
{
    /// <summary>
    /// A position going from CurveStart to CurveEnd along a Catmull-Rom spline whose outer points (before the start
    /// and after the end) are both the control point: the curve leaves the start in the direction from the control
    /// point to the end and reaches the end in the direction from the start to the control point. A control point
    /// below the end (a larger Y) makes a hop that rises an eighth of that offset above a level line from start to
    /// end; a control point on the end makes a straight line.
    /// </summary>
    public class SplinePositionTween
    {
        private float _time;
        private float _duration;

        public Vector2 CurveStart { get; set; }
        public Vector2 CurveEnd { get; set; }
        public Vector2 Control { get; set; }
        public Vector2 Position { get; private set; }
        public float Progress { get; private set; } = 1f;
        public bool Finished => Progress >= 1f;

        public void Start(Vector2 start, Vector2 end, Vector2 control, float duration)
        {
            CurveStart = start;
            CurveEnd = end;
            Control = control;
            _duration = duration;
            _time = 0f;
            Progress = duration > 0f ? 0f : 1f;
            Position = duration > 0f ? start : end;
        }

        public void Tick(float deltaTime)
        {
            if (Finished)
                return;
            _time += deltaTime;
            Progress = MathHelper.Clamp(_time / _duration, 0f, 1f);
            Position = Vector2.CatmullRom(Control, CurveStart, CurveEnd, Control, Progress);
        }
    }
}
