 /*
  * Registers a reader-writer for the cutscene action that waits for a context load. It adds no
  * fields, so its record is just the cutscene action data written by the base class. Read still
  * creates a WaitForContextLoadAction when obj is null, so the base fills that concrete type and
  * the caller gets it back through ref.
  */
 using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Cutscenes;
using Paris.Engine.System.Localisation;
using System;
using System.Collections.Generic;
using System.IO;

#region: Paris.Engine.Cutscenes.WaitForContextLoadAction
namespace ParisSerializer
{
    public class WaitForContextLoadActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.WaitForContextLoadAction";
        }

        public override int VERSION
        {
            get
            {
                return 1476821;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.WaitForContextLoadAction();

            base.Read(reader, ref obj);
            var waitForContextLoadAction = ((Paris.Engine.Cutscenes.WaitForContextLoadAction)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var waitForContextLoadAction = ((Paris.Engine.Cutscenes.WaitForContextLoadAction)(obj));
        }

        public override List<String> GetDependencies(object obj)
        {
            // The dependency list is the base list plus this reader's assembly-qualified name.
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(WaitForContextLoadActionReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
}
