/*
 * Serializes the jumping crawler enemy on top of the enemy serializer, reading into a fresh
 * instance when none is passed. Fields are split by the static serializing scope: the jump delay
 * belongs to Map, and the jump physics and sounds belong to Prefab. Scope All includes both
 * groups. Read and Write must visit the same fields in the same order under the same scope tests,
 * because the stream carries no field names or lengths to resync on.
 */
namespace ParisSerializer {

	public class CrawlerJumperReadWriter : ParisSerializer.EnemyReadWriter {

		public override string LinkedClass() {
			return "Paris.Game.Actor.CrawlerJumper";
		}

		public override int VERSION {
			get {
				return 496865092;
			}
		}

		public override void Read(System.IO.BinaryReader reader, ref object obj) {
			if (obj == null){
				obj = new Paris.Game.Actor.CrawlerJumper();
			}
			// Base fields come first in the stream, matching the base.Write call that precedes
			// this class's own writes.
			base.Read(reader, ref obj);
			Paris.Game.Actor.CrawlerJumper objAs = (Paris.Game.Actor.CrawlerJumper)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				objAs.JumpDelay = reader.ReadSingle();
			}
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Prefab) {
				objAs.JumpDownAcceleration = reader.ReadSingle();
				objAs.JumpDownSpeed = reader.ReadSingle();
				// Sounds go through the shared content manager rather than the raw reader, so they
				// are decoded by that manager's Read to match its Save in Write.
				objAs.JumpSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.JumpUpAcceleration = reader.ReadSingle();
				objAs.JumpUpSpeed = reader.ReadSingle();
				objAs.LandSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
			}
		}

		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType) {
			base.Write(writer, obj, writeType);
			Paris.Game.Actor.CrawlerJumper objAs = (Paris.Game.Actor.CrawlerJumper)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				writer.Write(objAs.JumpDelay);
			}
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Prefab) {
				writer.Write(objAs.JumpDownAcceleration);
				writer.Write(objAs.JumpDownSpeed);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.JumpSound, null);
				writer.Write(objAs.JumpUpAcceleration);
				writer.Write(objAs.JumpUpSpeed);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.LandSound, null);
			}
		}

		/// <summary>
		/// Only this serializer's own type name is appended to the base list.
		/// </summary>
		public override System.Collections.Generic.List<string> GetDependencies(object obj) {
			System.Collections.Generic.List<string> final = base.GetDependencies(obj);
			final.Add(typeof(CrawlerJumperReadWriter).AssemblyQualifiedName);
			return final;
		}
	}
}
