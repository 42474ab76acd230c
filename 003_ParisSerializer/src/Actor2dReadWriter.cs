using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Data;

#if !EDITOR
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endif

namespace ParisSerializer
{
    public class Actor2dReadWriter : AnimatedGameObjectReadWriter
    {
        #region Properties and Fields

        public override string LinkedClass()
        {
            return ("Paris.Engine.Actor2d");
        }

        public override int VERSION
        {
            get { return -987496006; }
        }

        #endregion

        #region Reads/Writes
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null) obj = new Actor2d();
            base.Read(reader, ref obj);
            Actor2d real = (Actor2d)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Network)
            {
                  var _local0 = reader.ReadInt32();
                  var _local1 = reader.ReadInt32();
                  var _local2 = reader.ReadInt32();
                  var _local3 = reader.ReadInt32();
                  real.CollisionBox = new Microsoft.Xna.Framework.Rectangle(_local0, _local1, _local2, _local3);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            Actor2d real = (Actor2d)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Network)
            {
                  writer.Write(real.CollisionBox.X);
                  writer.Write(real.CollisionBox.Y);
                  writer.Write(real.CollisionBox.Width);
                  writer.Write(real.CollisionBox.Height);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> depends = base.GetDependencies(obj);
            depends.Add(typeof(Actor2dReadWriter).AssemblyQualifiedName);

            return depends;
        }
        #endregion
    }
}
