// Stand-in for the game's engine, which is not part of this code.
// A curve edited in the maker's editor, evaluated through MonoGame's Curve.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Types
{
    public class ParisCurve
    {
        public List<ParisCurveKey> KeyCollection = new List<ParisCurveKey>();
        /// <summary>The value range the editor shows.</summary>
        public float MinY;
        public float MaxY = 1f;
        public CurveLoopType PreLoop;
        public CurveLoopType PostLoop;

        private Curve _curve;
        private int _curveKeyCount = -1;

        public float Evaluate(float position)
        {
            if (_curve == null || _curveKeyCount != KeyCollection.Count)
            {
                _curve = new Curve { PreLoop = PreLoop, PostLoop = PostLoop };
                foreach (ParisCurveKey key in KeyCollection)
                    _curve.Keys.Add(new CurveKey(key.Position, key.Value, key.TangentIn, key.TangentOut, key.Continuity));
                _curveKeyCount = KeyCollection.Count;
            }
            return _curve.Evaluate(position);
        }
    }
}
