/*
 * Serializes MagicImp actors as EnemyReadWriter's record plus a Data section and a Graphic
 * section, both gated by the static ParisObject.SerializingScope. The Data section ends with a
 * variable-length list of warp points, stored as a count and then an X,Y pair of ints per point.
 * The Graphic section holds timing, projectile settings and three sounds. Because the warp list's
 * length comes from the stream, Read must take the count and the pairs in exactly the order Write
 * emitted them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class MagicImpReadWriter : EnemyReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.MagicImp";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Built only when no instance is supplied; otherwise the given MagicImp is filled
                // in place.
                obj = new Paris.Game.Actor.MagicImp();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.MagicImp imp1 = (Paris.Game.Actor.MagicImp)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                imp1.AttackFirst = reader.ReadBoolean();
                imp1.InitialAttackDelay = reader.ReadSingle();
                imp1.InitialWarpDelay = reader.ReadSingle();
                // The count prefix tells the loop how many X,Y pairs follow. For example, a count
                // of 2 is followed by 16 bytes of coordinates.
                int num1 = reader.ReadInt32();
                // If the count is zero or negative, the loop body never runs and no points are
                // read.
                for (int num2 = 0; num2 < num1; num2++)
                {
                    Paris.Game.Actor.MagicImp.WarpPoint point1 = new Paris.Game.Actor.MagicImp.WarpPoint();
                    point1.X = reader.ReadInt32();
                    point1.Y = reader.ReadInt32();
                    // Each point is added to the WarpPoints list the object already holds.
                    imp1.WarpPoints.Add(point1);
                }
            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                // The Graphic section starts only after the last warp pair, so its position
                // depends on the count just read.
                imp1.AttackDelay = reader.ReadSingle();
                imp1.HiddenDuration = reader.ReadSingle();
                imp1.ProjectilePath = reader.ReadString();
                imp1.ProjectileSpeed = reader.ReadSingle();
                // The three sounds are stored in the order ShootSound, then WarpInSound and
                // WarpOutSound, with WarpDelay between the first two.
                imp1.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                imp1.WarpDelay = reader.ReadSingle();
                imp1.WarpInSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                imp1.WarpOutSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.MagicImp imp1 = (Paris.Game.Actor.MagicImp)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {

                writer.Write(imp1.AttackFirst);
                writer.Write(imp1.InitialAttackDelay);
                writer.Write(imp1.InitialWarpDelay);
                // The count and the loop both use WarpPoints.Count, so the prefix always matches
                // the number of pairs written. For example, 2 points take 4 + 2×8 = 20 bytes.
                writer.Write(imp1.WarpPoints.Count);
                for (int num1 = 0; num1 < imp1.WarpPoints.Count; num1++)
                {
                    writer.Write(imp1.WarpPoints[num1].X);
                    writer.Write(imp1.WarpPoints[num1].Y);
                }

            }
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Graphic))
            {
                writer.Write(imp1.AttackDelay);
                writer.Write(imp1.HiddenDuration);

                // A null ProjectilePath is written as an empty string, so it reads back as "".
                writer.Write((imp1.ProjectilePath == null) ? "" : imp1.ProjectilePath);
                writer.Write(imp1.ProjectileSpeed);
                BinaryContentManager.Singleton.Save(writer, imp1.ShootSound, null);
                writer.Write(imp1.WarpDelay);
                BinaryContentManager.Singleton.Save(writer, imp1.WarpInSound, null);
                BinaryContentManager.Singleton.Save(writer, imp1.WarpOutSound, null);

            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // Appends this class's name after the names gathered by the base chain.
            list1.Add(typeof(MagicImpReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return -502028620;
            }
        }
    }
}
