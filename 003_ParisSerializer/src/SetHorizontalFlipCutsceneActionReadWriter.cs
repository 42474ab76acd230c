/*
 * Serializes SetHorizontalFlipCutsceneAction as the base record plus the IsFlipped flag stored as
 * one byte.
 */
namespace ParisSerializer
{
	public class SetHorizontalFlipCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.SetHorizontalFlipCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return 1658706854;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				// A null obj is replaced by a new action before base.Read runs.
				obj = new Paris.Engine.Cutscenes.SetHorizontalFlipCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.SetHorizontalFlipCutsceneAction sethorizontalflipcutsceneaction = (Paris.Engine.Cutscenes.SetHorizontalFlipCutsceneAction)obj;
			// ReadBoolean treats any nonzero byte as true.
			sethorizontalflipcutsceneaction.IsFlipped = reader.ReadBoolean();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.SetHorizontalFlipCutsceneAction sethorizontalflipcutsceneaction = (Paris.Engine.Cutscenes.SetHorizontalFlipCutsceneAction)obj;
			// The flag is written as 1 for true and 0 for false, one byte after the base fields.
			writer.Write(sethorizontalflipcutsceneaction.IsFlipped);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.SetHorizontalFlipCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public SetHorizontalFlipCutsceneActionReadWriter()
		{
		}
	}
}
