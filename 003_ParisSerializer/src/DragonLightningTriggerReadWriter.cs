/*
 * Serializes a DragonLightningTrigger on top of TriggerReadWriter's layout. Two booleans travel
 * under Server or Common scope, and a float plus a sound travel under Client or Common scope.
 * Under Common scope both blocks appear, booleans first. Read and Write must use the same scope
 * and order, since nothing in the stream marks which block is present.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Audio;
using static Paris.Engine.GameObjectAttributes;
using System.IO;
using System.Collections.Generic;

namespace ParisSerializer
{
	public class DragonLightningTriggerReadWriter : TriggerReadWriter
	{
		public override string LinkedClass() { return typeof (DragonLightningTrigger).ToString(); }
		public override int VERSION { get { return -1128860105; } }

		public override void Read(BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				obj = new DragonLightningTrigger();
			}
	
			base.Read(reader, ref obj);

			DragonLightningTrigger o = (DragonLightningTrigger)obj;

			// BinaryReader and BinaryWriter use one byte per boolean, so this block adds 2 bytes
			// after the base data.
			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
				   Paris.Engine.ParisObject.SerializingScope == PropertyScope.Server)
			{
				o.ChangeDragonBoss = reader.ReadBoolean();
				o.ChangeDragonSilhouette = reader.ReadBoolean();
			}

			// Read after the Server block. Under Client scope this is the only part that follows
			// the base data.
			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
			    Paris.Engine.ParisObject.SerializingScope == PropertyScope.Client)
			{
				o.BackgroundLightningOffsetY = reader.ReadSingle();
				o.ThunderSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
			}

		}
		public override void Write(BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);

			DragonLightningTrigger o = (DragonLightningTrigger)obj;

			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
				   Paris.Engine.ParisObject.SerializingScope == PropertyScope.Server)
			{
				writer.Write(o.ChangeDragonBoss);
				writer.Write(o.ChangeDragonSilhouette);
			}

			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
			    Paris.Engine.ParisObject.SerializingScope == PropertyScope.Client)
			{
				writer.Write(o.BackgroundLightningOffsetY);
				BinaryContentManager.Singleton.Save(writer, (object)o.ThunderSound);
			}
		}

		/// <summary>
		/// Appends this read-writer's assembly-qualified name after the entries returned by
		/// TriggerReadWriter.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> list = base.GetDependencies(obj);

			list.Add(typeof(DragonLightningTriggerReadWriter).AssemblyQualifiedName);

			return list;

		}
	}
}
