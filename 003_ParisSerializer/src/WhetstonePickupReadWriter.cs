/*
 * Stores a whetstone pickup's durability heal amount, as one 4-byte Int32, after the shared pickup
 * data. The value is present only in LevelEditor and Client_Only scopes, so Gameplay streams carry
 * no field from this class.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;

  public class WhetstonePickupReadWriter : PickupReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Pickups.WhetstonePickup";
    }

    public override int VERSION
    {
      get { return 865040080; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      // A null obj becomes a new WhetstonePickup before base.Read, so the pickup reader-writer
      // fills an object of this type and the cast below succeeds.
      if (obj == null) {
        obj = new Paris.Game.Actor.Pickups.WhetstonePickup();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Pickups.WhetstonePickup)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        finalObj.DurabilityHealAmount = reader.ReadInt32();
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Pickups.WhetstonePickup)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        // No range check is made, so any Int32, negatives included, is written as is.
        writer.Write(finalObj.DurabilityHealAmount);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(WhetstonePickupReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
