/*
 * Serializes a Paris.Game.Spells.Beam on top of BeamModReadWriter. The base class handles the
 * inherited fields first, then Beam adds a projectile path, a projectile speed and a shoot sound.
 * Those three are read or written only under the SerializeAll or SerializeFiltered scope, so
 * reader and writer must run under the same ParisObject.SerializingScope to stay aligned.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class BeamReadWriter : BeamModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.Beam"; }

        public override int VERSION { get { return -467958175; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new Beam is made only when the caller passes null; otherwise the given object is
            // filled in place.
            if (obj == null)
            {
                obj = new Paris.Game.Spells.Beam();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.Beam casted = ((Paris.Game.Spells.Beam)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeFiltered)))
            {
                // The order must stay path, speed, sound to match Write. A null path was stored as
                // "" and comes back empty.
                string projectilePathString = reader.ReadString();
                casted.ProjectilePath = projectilePathString;
                // ReadSingle consumes the 4 bytes that Write stored for the float speed.
                casted.ProjectileSpeed = reader.ReadSingle();
                casted.ShootSound = ((Paris.Engine.Audio.SoundID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));    
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.Beam casted = ((Paris.Game.Spells.Beam)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeFiltered)))
            {
                string projectilePathString = ((casted.ProjectilePath == null) ? "" : casted.ProjectilePath);
                writer.Write(projectilePathString);
                writer.Write(casted.ProjectileSpeed);
                // The sound goes through BinaryContentManager, whose Read call in Read must
                // consume exactly what this Save produces.
                Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.ShootSound, null);
            }
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(BeamReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
