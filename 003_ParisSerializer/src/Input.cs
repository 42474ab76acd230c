/*
 * Read-writers for the two recordable input action types. Neither adds any fields: Read creates
 * the object when given null and lets the base input-action read-writer fill it, and Write just
 * delegates to the base. GetDependencies appends the read-writer's own type name, so the stored
 * layout is exactly that of the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.System.Input;

using Microsoft.Xna.Framework;


namespace ParisSerializer
{
    /// <summary>
    /// An Input Action that can be recorded
    /// </summary>
    public class RecordableInputActionReadWriter : InputActionReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.System.Input.RecordableInputAction).FullName; }
        public override int VERSION { get { return -205675563; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj becomes a new RecordableInputAction, so the object handed to base.Read is
            // already the recordable type.
            if (obj == null)
                obj = new Paris.System.Input.RecordableInputAction();

            // Nothing beyond the base fields is read; the cast throws InvalidCastException if obj
            // was another type.
            base.Read(reader, ref obj); Paris.System.Input.RecordableInputAction l_RecordableInputAction = (Paris.System.Input.RecordableInputAction)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.System.Input.RecordableInputAction l_RecordableInputAction = (Paris.System.Input.RecordableInputAction)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            // The list is the InputActionReadWriter dependencies plus this read-writer's type
            // name.
            returnValue.Add(typeof(RecordableInputActionReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }

    /// <summary>
    /// A held Input Action that can be recorded
    /// </summary>
    public class RecordableHeldInputActionReadWriter : HeldInputActionReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.System.Input.RecordableHeldInputAction).FullName; }
        public override int VERSION { get { return 1024319763; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // Constructs the recordable held action before base.Read, so HeldInputActionReadWriter
            // fills this derived type.
            if (obj == null)
                obj = new Paris.System.Input.RecordableHeldInputAction();

            base.Read(reader, ref obj); Paris.System.Input.RecordableHeldInputAction l_RecordableHeldInputAction = (Paris.System.Input.RecordableHeldInputAction)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Writes only what the held-action base writes; the layout is unchanged by this
            // subclass.
            base.Write(writer, obj, writeType);
            Paris.System.Input.RecordableHeldInputAction l_RecordableHeldInputAction = (Paris.System.Input.RecordableHeldInputAction)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(RecordableHeldInputActionReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }
}
