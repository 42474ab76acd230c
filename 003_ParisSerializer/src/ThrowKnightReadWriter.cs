/*
 * Serializes ThrowKnight actors on top of WraithReadWriter. It adds only a Graphic section: a
 * projectile palette, the projectile path and its speed. Under scope Data nothing is added after
 * the wraith's record. Read and Write use the same scope test, so the three fields appear in the
 * stream only when the scope is Both or Graphic.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;


namespace ParisSerializer
{
    public class ThrowKnightReadWriter : WraithReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.ThrowKnight";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // The instance is created only when none is supplied, before the wraith chain
                // reads into it.
                obj = new Paris.Game.Actor.ThrowKnight();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.ThrowKnight knight1 = (Paris.Game.Actor.ThrowKnight)obj;
            // This is the same Both-or-Graphic test as in Write, written with one pair of outer
            // parentheses.
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both ||
                    Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                // The palette is decoded by the content manager and cast to AnimationTextureID.
                knight1.ProjectilePalette = (AnimationTextureID)BinaryContentManager.Singleton.Read(reader);
                // Comes back as "" when the path was null at write time.
                knight1.ProjectilePath = reader.ReadString();
                knight1.ProjectileSpeed = reader.ReadSingle();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.ThrowKnight knight1 = (Paris.Game.Actor.ThrowKnight)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                // The palette goes through the content manager's Save, which Read reverses with
                // its Read call.
                BinaryContentManager.Singleton.Save(writer, knight1.ProjectilePalette, null);
                writer.Write((knight1.ProjectilePath == null) ? "" : knight1.ProjectilePath);
                writer.Write(knight1.ProjectileSpeed);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // Appends this class's name after WraithReadWriter's chain of entries.
            list1.Add(typeof(ThrowKnightReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return -1184879929;
            }
        }
    }
}
