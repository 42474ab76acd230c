// Stand-in for the game's engine, which is not part of this code.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace Paris.System.Input
{
    /// <summary>The direction of a direction action in one recorded frame.</summary>
    public class RecordableInputDirectionActionData
    {
        public Vector2 Direction;

        public void Write(BinaryWriter writer)
        {
            writer.Write(Direction.X);
            writer.Write(Direction.Y);
        }

        public void Read(BinaryReader reader)
        {
            Direction = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        }

        public static bool operator ==(RecordableInputDirectionActionData a, RecordableInputDirectionActionData b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Direction == b.Direction;
        }

        public static bool operator !=(RecordableInputDirectionActionData a, RecordableInputDirectionActionData b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as RecordableInputDirectionActionData);
        }

        public override int GetHashCode()
        {
            return Direction.GetHashCode();
        }
    }
}
