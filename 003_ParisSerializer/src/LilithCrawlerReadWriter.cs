/*
 * Serializes the Lilith crawler by delegating entirely to the crawler serializer, creating a new
 * instance on Read when none is passed. It writes no fields of its own, so its stream layout is
 * the crawler's, and GetDependencies only appends this serializer's type name.
 */
namespace ParisSerializer {

	public class LilithCrawlerReadWriter : ParisSerializer.CrawlerReadWriter {

		public override string LinkedClass() {
			return "Paris.Game.Actor.LilithCrawler";
		}

		public override int VERSION {
			get {
				return 264707697;
			}
		}

		public override void Read(System.IO.BinaryReader reader, ref object obj) {
			if (obj == null){
				obj = new Paris.Game.Actor.LilithCrawler();
			}
			base.Read(reader, ref obj);
			Paris.Game.Actor.LilithCrawler objAs = (Paris.Game.Actor.LilithCrawler)obj;
		}

		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType) {
			base.Write(writer, obj, writeType);
			Paris.Game.Actor.LilithCrawler objAs = (Paris.Game.Actor.LilithCrawler)obj;
		}

		public override System.Collections.Generic.List<string> GetDependencies(object obj) {
			System.Collections.Generic.List<string> final = base.GetDependencies(obj);
			final.Add(typeof(LilithCrawlerReadWriter).AssemblyQualifiedName);
			return final;
		}
	}
}
