/*
 * Maps AlphaFadeCutsceneAction to a binary record. The record holds whatever the base read-writer
 * handles, then the fade type as a 4-byte Int32 and the duration as a 4-byte float. Read and Write
 * must keep this exact order, because nothing in the stream marks where one field ends and the
 * next begins.
 */
namespace ParisSerializer
{
	public class AlphaFadeCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.AlphaFadeCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -34572560;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			// A null target gets a fresh instance here, so base.Read is handed an object of the
			// concrete type.
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.AlphaFadeCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.AlphaFadeCutsceneAction alphafadecutsceneaction = (Paris.Engine.Cutscenes.AlphaFadeCutsceneAction)obj;
			// Any Int32 is cast to FadeType with no check that it names a defined member.
			alphafadecutsceneaction.AlphaFadeType = (Paris.Engine.Cutscenes.FadeType)reader.ReadInt32();
			alphafadecutsceneaction.Duration = reader.ReadSingle();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.AlphaFadeCutsceneAction alphafadecutsceneaction = (Paris.Engine.Cutscenes.AlphaFadeCutsceneAction)obj;
			writer.Write((int)alphafadecutsceneaction.AlphaFadeType);
			writer.Write(alphafadecutsceneaction.Duration);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			// Both this read-writer's type and the FadeType enum are added by assembly-qualified
			// name, after the entries the base list already holds.
			list.Add(typeof(ParisSerializer.AlphaFadeCutsceneActionReadWriter).AssemblyQualifiedName);
			list.Add(typeof(Paris.Engine.Cutscenes.FadeType).AssemblyQualifiedName);
			return list;
		}
		
		public AlphaFadeCutsceneActionReadWriter()
		{
		}
	}
}
