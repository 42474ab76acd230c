// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>
    /// A button action that triggers again while held: after InitialDelay, then every RepeatDelay seconds.
    /// Recordable, so that a RecordableHeldInputAction is both a held action (its ReadWriter) and a recordable one (the recorder).
    /// </summary>
    public class HeldInputAction : RecordableInputAction
    {
        public float InitialDelay = 0.4f;
        public float RepeatDelay = 0.1f;

        private float _heldTime;
        private bool _repeat;

        public override bool IsJustTriggered
        {
            get { return base.IsJustTriggered || (!_useRecordedData && _repeat); }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            _repeat = false;
            if (!IsTriggered)
            {
                _heldTime = 0f;
                return;
            }
            float before = _heldTime;
            _heldTime += deltaTime;
            if (_heldTime >= InitialDelay && RepeatDelay > 0f)
            {
                int repeatsBefore = before < InitialDelay ? -1 : (int)((before - InitialDelay) / RepeatDelay);
                int repeatsNow = (int)((_heldTime - InitialDelay) / RepeatDelay);
                _repeat = repeatsNow > repeatsBefore;
            }
        }

        public override void Reset()
        {
            base.Reset();
            _heldTime = 0f;
            _repeat = false;
        }
    }
}
