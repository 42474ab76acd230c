/*
 * Serializes a ParisCurve after the BinaryReadWriter base's data, in two parts. The key list comes
 * first, as a count followed by five fixed-size fields per key written inline. The curve's bounds
 * and loop types follow after the keys. Continuity and the loop types are XNA enums stored as
 * Int32 values.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Types;
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class ParisCurveReadWriter : BinaryReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(ParisCurve).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -1058372710;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new ParisCurve();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			ParisCurve _ParisCurve = (ParisCurve)obj;
			// Each key is exactly five 4-byte values, Continuity, Position, TangentIn, TangentOut
			// and Value, in the order Write emits them.
			int _ParisCurveKeyCollectionCount = reader.ReadInt32();
			for( int a = 0; a < _ParisCurveKeyCollectionCount; a++ )
            {
				// A new key is created on every pass, so each entry added to KeyCollection is
				// filled from its own five values.
				Paris.Engine.Types.ParisCurveKey _ParisCurveKeyCollectionItem = new Paris.Engine.Types.ParisCurveKey();
				_ParisCurveKeyCollectionItem.Continuity = (Microsoft.Xna.Framework.CurveContinuity)reader.ReadInt32(); 
				_ParisCurveKeyCollectionItem.Position = reader.ReadSingle(); 
				_ParisCurveKeyCollectionItem.TangentIn = reader.ReadSingle(); 
				_ParisCurveKeyCollectionItem.TangentOut = reader.ReadSingle(); 
				_ParisCurveKeyCollectionItem.Value = reader.ReadSingle(); 
				// Keys are appended, so a curve passed in with existing keys keeps them ahead of
				// the loaded ones.
				_ParisCurve.KeyCollection.Add(_ParisCurveKeyCollectionItem);
			}
			// MaxY, MinY, PostLoop and PreLoop come only after every key. This trailing block is
			// always 16 bytes.
			_ParisCurve.MaxY = reader.ReadSingle(); 
			_ParisCurve.MinY = reader.ReadSingle(); 
			_ParisCurve.PostLoop = (Microsoft.Xna.Framework.CurveLoopType)reader.ReadInt32(); 
			_ParisCurve.PreLoop = (Microsoft.Xna.Framework.CurveLoopType)reader.ReadInt32(); 
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			ParisCurve _ParisCurve = (ParisCurve)obj;
			// Example: a curve with 3 keys takes 4 bytes for the count, 3 × 20 for the keys and 16
			// for the trailing fields, giving 80 bytes after the parent data.
			writer.Write(_ParisCurve.KeyCollection.Count); 
			for( int a = 0; a < _ParisCurve.KeyCollection.Count; a++ )
			{
				 writer.Write((int)_ParisCurve.KeyCollection[a].Continuity); 
				writer.Write(_ParisCurve.KeyCollection[a].Position); 
				writer.Write(_ParisCurve.KeyCollection[a].TangentIn); 
				writer.Write(_ParisCurve.KeyCollection[a].TangentOut); 
				writer.Write(_ParisCurve.KeyCollection[a].Value); 
			}
			writer.Write(_ParisCurve.MaxY); 
			writer.Write(_ParisCurve.MinY); 
			 writer.Write((int)_ParisCurve.PostLoop); 
			 writer.Write((int)_ParisCurve.PreLoop); 
		}

		/// <summary>
		/// Adds the CurveContinuity and CurveLoopType enum types, whose values are stored as ints,
		/// besides this read-writer's own name.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read ParisCurve Dependencies
			dependencies.Add(typeof(ParisCurveReadWriter).AssemblyQualifiedName);	
			dependencies.Add(typeof(Microsoft.Xna.Framework.CurveContinuity).AssemblyQualifiedName);
			dependencies.Add(typeof(Microsoft.Xna.Framework.CurveLoopType).AssemblyQualifiedName);
			return dependencies;
		}
	}
}
