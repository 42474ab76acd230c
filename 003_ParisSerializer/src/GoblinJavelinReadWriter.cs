/*
 * Serializes the javelin goblin enemy on top of the enemy serializer. Facing and attack delays
 * form the Map group, and the projectile path, speed and shoot sound form the Prefab group. Each
 * group is included only when the static serializing scope names it or is All. Read must test the
 * same conditions in the same order as Write to stay aligned with the stream.
 */
namespace ParisSerializer {

	public class GoblinJavelinReadWriter : ParisSerializer.EnemyReadWriter {

		public override string LinkedClass() {
			return "Paris.Game.Actor.GoblinJavelin";
		}

		public override int VERSION {
			get {
				return -661048387;
			}
		}

		public override void Read(System.IO.BinaryReader reader, ref object obj) {
			// With no existing object a new goblin is created; otherwise the existing object's
			// fields are overwritten in place and the same reference is kept.
			if (obj == null){
				obj = new Paris.Game.Actor.GoblinJavelin();
			}
			base.Read(reader, ref obj);
			Paris.Game.Actor.GoblinJavelin objAs = (Paris.Game.Actor.GoblinJavelin)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				objAs.AlwaysFaceTarget = reader.ReadBoolean();
				objAs.AttackDelay = reader.ReadSingle();
				objAs.InitialAttackDelay = reader.ReadSingle();
			}
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Prefab) {
				// Comes back as an empty string rather than null when the property was null at
				// write time.
				objAs.ProjectilePath = reader.ReadString();
				objAs.ProjectileSpeed = reader.ReadSingle();
				objAs.ShootSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
			}
		}

		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType) {
			base.Write(writer, obj, writeType);
			Paris.Game.Actor.GoblinJavelin objAs = (Paris.Game.Actor.GoblinJavelin)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				writer.Write(objAs.AlwaysFaceTarget);
				writer.Write(objAs.AttackDelay);
				writer.Write(objAs.InitialAttackDelay);
			}
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Prefab) {
				writer.Write((objAs.ProjectilePath == null) ? "" : objAs.ProjectilePath);
				writer.Write(objAs.ProjectileSpeed);
				// Saved after the speed float; swapping these two writes without also swapping the
				// reads would misread the stream.
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.ShootSound, null);
			}
		}

		public override System.Collections.Generic.List<string> GetDependencies(object obj) {
			System.Collections.Generic.List<string> final = base.GetDependencies(obj);
			final.Add(typeof(GoblinJavelinReadWriter).AssemblyQualifiedName);
			return final;
		}
	}
}
