// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.System.Input
{
    /// <summary>A button action: on while any of its bindings (or all bindings of one combo group) are held.</summary>
    public class InputAction : BaseInputAction
    {
        /// <summary>The default bindings, as the content holds them.</summary>
        public List<InputData> JsonInputs = new List<InputData>();

        /// <summary>The player's own bindings; null: the defaults are used.</summary>
        public List<InputData> CustomInputs;

        private bool _down;
        private bool _wasDown;
        private bool _waitForRelease;
        private RecordableInputActionData _recordedData;

        protected bool _useRecordedData;

        public List<InputData> Inputs
        {
            get { return CustomInputs ?? JsonInputs; }
        }

        public bool IsTriggered
        {
            get { return _useRecordedData ? RecordedDataInternal.IsTriggered : _down; }
        }

        public virtual bool IsJustTriggered
        {
            get { return _useRecordedData ? RecordedDataInternal.IsJustTriggered : _down && !_wasDown; }
        }

        protected RecordableInputActionData RecordedDataInternal
        {
            get
            {
                if (_recordedData == null)
                    _recordedData = new RecordableInputActionData(ActionType);
                return _recordedData;
            }
        }

        public override void Update(float deltaTime)
        {
            _wasDown = _down;
            bool down = ReadInputs();
            if (_waitForRelease)
            {
                if (down)
                    down = false;
                else
                    _waitForRelease = false;
            }
            _down = down;
        }

        public override void Reset()
        {
            _wasDown = _down = false;
            _waitForRelease = true;
        }

        /// <summary>Held now: any ungrouped binding held, or every binding of one combo group held.</summary>
        private bool ReadInputs()
        {
            List<InputData> inputs = Inputs;
            for (int group = 0; group <= (int)InputData.ComboGroup.Group3; group++)
            {
                bool any = false;
                bool all = true;
                foreach (InputData input in inputs)
                {
                    if ((int)input.ComboGroupIndex != group)
                        continue;
                    bool down = input.IsDown(false);
                    if (group == 0 && down)
                        return true;
                    any = true;
                    all &= down;
                }
                if (group != 0 && any && all)
                    return true;
            }
            return false;
        }

        protected void RecordInto(RecordableInputActionData data)
        {
            data.Type = ActionType;
            data.IsTriggered = IsTriggered;
            data.IsJustTriggered = IsJustTriggered;
        }

        protected void PlaybackFrom(RecordableInputActionData data)
        {
            RecordedDataInternal.Type = data.Type;
            RecordedDataInternal.IsTriggered = data.IsTriggered;
            RecordedDataInternal.IsJustTriggered = data.IsJustTriggered;
        }
    }
}
