/*
 * Serializes the CharonBoat type on top of PlatformReadWriter. The base handles the inherited
 * platform fields, then three boat fields follow: a single offset, a path string, and a splash
 * sound sent through BinaryContentManager. Read and Write visit these in the same order and only
 * when SerializingScope is serializable or property_tool, so both sides agree on the stream
 * layout.
 */
using System.IO;
using Paris.Game.Actor.Platforms;
using System.Collections.Generic;
using Paris.Engine;
using static Paris.Engine.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Paris.Engine.Types;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class CharonBoatReadWriter : PlatformReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Platforms.CharonBoat";
        }
        public override int VERSION
        {
            get { return -1988624209; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            
            // A boat is constructed only when the caller passes none. Otherwise the given instance
            // is filled in place.
            if (obj == null)
                obj = new CharonBoat();
            base.Read(reader, ref obj);
            var o = (CharonBoat)obj;
            // Must match the scope check in Write, or the reader misjudges where the boat fields
            // end.
            if (ParisObject.SerializingScope == PropertyScope.serializable || ParisObject.SerializingScope == PropertyScope.property_tool)
            {
                o.RippleGeneratorOffsetY = reader.ReadSingle();
                // Yields "" for a path that was null at write time, since Write substitutes an
                // empty string.
                o.RippleGeneratorPath = reader.ReadString();
                o.SplashSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            
            // Platform data is written before the boat fields, the same order Read consumes them
            // in.
            base.Write(writer, obj, writeType);
            var o = (CharonBoat)obj;
            if (ParisObject.SerializingScope == PropertyScope.serializable || ParisObject.SerializingScope == PropertyScope.property_tool)
            {
                writer.Write(o.RippleGeneratorOffsetY);
                // BinaryWriter cannot write a null string, so a null path is stored as an empty
                // string.
                writer.Write(o.RippleGeneratorPath == null ? "" : o.RippleGeneratorPath);
                BinaryContentManager.Singleton.Save(writer, o.SplashSound); //SoundIDReadWriter
            }
        }
        public override List<string> GetDependencies(object obj)
        {
            var l = base.GetDependencies(obj);
            // Appends this writer's assembly-qualified name to the list from the platform chain.
            l.Add(typeof(CharonBoatReadWriter).AssemblyQualifiedName);
            return l;
        }
    }
}
