/*
 * Extra data for a message: one TutorialType, set once in the constructor and read-only from
 * outside.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Data;

namespace Paris.Game
{
    public class TutorialCompleteMessageInfo : MessageExtraInfo
    {
        public TutorialType Tutorial { get; private set; }

        public TutorialCompleteMessageInfo(TutorialType tutorial)
        {
            Tutorial = tutorial;
        }
    }
}
