/*
 * Serializes BlockForeverCutsceneAction as the base record plus one boolean, the IsBlocking flag,
 * reached through a cast to CutsceneAction. Read and Write handle the flag at the same position,
 * right after the base fields, so a change to one must be mirrored in the other.
 */
namespace ParisSerializer
{
	public class BlockForeverCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.BlockForeverCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -1781009178;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.BlockForeverCutsceneAction();
			}
			base.Read(reader, ref obj);
			// The next line reads the flag as one byte and sets it through the CutsceneAction view
			// of the object, matching the Write side.
			Paris.Engine.Cutscenes.BlockForeverCutsceneAction blockforevercutsceneaction = (Paris.Engine.Cutscenes.BlockForeverCutsceneAction)obj;
			((Paris.Engine.Cutscenes.CutsceneAction)blockforevercutsceneaction).IsBlocking = reader.ReadBoolean();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.BlockForeverCutsceneAction blockforevercutsceneaction = (Paris.Engine.Cutscenes.BlockForeverCutsceneAction)obj;
			// BinaryWriter writes a bool as a single byte, 1 for true and 0 for false.
			writer.Write(((Paris.Engine.Cutscenes.CutsceneAction)blockforevercutsceneaction).IsBlocking);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.BlockForeverCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public BlockForeverCutsceneActionReadWriter()
		{
		}
	}
}
