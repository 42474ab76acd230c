/*
 * Serializes Wizard actors as the EnemyReadWriter base data followed by two groups. A teleport
 * rectangle sits under the game scope, and attack timings, sounds, projectile settings and
 * teleport distances sit under the temp scope. The static ParisObject.SerializingScope selects the
 * groups independently in Read and Write, so both must run under the same scope, and
 * All_Properties writes game first, then temp. The stream carries no field names, so each read
 * must sit at the same position as its write.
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
    public class WizardReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Wizard";
        }

        public override int VERSION
        {
            get 
            { 
                return 2008461003; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.Wizard();
            }
            base.Read(reader, ref obj);
            var wizard = (Paris.Game.Actor.Wizard) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                // The rectangle is four Int32 values in X, Y, Width, Height order. For example,
                // Rectangle(0, 0, 640, 360) is stored as those four numbers and rebuilt unchanged.
                var wizard_TeleportBoundsX = reader.ReadInt32();
                var wizard_TeleportBoundsY = reader.ReadInt32();
                var wizard_TeleportBoundsWidth = reader.ReadInt32();
                var wizard_TeleportBoundsHeight = reader.ReadInt32();
                wizard.TeleportBounds = new Microsoft.Xna.Framework.Rectangle(wizard_TeleportBoundsX, wizard_TeleportBoundsY, wizard_TeleportBoundsWidth, wizard_TeleportBoundsHeight);
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                wizard.AttackChargeDuration = reader.ReadSingle();
                wizard.AttackWaitDuration = reader.ReadSingle();
                // Each sound comes from BinaryContentManager as an object and is cast to SoundID,
                // and another stored type throws InvalidCastException.
                wizard.ChargeSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                // Write stores a null ProjectilePath as "", so it reads back as an empty string
                // rather than null.
                wizard.ProjectilePath = reader.ReadString();
                wizard.ProjectileSpeed = reader.ReadSingle();
                wizard.ShootSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                wizard.TeleportDistanceBehindTarget = reader.ReadSingle();
                wizard.TeleportDistanceInFrontOfTarget = reader.ReadSingle();
                wizard.TeleportInDelay = reader.ReadSingle();
                wizard.TeleportOutDelay = reader.ReadSingle();
                wizard.TeleportSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                wizard.TeleportVerticalDistanceMax = reader.ReadSingle();
            }

        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var wizard = (Paris.Game.Actor.Wizard) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Game_Properties)
            {
                // Uses the same X, Y, Width, Height order that Read reassembles.
                writer.Write(wizard.TeleportBounds.X);
                writer.Write(wizard.TeleportBounds.Y);
                writer.Write(wizard.TeleportBounds.Width);
                writer.Write(wizard.TeleportBounds.Height);
            }

            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                writer.Write(wizard.AttackChargeDuration);
                writer.Write(wizard.AttackWaitDuration);
                BinaryContentManager.Singleton.Save(writer, wizard.ChargeSound);
                // BinaryWriter.Write(string) throws ArgumentNullException on null, hence the
                // empty-string substitute.
                writer.Write((wizard.ProjectilePath == null) ? "" : wizard.ProjectilePath);
                writer.Write(wizard.ProjectileSpeed);
                BinaryContentManager.Singleton.Save(writer, wizard.ShootSound);
                writer.Write(wizard.TeleportDistanceBehindTarget);
                writer.Write(wizard.TeleportDistanceInFrontOfTarget);
                writer.Write(wizard.TeleportInDelay);
                writer.Write(wizard.TeleportOutDelay);
                BinaryContentManager.Singleton.Save(writer, wizard.TeleportSound);
                // This is the last of the twelve temp values, and Read's block ends with the same
                // field.
                writer.Write(wizard.TeleportVerticalDistanceMax);
            }

        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified name to the base list without a
                // duplicate check.
                result.Add(typeof(WizardReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
