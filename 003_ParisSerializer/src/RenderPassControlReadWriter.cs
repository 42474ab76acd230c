/*
 * Adds a RenderPassControl's render offset to the MenuObjectReadWriter binary layout. After the
 * base fields, and only in Common or Content scope, the offset is written as two floats and read
 * back into a new Vector2, 8 bytes in all.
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
    public class RenderPassControlReadWriter
		: MenuObjectReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Menu.Control.RenderPassControl";
        }
        public override int VERSION
        {
            get { return -2043034782; }
        }

		public override void Read(BinaryReader reader, ref object obj)
        {	
            if (obj == null)
            {
                obj = new RenderPassControl();
            }
            
			// The base fields precede the offset in the stream, so they are read first.
			base.Read(reader, ref obj);
            
			RenderPassControl	_object = (RenderPassControl)obj;

            // Must mirror the scope test in Write, or the 8 offset bytes would be read when they
            // were never written, or skipped when they were.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				{
					// X precedes Y in the stream, matching Write.
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.RenderOffset = new Vector2(x, y);
				}
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

			RenderPassControl	_object = (RenderPassControl)obj;
        
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				writer.Write(_object.RenderOffset.X);
				writer.Write(_object.RenderOffset.Y);
			}
        }

        public override List<string> GetDependencies(object obj)
        {
            List<String> deps = base.GetDependencies(obj);

            // No enums are stored here, so only this class is added to the base list.
            deps.Add(typeof(RenderPassControlReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
