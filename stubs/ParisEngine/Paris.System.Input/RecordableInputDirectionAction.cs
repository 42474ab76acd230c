// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>A direction action that the recorder records and plays back.</summary>
    public class RecordableInputDirectionAction : InputDirectionAction
    {
        public bool UseRecordedData
        {
            get { return _useRecordedData; }
            set { _useRecordedData = value; }
        }

        public RecordableInputDirectionActionData RecordedData
        {
            get { return _recordedData; }
        }

        public void Record(RecordableInputDirectionActionData data)
        {
            data.Direction = Direction;
        }

        public void Playback(RecordableInputDirectionActionData data)
        {
            _recordedData.Direction = data.Direction;
        }
    }
}
