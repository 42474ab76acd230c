/*
 * Serializes the drake enemy on top of the enemy serializer. Behavior timings form the Map group,
 * while fireball tuning, the particle path and the shoot sound form the Prefab group. Under scope
 * All both groups are written, Map first; under Map or Prefab only the matching group appears
 * after the base fields. Read builds an instance when given null and must consume exactly the
 * bytes Write emitted, in the same order.
 */
namespace ParisSerializer {

	public class DrakeReadWriter : ParisSerializer.EnemyReadWriter {

		public override string LinkedClass() {
			return "Paris.Game.Actor.Drake";
		}

		public override int VERSION {
			get {
				return -1610024782;
			}
		}

		public override void Read(System.IO.BinaryReader reader, ref object obj) {
			if (obj == null){
				obj = new Paris.Game.Actor.Drake();
			}
			// Inherited enemy fields are read before any drake field, mirroring the base.Write
			// call at the start of Write.
			base.Read(reader, ref obj);
			Paris.Game.Actor.Drake objAs = (Paris.Game.Actor.Drake)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				// Booleans take one byte and floats four, so this Map group is two bools and five
				// floats: 22 bytes after the base fields.
				objAs.AlwaysFaceTarget = reader.ReadBoolean();
				objAs.InitialDelay = reader.ReadSingle();
				objAs.MoveDuration = reader.ReadSingle();
				objAs.MoveForwardFirst = reader.ReadBoolean();
				objAs.PauseDuration = reader.ReadSingle();
				objAs.PostAttackDuration = reader.ReadSingle();
				objAs.SettleDuration = reader.ReadSingle();
			}
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Prefab) {
				objAs.FireballAngle1 = reader.ReadSingle();
				objAs.FireballAngle2 = reader.ReadSingle();
				objAs.FireballAngle3 = reader.ReadSingle();
				objAs.FireballsGravity = reader.ReadSingle();
				objAs.FireballSpeed1 = reader.ReadSingle();
				objAs.FireballSpeed2 = reader.ReadSingle();
				objAs.FireballSpeed3 = reader.ReadSingle();
				objAs.FireballsThrowDelay = reader.ReadSingle();
				// A null path was written as an empty string, so after a round trip this property
				// is empty, never null.
				objAs.ParticleSystemProjectPath = reader.ReadString();
				objAs.ShootSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
			}
		}

		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType) {
			base.Write(writer, obj, writeType);
			Paris.Game.Actor.Drake objAs = (Paris.Game.Actor.Drake)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				writer.Write(objAs.AlwaysFaceTarget);
				writer.Write(objAs.InitialDelay);
				writer.Write(objAs.MoveDuration);
				writer.Write(objAs.MoveForwardFirst);
				writer.Write(objAs.PauseDuration);
				writer.Write(objAs.PostAttackDuration);
				writer.Write(objAs.SettleDuration);
			}
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Prefab) {
				writer.Write(objAs.FireballAngle1);
				writer.Write(objAs.FireballAngle2);
				writer.Write(objAs.FireballAngle3);
				writer.Write(objAs.FireballsGravity);
				writer.Write(objAs.FireballSpeed1);
				writer.Write(objAs.FireballSpeed2);
				writer.Write(objAs.FireballSpeed3);
				writer.Write(objAs.FireballsThrowDelay);
				// BinaryWriter.Write(string) rejects null, so a missing path is replaced with the
				// empty string before writing.
				writer.Write((objAs.ParticleSystemProjectPath == null) ? "" : objAs.ParticleSystemProjectPath);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.ShootSound, null);
			}
		}

		/// <summary>
		/// Drake adds no types of its own beyond this serializer's name.
		/// </summary>
		public override System.Collections.Generic.List<string> GetDependencies(object obj) {
			System.Collections.Generic.List<string> final = base.GetDependencies(obj);
			final.Add(typeof(DrakeReadWriter).AssemblyQualifiedName);
			return final;
		}
	}
}
