/*
 * Serializes StandaloneSpell's movement and spell settings after AnimatedProjectileReadWriter has
 * handled the animated-projectile fields. Its parent's block depends on All or Edit scope, but
 * this class's block is gated on All or Instance, so under Edit only the parent data is present.
 * Read consumes the block in Write's order: two booleans, a Vector2 as two floats, a float, two
 * curves through BinaryContentManager and a string.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class StandaloneSpellReadWriter : AnimatedProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.StandaloneSpell";
        }

        public override int VERSION
        {
            get { return -744925769; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A fresh StandaloneSpell is made here when obj is null, before the parent reads into
            // it.
            if (obj == null)
                obj = new Paris.Game.Actor.Projectiles.StandaloneSpell();

			base.Read(reader, ref obj);

            Paris.Game.Actor.Projectiles.StandaloneSpell thisObj = (Paris.Game.Actor.Projectiles.StandaloneSpell)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
				thisObj.CanMoveX = reader.ReadBoolean();
				thisObj.CanMoveY = reader.ReadBoolean();
                // The offset's X and Y are read as separate floats and combined into the Vector2.
                float CurveDestinationOffsetX = reader.ReadSingle();
                float CurveDestinationOffsetY = reader.ReadSingle();
				thisObj.CurveDestinationOffset = new Vector2(CurveDestinationOffsetX, CurveDestinationOffsetY);
				thisObj.CurveMovementSpeed = reader.ReadSingle();
				// Each curve is decoded by the content manager, mirroring its Save in Write, with
				// CurveX before CurveY.
				thisObj.CurveX = (Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
				thisObj.CurveY = (Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
				thisObj.Spell = reader.ReadString();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.Projectiles.StandaloneSpell thisObj = (Paris.Game.Actor.Projectiles.StandaloneSpell)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
				writer.Write(thisObj.CanMoveX);
				writer.Write(thisObj.CanMoveY);
				writer.Write(thisObj.CurveDestinationOffset.X);
				writer.Write(thisObj.CurveDestinationOffset.Y);
				writer.Write(thisObj.CurveMovementSpeed);
				BinaryContentManager.Singleton.Save(writer, thisObj.CurveX);
				BinaryContentManager.Singleton.Save(writer, thisObj.CurveY);
				// A null Spell is written as an empty string, so it reads back as empty rather
				// than null.
				writer.Write(thisObj.Spell == null ? "" : thisObj.Spell);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            ret.Add(typeof(StandaloneSpellReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
