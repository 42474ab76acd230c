// Stand-in for the game's engine, which is not part of this code.
// The root of every engine object: life cycle, messages and serialization hooks.
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine.Messaging;

namespace Paris.Engine
{
    public class ParisObject
    {
        /// <summary>Which fields the ReadWriters read and write at the moment.</summary>
        public static GameObjectAttributes.PropertyScope SerializingScope { get; set; } = GameObjectAttributes.PropertyScope.All;

        private readonly List<int> _linkedMessages = new List<int>();

        public IReadOnlyList<int> LinkedMessages => _linkedMessages;

        public virtual void Init()
        {
            AddMessageLinks();
        }

        public virtual void Reset()
        {
        }

        public virtual void Uninit()
        {
            for (int i = _linkedMessages.Count - 1; i >= 0; i--)
                UnlinkMessage(_linkedMessages[i]);
        }

        protected virtual void AddMessageLinks()
        {
        }

        public void LinkMessage(int messageType)
        {
            if (_linkedMessages.Contains(messageType))
                return;
            _linkedMessages.Add(messageType);
            MessageSystem.Singleton.Link(messageType, this);
        }

        public void UnlinkMessage(int messageType)
        {
            if (_linkedMessages.Remove(messageType))
                MessageSystem.Singleton.Unlink(messageType, this);
        }

        public bool IsLinkedTo(int messageType) => _linkedMessages.Contains(messageType);

        /// <summary>Called by the message system for each message type this object is linked to.</summary>
        public virtual void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
        }

        public void SendMessage(ParisObject receiver, int messageType, MessageExtraInfo param = null)
        {
            MessageSystem.Singleton.SendMessage(this, receiver, messageType, param);
        }

        public void SendMessage(ParisObject receiver, Enum messageType, MessageExtraInfo param = null)
        {
            SendMessage(receiver, Convert.ToInt32(messageType), param);
        }

        public void SendMessageAll(int messageType, MessageExtraInfo param = null)
        {
            MessageSystem.Singleton.SendMessage(this, null, messageType, param);
        }

        /// <summary>Sends to every linked object, at once or (delayed) in the host's next message step.</summary>
        public void SendMessageAll(int messageType, MessageExtraInfo param, bool delayed, bool unique)
        {
            MessageSystem.Singleton.SendMessage(this, messageType, param, delayed, unique);
        }

        public void SendMessageAll(Enum messageType, MessageExtraInfo param = null)
        {
            SendMessageAll(Convert.ToInt32(messageType), param);
        }

        public virtual void BeginWrite(BinaryWriter writer)
        {
        }

        public virtual void EndWrite(BinaryWriter writer)
        {
        }

        public virtual void BeginRead(BinaryReader reader)
        {
        }

        public virtual void EndRead(BinaryReader reader)
        {
        }
    }
}
