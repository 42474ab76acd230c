/*
 * Serializes GoblinMagic actors as the EnemyReadWriter base data followed by two scope-gated
 * groups. A teleport rectangle sits under the game scope, and timing values, sounds, a projectile
 * path and distances sit under the temp scope. ParisObject.SerializingScope is read separately in
 * Read and Write, so both must see the same value. All_Properties emits both groups, game first,
 * then temp. Each field's position in Read matches its position in Write, and the stream has no
 * field tags, so any mismatch shifts all later reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris;
using Paris.Engine;
using static Paris.Engine.GameObjectAttributes;

namespace ParisSerializer
{
    public class GoblinMagicReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.GoblinMagic";
        }

        public override int VERSION
        {
            get 
            { 
                return -193593252; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.GoblinMagic();
            }
            // Base fields are read first so the stream position lines up with where base.Write
            // left off.
            base.Read(reader, ref obj);
            var goblinmagic = (Paris.Game.Actor.GoblinMagic) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                // The Rectangle is stored as four Int32 values in X, Y, Width, Height order, 16
                // bytes in all. For example, Rectangle(10, 20, 300, 40) is written as 10, 20, 300,
                // 40 and rebuilt from those four reads.
                var goblinmagic_TeleportBoundsX = reader.ReadInt32();
                var goblinmagic_TeleportBoundsY = reader.ReadInt32();
                var goblinmagic_TeleportBoundsWidth = reader.ReadInt32();
                var goblinmagic_TeleportBoundsHeight = reader.ReadInt32();
                goblinmagic.TeleportBounds = new Microsoft.Xna.Framework.Rectangle(goblinmagic_TeleportBoundsX, goblinmagic_TeleportBoundsY, goblinmagic_TeleportBoundsWidth, goblinmagic_TeleportBoundsHeight);
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                goblinmagic.AttackChargeDuration = reader.ReadSingle();
                goblinmagic.AttackWaitDuration = reader.ReadSingle();
                // Sounds are read back through BinaryContentManager and cast to SoundID, and the
                // cast throws if the stored object is another type.
                goblinmagic.ChargeSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                goblinmagic.ChargeSoundLoop = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                goblinmagic.HighPositionHeightFromFloor = reader.ReadSingle();
                // A path saved as null comes back as an empty string, since Write substitutes ""
                // for null.
                goblinmagic.ProjectilePath = reader.ReadString();
                goblinmagic.ProjectileSpeed = reader.ReadSingle();
                goblinmagic.ShootSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                goblinmagic.TeleportDistanceBehindTarget = reader.ReadSingle();
                goblinmagic.TeleportDistanceInFrontOfTarget = reader.ReadSingle();
                goblinmagic.TeleportInDelay = reader.ReadSingle();
                goblinmagic.TeleportOutDelay = reader.ReadSingle();
                goblinmagic.TeleportOutSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                goblinmagic.TeleportSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            }

        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var goblinmagic = (Paris.Game.Actor.GoblinMagic) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                // Uses the same four-integer layout that Read reassembles into a Rectangle.
                writer.Write(goblinmagic.TeleportBounds.X);
                writer.Write(goblinmagic.TeleportBounds.Y);
                writer.Write(goblinmagic.TeleportBounds.Width);
                writer.Write(goblinmagic.TeleportBounds.Height);
            }

            // The order of the temp group here must match the fourteen reads in Read.
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                writer.Write(goblinmagic.AttackChargeDuration);
                writer.Write(goblinmagic.AttackWaitDuration);
                BinaryContentManager.Singleton.Save(writer, goblinmagic.ChargeSound);
                BinaryContentManager.Singleton.Save(writer, goblinmagic.ChargeSoundLoop);
                writer.Write(goblinmagic.HighPositionHeightFromFloor);
                // BinaryWriter.Write(string) throws ArgumentNullException on null, so a null
                // ProjectilePath is saved as an empty string instead.
                writer.Write((goblinmagic.ProjectilePath == null) ? "" : goblinmagic.ProjectilePath);
                writer.Write(goblinmagic.ProjectileSpeed);
                BinaryContentManager.Singleton.Save(writer, goblinmagic.ShootSound);
                writer.Write(goblinmagic.TeleportDistanceBehindTarget);
                writer.Write(goblinmagic.TeleportDistanceInFrontOfTarget);
                writer.Write(goblinmagic.TeleportInDelay);
                writer.Write(goblinmagic.TeleportOutDelay);
                BinaryContentManager.Singleton.Save(writer, goblinmagic.TeleportOutSound);
                BinaryContentManager.Singleton.Save(writer, goblinmagic.TeleportSound);
            }

        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Adds this type's assembly-qualified name to the base list without checking for
                // duplicates.
                result.Add(typeof(GoblinMagicReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
