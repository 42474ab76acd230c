/*
 * Adds a life pickup's treasure index to the stream after the fields handled by the pickup
 * reader-writer. The index is present only in LevelEditor and Gameplay scopes, so a Client_Only
 * stream carries nothing from this class. Read must run under the same scope as the Write that
 * made the data.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;

  public class LifePickupReadWriter : PickupReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Pickups.LifePickup";
    }

    public override int VERSION
    {
      get { return -812884901; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      if (obj == null) {
        obj = new Paris.Game.Actor.Pickups.LifePickup();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Pickups.LifePickup)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        // Read as a 4-byte Int32 to mirror writer.Write(int); a change of type here must be made
        // on both sides.
        finalObj.TreasureIndex = reader.ReadInt32();
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Pickups.LifePickup)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        writer.Write(finalObj.TreasureIndex);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(LifePickupReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
