/*
 * Converts an AnimatedGaugeBar to and from a binary stream, putting its own fields after those
 * handled by MenuObjectReadWriter. Read and Write each call the base first and then handle the
 * gauge's fields in one fixed order. The byte layout therefore depends on both methods listing the
 * same fields in the same sequence. Gauge fields are only touched when
 * ParisObject.SerializingScope is Common or Content; in any other scope only the base portion is
 * processed. Animation IDs go through BinaryContentManager.Singleton rather than the raw writer.
 */
using System;
using Paris;
using Paris.System;
using Paris.Engine;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using System.Collections.Generic;
using System.IO;

namespace ParisSerializer
{
    public class AnimatedGaugeBarReadWriter
		: MenuObjectReadWriter
    {
        /// <summary>
        /// Names the runtime type this read-writer serializes, as a full type name string.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Engine.Menu.Control.AnimatedGaugeBar";
        }
        public override int VERSION
        {
            get { return 967213899; }
        }

		/// <summary>
		/// Fills obj from the stream, creating a fresh AnimatedGaugeBar when the caller passes
		/// null, so the ref argument comes back populated.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
        {	
            if (obj == null)
            {
                obj = new AnimatedGaugeBar();
            }
            
			// The base fields come first in the stream, so this call must run before any gauge
			// field is read.
			base.Read(reader, ref obj);
            
			AnimatedGaugeBar	_object = (AnimatedGaugeBar)obj;

            // Must match the condition in Write exactly; if one side handled these fields in a
            // scope where the other skipped them, every later value would be taken from the wrong
            // bytes.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				_object.AnimationPath = reader.ReadString();
				// Animation IDs are decoded by the content manager in the same slot where Save
				// stored them, and the result is cast back to AnimationID.
				_object.BackgroundLeftAnim = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				_object.BackgroundLeftEnabled = reader.ReadBoolean();
				_object.BackgroundMiddleAnim = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				_object.BackgroundRightAnim = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				_object.BackgroundRightEnabled = reader.ReadBoolean();
				_object.BarAnim = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				_object.BarAnimHighlighted = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				_object.BarAnimHighlightSupported = reader.ReadBoolean();
				// The four offsets are each a 4-byte Int32, read as X, Y, height, width, the same
				// order Write uses.
				_object.BarDrawOffsetX = reader.ReadInt32();
				_object.BarDrawOffsetY = reader.ReadInt32();
				_object.BarOffsetHeight = reader.ReadInt32();
				_object.BarOffsetWidth = reader.ReadInt32();
				_object.BarTipAnim = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				_object.BarTipAnimHighlighted = (Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				_object.IsHighlighted = reader.ReadBoolean();
				_object.Width = reader.ReadInt32();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

			AnimatedGaugeBar	_object = (AnimatedGaugeBar)obj;
        
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				// BinaryWriter rejects a null string, so a missing path is stored as empty text;
				// reading it back gives "" rather than null.
				writer.Write(_object.AnimationPath != null ? _object.AnimationPath : "");
				BinaryContentManager.Singleton.Save(writer, _object.BackgroundLeftAnim, null);
				writer.Write(_object.BackgroundLeftEnabled);
				BinaryContentManager.Singleton.Save(writer, _object.BackgroundMiddleAnim, null);
				BinaryContentManager.Singleton.Save(writer, _object.BackgroundRightAnim, null);
				writer.Write(_object.BackgroundRightEnabled);
				BinaryContentManager.Singleton.Save(writer, _object.BarAnim, null);
				BinaryContentManager.Singleton.Save(writer, _object.BarAnimHighlighted, null);
				writer.Write(_object.BarAnimHighlightSupported);
				writer.Write(_object.BarDrawOffsetX);
				writer.Write(_object.BarDrawOffsetY);
				writer.Write(_object.BarOffsetHeight);
				writer.Write(_object.BarOffsetWidth);
				BinaryContentManager.Singleton.Save(writer, _object.BarTipAnim, null);
				BinaryContentManager.Singleton.Save(writer, _object.BarTipAnimHighlighted, null);
				writer.Write(_object.IsHighlighted);
				writer.Write(_object.Width);
			}
        }

        /// <summary>
        /// Starts from the base list and appends this class's assembly-qualified name; no enum
        /// types are added because every field here is a primitive or goes through the content
        /// manager.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<String> deps = base.GetDependencies(obj);

            deps.Add(typeof(AnimatedGaugeBarReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
