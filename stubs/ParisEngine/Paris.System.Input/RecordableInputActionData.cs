// Stand-in for the game's engine, which is not part of this code.
using System;
using System.IO;

namespace Paris.System.Input
{
    /// <summary>The state of a button action in one recorded frame.</summary>
    public class RecordableInputActionData
    {
        public ActionType Type;
        public bool IsTriggered;
        public bool IsJustTriggered;

        public RecordableInputActionData(ActionType type)
        {
            Type = type;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(IsTriggered);
            writer.Write(IsJustTriggered);
        }

        public void Read(BinaryReader reader)
        {
            IsTriggered = reader.ReadBoolean();
            IsJustTriggered = reader.ReadBoolean();
        }

        public static bool operator ==(RecordableInputActionData a, RecordableInputActionData b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Type == b.Type && a.IsTriggered == b.IsTriggered && a.IsJustTriggered == b.IsJustTriggered;
        }

        public static bool operator !=(RecordableInputActionData a, RecordableInputActionData b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as RecordableInputActionData);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Type, IsTriggered, IsJustTriggered);
        }
    }
}
