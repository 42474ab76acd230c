// Stand-in for the game's engine, which is not part of this code.
// Delivers messages to the objects linked to their type, at once or in the host's message step. A game object
// belongs to the context that was current when it linked: once that context is left, it gets no messages.
using System;
using System.Collections.Generic;

namespace Paris.Engine.Messaging
{
    public class MessageSystem
    {
        private static MessageSystem _singleton;

        private struct PendingMessage
        {
            public ParisObject Sender;
            public ParisObject Receiver;
            public int MessageType;
            public MessageExtraInfo Param;
        }

        private readonly Dictionary<int, List<ParisObject>> _links = new Dictionary<int, List<ParisObject>>();
        private readonly List<PendingMessage> _pending = new List<PendingMessage>();
        private readonly Dictionary<ParisObject, Context.Context> _contexts = new Dictionary<ParisObject, Context.Context>();

        public static MessageSystem Singleton
        {
            get { return _singleton ?? (_singleton = new MessageSystem()); }
        }

        public void Link(int messageType, ParisObject receiver)
        {
            List<ParisObject> list;
            if (!_links.TryGetValue(messageType, out list))
                _links[messageType] = list = new List<ParisObject>();
            if (!list.Contains(receiver))
                list.Add(receiver);
            if (receiver is GameObject2d && !_contexts.ContainsKey(receiver))
                _contexts[receiver] = Context.ContextManager.Singleton?.CurrentContext;
        }

        public void Unlink(int messageType, ParisObject receiver)
        {
            List<ParisObject> list;
            if (_links.TryGetValue(messageType, out list))
                list.Remove(receiver);
            if (receiver.LinkedMessages.Count == 0)
                _contexts.Remove(receiver);
        }

        /// <summary>Sends to one receiver, or to every object linked to the type when receiver is null.</summary>
        public void SendMessage(ParisObject sender, ParisObject receiver, int messageType, MessageExtraInfo param)
        {
            if (receiver != null)
            {
                if (!InContextLeft(receiver))
                    receiver.ProcessMessage(sender, messageType, param);
                return;
            }
            List<ParisObject> list;
            if (!_links.TryGetValue(messageType, out list))
                return;
            // A receiver may link or unlink while it handles the message.
            foreach (ParisObject linked in list.ToArray())
            {
                if (!InContextLeft(linked))
                    linked.ProcessMessage(sender, messageType, param);
            }
        }

        private bool InContextLeft(ParisObject receiver)
        {
            Context.Context context;
            return _contexts.TryGetValue(receiver, out context) && context != null && context != Context.ContextManager.Singleton?.CurrentContext;
        }

        /// <summary>
        /// Sends to every linked object: at once, or when delayed in the host's next message step;
        /// unique drops it when a message of the same type is already waiting.
        /// </summary>
        public void SendMessage(ParisObject sender, int messageType, MessageExtraInfo param, bool delayed, bool unique)
        {
            if (!delayed)
            {
                SendMessage(sender, null, messageType, param);
                return;
            }
            if (unique && _pending.Exists(p => p.MessageType == messageType))
                return;
            _pending.Add(new PendingMessage { Sender = sender, MessageType = messageType, Param = param });
        }

        public void SendMessage(ParisObject sender, Enum messageType, MessageExtraInfo param, bool delayed, bool unique)
        {
            SendMessage(sender, Convert.ToInt32(messageType), param, delayed, unique);
        }

        /// <summary>Delivers the delayed messages; the host calls it once a frame.</summary>
        public void Tick()
        {
            if (_pending.Count == 0)
                return;
            PendingMessage[] pending = _pending.ToArray();
            _pending.Clear();
            foreach (PendingMessage message in pending)
                SendMessage(message.Sender, message.Receiver, message.MessageType, message.Param);
        }
    }
}
