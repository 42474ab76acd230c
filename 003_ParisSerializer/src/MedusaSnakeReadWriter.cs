/*
 * Serializes a MedusaSnake. EnemyReadWriter handles the inherited enemy data, and then in Quest or
 * Game scope a single float, StartingSpeedY, follows. The extra payload is therefore 4 bytes in
 * those scopes and nothing otherwise, and Read and Write must agree on the scope for the stream to
 * stay aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;
using Microsoft.Xna.Framework;
using Paris.Game.Actor;
using Paris.Game.System;
using Paris.Game.Effects;

namespace ParisSerializer
{
    public class MedusaSnakeReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
		{
            return "Paris.Game.Actor.MedusaSnake";
        }

        public override int VERSION
		{
            get { return 311258173; }
        }

        /// <summary>
        /// When obj is null, a new MedusaSnake is created before the base class fills it. Passing
        /// an existing instance fills that one in place.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new MedusaSnake();
            }

            base.Read(reader, ref obj);
            MedusaSnake _Actor = (MedusaSnake)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // StartingSpeedY
                _Actor.StartingSpeedY = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            MedusaSnake _MedusaSnake = (MedusaSnake)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // StartingSpeedY
                writer.Write(_MedusaSnake.StartingSpeedY);
            }
        }
		
		public override List<String> GetDependencies(object obj)
		{
            List<String> list = base.GetDependencies(obj);
            list.Add(typeof(MedusaSnakeReadWriter).AssemblyQualifiedName);
            return list;
		}

    }
}
