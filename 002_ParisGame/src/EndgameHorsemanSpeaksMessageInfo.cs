/*
 * Carries a wait duration with a message, fixed when it is constructed.
 */
using System;
using Paris.Engine.Messaging;

namespace Paris.Game
{
    public class EndgameHorsemanSpeaksMessageInfo : MessageExtraInfo
    {
        public float WaitDuration { get; private set; }

        public EndgameHorsemanSpeaksMessageInfo(float waitDuration)
        {
            WaitDuration = waitDuration;
        }
    }
}
