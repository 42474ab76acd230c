// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>A HeldInputAction that the recorder records and plays back: while UseRecordedData is on, it reports RecordedData.</summary>
    public class RecordableHeldInputAction : HeldInputAction
    {
        public bool UseRecordedData
        {
            get { return _useRecordedData; }
            set { _useRecordedData = value; }
        }

        public RecordableInputActionData RecordedData
        {
            get { return RecordedDataInternal; }
        }

        /// <summary>Copies this frame's state into data.</summary>
        public void Record(RecordableInputActionData data)
        {
            RecordInto(data);
        }

        /// <summary>Makes data the state reported while UseRecordedData is on.</summary>
        public void Playback(RecordableInputActionData data)
        {
            PlaybackFrom(data);
        }
    }
}
