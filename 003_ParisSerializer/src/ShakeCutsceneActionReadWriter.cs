/*
 * Serializes ShakeCutsceneAction as the base record followed by six 4-byte floats, 24 bytes in
 * all: duration, MaxShake X and Y, MinShake X and Y, then ShakeTime. Read rebuilds the two Vector2
 * values from consecutive float pairs. Read and Write must therefore agree on the field order and
 * on X coming before Y.
 */
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class ShakeCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.ShakeCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return 582763001;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.ShakeCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.ShakeCutsceneAction shakecutsceneaction = (Paris.Engine.Cutscenes.ShakeCutsceneAction)obj;
			shakecutsceneaction.Duration = reader.ReadSingle();
			// MaxShake is read before MinShake; reversing the two would swap the bounds with no
			// error.
			float x =  reader.ReadSingle();
			float y =  reader.ReadSingle();
			shakecutsceneaction.MaxShake = new Microsoft.Xna.Framework.Vector2(x,y);
			float minX =  reader.ReadSingle();
			float minY =  reader.ReadSingle();
			shakecutsceneaction.MinShake = new Microsoft.Xna.Framework.Vector2(minX,minY);
			// ShakeTime is the last float, after both vectors.
			shakecutsceneaction.ShakeTime = reader.ReadSingle();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.ShakeCutsceneAction shakecutsceneaction = (Paris.Engine.Cutscenes.ShakeCutsceneAction)obj;
			writer.Write(shakecutsceneaction.Duration);
			// Each vector is split into X then Y, matching the pairs Read consumes.
			writer.Write(shakecutsceneaction.MaxShake.X);
			writer.Write(shakecutsceneaction.MaxShake.Y);
			writer.Write(shakecutsceneaction.MinShake.X);
			writer.Write(shakecutsceneaction.MinShake.Y);
			writer.Write(shakecutsceneaction.ShakeTime);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.ShakeCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public ShakeCutsceneActionReadWriter()
		{
		}
	}
}
