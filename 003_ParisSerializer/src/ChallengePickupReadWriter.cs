/*
 * Links ChallengePickup to the binary serializer, though it stores nothing of its own: Read and
 * Write pass every field to the pickup base class. Read still creates a ChallengePickup when given
 * null, so the result has the right concrete type.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class ChallengePickupReadWriter : PickupReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Pickups.ChallengePickup";
        }

        public override int VERSION
        {
            get { return 797676937; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.Pickups.ChallengePickup();

			base.Read(reader, ref obj);

            // The cast throws InvalidCastException if obj is some other pickup type.
            Paris.Game.Actor.Pickups.ChallengePickup thisObj = (Paris.Game.Actor.Pickups.ChallengePickup)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.Pickups.ChallengePickup thisObj = (Paris.Game.Actor.Pickups.ChallengePickup)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // Appends this read-writer's assembly-qualified name to the list built by the base
            // class.
            ret.Add(typeof(ChallengePickupReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
