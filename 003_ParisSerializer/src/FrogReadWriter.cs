/*
 * Serializes Frog actors as EnemyReadWriter's record followed by a Data section and a Graphic
 * section, each gated by the static ParisObject.SerializingScope. The Data section holds
 * InitialJumpDelay. The Graphic section holds JumpDelay, the jump sound and the JumpSpeed vector.
 * Read and Write must list the fields in the same order and run under the same scope, or later
 * fields are read from the wrong bytes.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class FrogReadWriter : EnemyReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Frog";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Created only when no object is passed in; a supplied Frog is filled in place.
                obj = new Paris.Game.Actor.Frog();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.Frog frog1 = (Paris.Game.Actor.Frog)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                frog1.InitialJumpDelay = reader.ReadSingle();
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                frog1.JumpDelay = reader.ReadSingle();
                // The sound sits between JumpDelay and the JumpSpeed floats in this layout, so its
                // position in the stream must stay the same in both methods.
                frog1.JumpSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // JumpSpeed is stored as X then Y, 8 bytes in all, and rebuilt into a Vector2.
                float single1 = reader.ReadSingle();
                float single2 = reader.ReadSingle();
                frog1.JumpSpeed = new Microsoft.Xna.Framework.Vector2(single1, single2);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Frog frog1 = (Paris.Game.Actor.Frog)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                writer.Write(frog1.InitialJumpDelay);
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                writer.Write(frog1.JumpDelay);
                // The content manager writes the sound in its own format; Read hands the same
                // bytes back to that manager's Read.
                BinaryContentManager.Singleton.Save(writer, frog1.JumpSound, null);
                writer.Write(frog1.JumpSpeed.X);
                writer.Write(frog1.JumpSpeed.Y);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // Appends this class's name after the names gathered by the base chain.
            list1.Add(typeof(FrogReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return -1693051759;
            }
        }
    }
}
