/*
 * Serializes UnpauseAnimationCutsceneAction with no fields of its own, so its record is exactly
 * what the base read-writer handles. The class supplies the linked type name, a VERSION constant
 * and its own dependency entry.
 */
namespace ParisSerializer
{
	public class UnpauseAnimationCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.UnpauseAnimationCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -179799409;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				// A null obj yields a new action, so base.Read always works on an
				// UnpauseAnimationCutsceneAction.
				obj = new Paris.Engine.Cutscenes.UnpauseAnimationCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.UnpauseAnimationCutsceneAction unpauseanimationcutsceneaction = (Paris.Engine.Cutscenes.UnpauseAnimationCutsceneAction)obj;
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			// No data follows the base fields; the cast only throws InvalidCastException if obj is
			// of another type.
			Paris.Engine.Cutscenes.UnpauseAnimationCutsceneAction unpauseanimationcutsceneaction = (Paris.Engine.Cutscenes.UnpauseAnimationCutsceneAction)obj;
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.UnpauseAnimationCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public UnpauseAnimationCutsceneActionReadWriter()
		{
		}
	}
}
