/*
 * Stores a cutscene player's cutscene path on top of the record written by the 2D game object
 * reader-writer, which runs first in both directions. The path is read or written only while the
 * shared ParisObject.SerializingScope is LEVEL or COMMON. A stream must therefore be read under
 * the same scope it was written under, or the bytes that follow are misread.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Paris;
using Paris.Engine;


using Paris.Engine.Cutscenes;

namespace ParisSerializer
{
    public class CutscenePlayerReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.CutscenePlayer";
        }

        public override int VERSION
        {
            get
            {
                return -2049297311;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.CutscenePlayer();

            base.Read(reader, ref obj);
            var cutscenePlayer = ((Paris.Engine.Cutscenes.CutscenePlayer)(obj));
            // This is the same scope test Write uses. In any other scope this reader consumes
            // nothing beyond what base.Read took.
            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LEVEL || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.COMMON)
                cutscenePlayer.CutscenePath = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var cutscenePlayer = ((Paris.Engine.Cutscenes.CutscenePlayer)(obj));
            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LEVEL || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.COMMON)
                writer.Write(cutscenePlayer.CutscenePath == null ? "" : cutscenePlayer.CutscenePath);
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(CutscenePlayerReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }
}
