// Stand-in for the game's engine, which is not part of this code.
// Base of the payloads that travel with a message.
using System;

namespace Paris.Engine.Messaging
{
    public class MessageExtraInfo
    {
    }
}
