/*
 * Extra data for a message that pairs a TutorialType with a TutorialTrigger, exposed as
 * Instigator; the constructor sets both once, and neither can be changed from outside.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Data;
using Paris.Game.Triggers;

namespace Paris.Game
{
    public class TutorialStartMessageInfo : MessageExtraInfo
    {
        public TutorialType Tutorial { get; private set; }
        public TutorialTrigger Instigator { get; private set; }

        public TutorialStartMessageInfo(TutorialType tutorial, TutorialTrigger instigator)
        {
            Tutorial = tutorial;
            Instigator = instigator;
        }
    }
}
