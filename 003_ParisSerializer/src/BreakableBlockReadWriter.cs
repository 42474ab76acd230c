/*
 * Serializes the breakable block actor to and from a binary stream by adding one field to what the
 * breakable wall serializer handles. Read and Write both call the base class first, so inherited
 * fields come before the block's own field in the stream. The weapon damage type follows only when
 * the static serializing scope is All or Map. GetDependencies extends the base list with this
 * serializer's type and the enum type it stores.
 */
namespace ParisSerializer {

	public class BreakableBlockReadWriter : ParisSerializer.BreakableWallReadWriter {

		public override string LinkedClass() {
			return "Paris.Game.Actor.Breakables.BreakableBlock";
		}

		public override int VERSION {
			get {
				return 1862484947;
			}
		}

		public override void Read(System.IO.BinaryReader reader, ref object obj) {
			if (obj == null){
				obj = new Paris.Game.Actor.Breakables.BreakableBlock();
			}
			base.Read(reader, ref obj);
			Paris.Game.Actor.Breakables.BreakableBlock objAs = (Paris.Game.Actor.Breakables.BreakableBlock)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				// Stored as a 32-bit int. Write must use the same cast and the same scope test, or
				// every later read is shifted.
				objAs.WeaponDamageType = (Paris.Game.Actor.Breakables.BreakableBlock.BlockWeaponType)reader.ReadInt32();
			}
		}

		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType) {
			base.Write(writer, obj, writeType);
			Paris.Game.Actor.Breakables.BreakableBlock objAs = (Paris.Game.Actor.Breakables.BreakableBlock)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				writer.Write((int)objAs.WeaponDamageType);
			}
		}

		public override System.Collections.Generic.List<string> GetDependencies(object obj) {
			System.Collections.Generic.List<string> final = base.GetDependencies(obj);
			final.Add(typeof(BreakableBlockReadWriter).AssemblyQualifiedName);
			final.Add(typeof(Paris.Game.Actor.Breakables.BreakableBlock.BlockWeaponType).AssemblyQualifiedName);
			return final;
		}
	}
}
