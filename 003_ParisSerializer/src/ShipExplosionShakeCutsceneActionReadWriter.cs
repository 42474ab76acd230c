/*
 * Serializes ShipExplosionShakeCutsceneAction as the base record followed by one 4-byte float,
 * ShakeDuration.
 */
namespace ParisSerializer
{
	public class ShipExplosionShakeCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.ShipExplosionShakeCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -839179809;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				// When obj is null a new action is created, so base.Read receives the concrete
				// type.
				obj = new Paris.Engine.Cutscenes.ShipExplosionShakeCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.ShipExplosionShakeCutsceneAction shipexplosionshakecutsceneaction = (Paris.Engine.Cutscenes.ShipExplosionShakeCutsceneAction)obj;
			// The float is taken as stored, with no range check.
			shipexplosionshakecutsceneaction.ShakeDuration = reader.ReadSingle();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.ShipExplosionShakeCutsceneAction shipexplosionshakecutsceneaction = (Paris.Engine.Cutscenes.ShipExplosionShakeCutsceneAction)obj;
			// ShakeDuration is written right after the base fields, at the position Read expects.
			writer.Write(shipexplosionshakecutsceneaction.ShakeDuration);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.ShipExplosionShakeCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public ShipExplosionShakeCutsceneActionReadWriter()
		{
		}
	}
}
