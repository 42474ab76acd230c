/*
 * Serializes the skull imp entirely through the base serializer it extends, creating a new
 * instance on Read when given null. It adds no fields to the stream, so the layout is the base's,
 * and GetDependencies appends only this serializer's own type name.
 */
namespace ParisSerializer {

	public class SkullImpReadWriter : ParisSerializer.DeprivedReadWriter {

		public override string LinkedClass() {
			return "Paris.Game.Actor.SkullImp";
		}

		public override int VERSION {
			get {
				return 80716511;
			}
		}

		public override void Read(System.IO.BinaryReader reader, ref object obj) {
			if (obj == null){
				obj = new Paris.Game.Actor.SkullImp();
			}
			base.Read(reader, ref obj);
			Paris.Game.Actor.SkullImp objAs = (Paris.Game.Actor.SkullImp)obj;
		}

		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType) {
			base.Write(writer, obj, writeType);
			Paris.Game.Actor.SkullImp objAs = (Paris.Game.Actor.SkullImp)obj;
		}

		public override System.Collections.Generic.List<string> GetDependencies(object obj) {
			System.Collections.Generic.List<string> final = base.GetDependencies(obj);
			final.Add(typeof(SkullImpReadWriter).AssemblyQualifiedName);
			return final;
		}
	}
}
