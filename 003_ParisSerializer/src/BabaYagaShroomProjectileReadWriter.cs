/*
 * Serializes a BabaYagaShroomProjectile. After EnemyProjectileReadWriter handles the inherited
 * part, four bounce-related fields are read or written only when ParisObject.SerializingScope is
 * Common or Client. Under Server scope nothing beyond the base layout travels, so both sides must
 * agree on the scope.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Audio;
using static Paris.Engine.GameObjectAttributes;
using System.IO;
using System.Collections.Generic;

namespace ParisSerializer
{
	public class BabaYagaShroomProjectileReadWriter : EnemyProjectileReadWriter
	{
		public override string LinkedClass() { return typeof (BabaYagaShroomProjectile).ToString(); }
		public override int VERSION { get { return -850578724; } }

		public override void Read(BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				// Created before base.Read so the base fills the inherited fields on this instance
				// and never receives null.
				obj = new BabaYagaShroomProjectile();
			}
	
			base.Read(reader, ref obj);

			BabaYagaShroomProjectile o = (BabaYagaShroomProjectile)obj;

			// Two floats and an Int32 take 12 bytes, plus whatever the content manager uses for
			// the sound. The sound sits third in both Read and Write, and that order must stay the
			// same.
			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
			    Paris.Engine.ParisObject.SerializingScope == PropertyScope.Client)
			{
				o.BounceImpulse = reader.ReadSingle();
				o.BounceLimit = reader.ReadInt32();
				o.BounceSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.PostBounceHorizontalSpeed = reader.ReadSingle();
			}

		}
		public override void Write(BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);

			BabaYagaShroomProjectile o = (BabaYagaShroomProjectile)obj;

			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
			    Paris.Engine.ParisObject.SerializingScope == PropertyScope.Client)
			{
				writer.Write(o.BounceImpulse);
				writer.Write(o.BounceLimit);
				BinaryContentManager.Singleton.Save(writer, (object)o.BounceSound);
				writer.Write(o.PostBounceHorizontalSpeed);
			}
		}

		public override List<string> GetDependencies(object obj)
		{
			List<string> list = base.GetDependencies(obj);

			list.Add(typeof(BabaYagaShroomProjectileReadWriter).AssemblyQualifiedName);

			return list;

		}
	}
}
