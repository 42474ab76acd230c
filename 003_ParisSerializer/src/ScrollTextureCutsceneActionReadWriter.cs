/*
 * Serializes ScrollTextureCutsceneAction as the base record plus three 4-byte floats: the
 * duration, then the X and Y of the ScrollSpeed vector. Write emits the vector's components
 * separately, and Read rebuilds the Vector2 from them in the same order.
 */
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class ScrollTextureCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.ScrollTextureCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return 1320929578;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.ScrollTextureCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.ScrollTextureCutsceneAction scrolltexturecutsceneaction = (Paris.Engine.Cutscenes.ScrollTextureCutsceneAction)obj;
			scrolltexturecutsceneaction.Duration = reader.ReadSingle();
			// X precedes Y; a speed of (10, -5) is stored as the float 10 followed by the float
			// -5.
			float x =  reader.ReadSingle();
			float y =  reader.ReadSingle();
			scrolltexturecutsceneaction.ScrollSpeed = new Microsoft.Xna.Framework.Vector2(x,y);
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.ScrollTextureCutsceneAction scrolltexturecutsceneaction = (Paris.Engine.Cutscenes.ScrollTextureCutsceneAction)obj;
			writer.Write(scrolltexturecutsceneaction.Duration);
			// The Vector2 is split into its components and written one float at a time.
			writer.Write(scrolltexturecutsceneaction.ScrollSpeed.X);
			writer.Write(scrolltexturecutsceneaction.ScrollSpeed.Y);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			// Only this read-writer's own type is added to the list.
			list.Add(typeof(ParisSerializer.ScrollTextureCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public ScrollTextureCutsceneActionReadWriter()
		{
		}
	}
}
