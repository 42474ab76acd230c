/*
 * Serializes the fields shared by pickups after the base 2D actor data, split into two scope-gated
 * blocks. The Gameplay block (breakable placement and gravity flags) comes before the Client_Only
 * block (pickup zone and sounds). In LevelEditor scope both blocks are present, in that order. The
 * life, weapon and whetstone pickup reader-writers call into this class first, so their own fields
 * follow these in the stream.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;
  using Paris.Engine.Audio;

  public class PickupReadWriter : Actor2dReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Pickups.Pickup";
    }

    public override int VERSION
    {
      get { return 1082353448; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      if (obj == null) {
        obj = new Paris.Game.Actor.Pickups.Pickup();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Pickups.Pickup)obj;

      // LevelEditor satisfies both conditions, so an editor stream carries every field, while
      // Gameplay and Client_Only streams each carry one block.
      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        finalObj.CanBePutInsideBreakable = reader.ReadBoolean();
        finalObj.UseGravity = reader.ReadBoolean();
      }

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        // The pickup zone is four Int32 values in X, Y, Width, Height order, 16 bytes, matching
        // the Write below.
        int r1 = reader.ReadInt32();
        int r2 = reader.ReadInt32();
        int r3 = reader.ReadInt32();
        int r4 = reader.ReadInt32();
        finalObj.ClassPickupZone = new Microsoft.Xna.Framework.Rectangle(r1, r2, r3, r4);
        finalObj.PickupDeniedSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.PickupSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Pickups.Pickup)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        writer.Write(finalObj.CanBePutInsideBreakable);
        writer.Write(finalObj.UseGravity);
      }

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        writer.Write(finalObj.ClassPickupZone.X);
        writer.Write(finalObj.ClassPickupZone.Y);
        writer.Write(finalObj.ClassPickupZone.Width);
        writer.Write(finalObj.ClassPickupZone.Height);
        // Sound IDs are encoded by the content manager, so their byte size is not set by this
        // class.
        BinaryContentManager.Singleton.Save(writer, finalObj.PickupDeniedSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.PickupSound, null);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(PickupReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
