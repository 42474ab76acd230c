/*
 * Serializes ChangeBackgroundColorCutsceneAction as the base record followed by the background
 * color as four single bytes in R, G, B, A order. Read rebuilds the color from those bytes. Write
 * emits the channels of BackgroundColor in the same order, so the two methods must stay aligned
 * channel by channel.
 */
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class ChangeBackgroundColorCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.ChangeBackgroundColorCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -214016754;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			// When obj is null a new action is built, so a caller may either pass an existing
			// action to fill or let this method create one.
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.ChangeBackgroundColorCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.ChangeBackgroundColorCutsceneAction changebackgroundcolorcutsceneaction = (Paris.Engine.Cutscenes.ChangeBackgroundColorCutsceneAction)obj;
			// Each channel takes exactly one byte, so the color costs four bytes; opaque red, for
			// instance, is stored as 255, 0, 0, 255.
			byte r =  reader.ReadByte();
			byte g =  reader.ReadByte();
			byte b =  reader.ReadByte();
			byte a =  reader.ReadByte();
			// The bytes are widened to int only to select the int constructor; every value is
			// already within 0 to 255.
			changebackgroundcolorcutsceneaction.BackgroundColor = new Microsoft.Xna.Framework.Color((int)r,(int)g,(int)b,(int)a);
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.ChangeBackgroundColorCutsceneAction changebackgroundcolorcutsceneaction = (Paris.Engine.Cutscenes.ChangeBackgroundColorCutsceneAction)obj;
			// Channel order here must match the four ReadByte calls in Read.
			writer.Write(changebackgroundcolorcutsceneaction.BackgroundColor.R);
			writer.Write(changebackgroundcolorcutsceneaction.BackgroundColor.G);
			writer.Write(changebackgroundcolorcutsceneaction.BackgroundColor.B);
			writer.Write(changebackgroundcolorcutsceneaction.BackgroundColor.A);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.ChangeBackgroundColorCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public ChangeBackgroundColorCutsceneActionReadWriter()
		{
		}
	}
}
