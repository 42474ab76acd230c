/*
 * Serializes SetFollowCastAction as the base record followed by FollowCast, a Guid stored as its
 * text form in a length-prefixed string.
 */
using System;
using System.Runtime.InteropServices;

namespace ParisSerializer
{
	public class SetFollowCastActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.SetFollowCastAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -1379355708;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.SetFollowCastAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.SetFollowCastAction setfollowcastaction = (Paris.Engine.Cutscenes.SetFollowCastAction)obj;
			// new Guid throws FormatException if the string is not valid Guid text, and this
			// happens after base.Read has already consumed its bytes.
			setfollowcastaction.FollowCast = new System.Guid(reader.ReadString());
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.SetFollowCastAction setfollowcastaction = (Paris.Engine.Cutscenes.SetFollowCastAction)obj;
			// Guid.ToString gives the 36-character hyphenated form, which the Guid constructor in
			// Read parses back.
			writer.Write(setfollowcastaction.FollowCast.ToString());
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.SetFollowCastActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public SetFollowCastActionReadWriter()
		{
		}
	}
}
