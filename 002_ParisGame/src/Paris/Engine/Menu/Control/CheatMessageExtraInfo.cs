using System;
using Paris.Engine.Messaging;

namespace Paris.Engine.Menu.Control
{
    /// <summary>Sent when a debug cheat changes: the cheat's id and its new value.</summary>
    public class CheatMessageExtraInfo : MessageExtraInfo
    {
        public int ID { get; private set; }
        public int Value { get; private set; }

        public CheatMessageExtraInfo(int id, int value)
        {
            ID = id;
            Value = value;
        }
    }
}
