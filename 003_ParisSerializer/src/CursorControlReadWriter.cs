/*
 * Extends the colored-box serialization with a cursor's blink timings and offset. Read and Write
 * defer to ColoredBoxControlReadWriter first, then handle three more values when the scope is
 * Common or Content. Those values take 16 bytes: two floats for the off and on times, and two
 * floats for the offset.
 */
using System;
using Paris;
using Paris.System;
using Paris.Engine;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
    public class CursorControlReadWriter
		: ColoredBoxControlReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Menu.Control.CursorControl";
        }
        public override int VERSION
        {
            get { return -712152643; }
        }

		public override void Read(BinaryReader reader, ref object obj)
        {	
            if (obj == null)
            {
                obj = new CursorControl();
            }
            
			// Because the base is ColoredBoxControlReadWriter, the colored box's fields come
			// before the cursor's in the stream.
			base.Read(reader, ref obj);
            
			CursorControl	_object = (CursorControl)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				// Off time is read before on time, mirroring Write; swapping the order on only one
				// side would silently exchange the two durations.
				_object.BlinkTimeOff = reader.ReadSingle();
				_object.BlinkTimeOn = reader.ReadSingle();
				{
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.Offset = new Vector2(x, y);
				}
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

			CursorControl	_object = (CursorControl)obj;
        
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				writer.Write(_object.BlinkTimeOff);
				writer.Write(_object.BlinkTimeOn);
				// The Vector2 is split into X then Y, 4 bytes each, which Read reassembles into a
				// new Vector2.
				writer.Write(_object.Offset.X);
				writer.Write(_object.Offset.Y);
			}
        }

        public override List<string> GetDependencies(object obj)
        {
            List<String> deps = base.GetDependencies(obj);

            // Only this class is added, since the cursor stores no enum values.
            deps.Add(typeof(CursorControlReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
