/*
 * Serializes SetAlphaCutsceneAction as the base record followed by a single 4-byte float holding
 * Alpha.
 */
namespace ParisSerializer
{
	public class SetAlphaCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.SetAlphaCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -593639322;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			// A null obj gets a fresh SetAlphaCutsceneAction before base.Read, so the concrete
			// type is fixed before any bytes are consumed.
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.SetAlphaCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.SetAlphaCutsceneAction setalphacutsceneaction = (Paris.Engine.Cutscenes.SetAlphaCutsceneAction)obj;
			// The float is taken as stored, with no clamping to any range.
			setalphacutsceneaction.Alpha = reader.ReadSingle();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.SetAlphaCutsceneAction setalphacutsceneaction = (Paris.Engine.Cutscenes.SetAlphaCutsceneAction)obj;
			// Alpha is written after the base fields, at the position Read expects.
			writer.Write(setalphacutsceneaction.Alpha);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.SetAlphaCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public SetAlphaCutsceneActionReadWriter()
		{
		}
	}
}
