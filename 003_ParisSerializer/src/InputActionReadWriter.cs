/*
 * Serializes an InputAction as the BaseInputAction fields (action type and name) followed by a
 * count and each InputData entry of JsonInputs. The entries are saved and loaded as nested objects
 * through BinaryContentManager.Singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.System.Input;

namespace ParisSerializer
{
    public class InputActionReadWriter : BaseInputActionReadWriter
    {
        public override String LinkedClass() { return "Paris.System.Input.InputAction"; }
        public override Int32 VERSION { get { return 1015524232; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            // The InputAction is created here because the base reader does not create one, and it
            // must exist before base.Read fills the shared fields.
            if (obj == null)
                obj = new InputAction();

            base.Read(reader, ref obj);

            InputAction curObj = (InputAction)obj;

            // Entries are appended to JsonInputs without clearing it first, and a count of zero
            // leaves the list unchanged.
            int _JsonInputsCount = reader.ReadInt32();
            for (int cJsonInputs_i = 0; cJsonInputs_i < _JsonInputsCount; ++cJsonInputs_i)
            {
                // The nested result must be an InputData, or this cast throws.
                InputData cJsonInputs = (InputData)(BinaryContentManager.Singleton.Read(reader));
                curObj.JsonInputs.Add(cJsonInputs);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            InputAction curObj = (InputAction)obj;

            writer.Write(curObj.JsonInputs.Count);

            for (int i = 0; i < curObj.JsonInputs.Count; ++i)
            {
                BinaryContentManager.Singleton.Save(writer, curObj.JsonInputs[i]);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(InputActionReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
