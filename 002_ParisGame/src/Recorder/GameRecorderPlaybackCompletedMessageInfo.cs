using System;
using Paris.Engine.Messaging;

namespace Paris.Game.Recorder
{
    public class GameRecorderPlaybackCompletedMessageInfo : MessageExtraInfo
    {
        /// <summary>True when playback stopped because the recording could not be read.</summary>
        public bool CausedByError { get; private set; }

        public GameRecorderPlaybackCompletedMessageInfo(bool causedByError)
        {
            CausedByError = causedByError;
        }
    }
}
