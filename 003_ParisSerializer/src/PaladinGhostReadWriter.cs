/*
 * Serializes a PaladinGhost purely through the Ghost read-writer chain, adding no fields of its
 * own. Read creates a PaladinGhost when obj is null, so the Ghost and base-class reads fill this
 * subtype. The name returned by LinkedClass ties the game class to this handler.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class PaladinGhostReadWriter : GhostReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.PaladinGhost";
        }

        public override int VERSION
        {
            get { return 788605673; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.PaladinGhost();

			base.Read(reader, ref obj);

            // The cast throws InvalidCastException if obj is a Ghost of another kind.
            Paris.Game.Actor.PaladinGhost thisObj = (Paris.Game.Actor.PaladinGhost)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.PaladinGhost thisObj = (Paris.Game.Actor.PaladinGhost)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // The base list already holds GhostReadWriter's entry, and this appends the subclass.
            ret.Add(typeof(PaladinGhostReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
