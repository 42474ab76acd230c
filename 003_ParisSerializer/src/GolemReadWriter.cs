/*
 * Serializes Golem actors by storing only StepPauseDuration after the EnemyReadWriter base data,
 * and only when ParisObject.SerializingScope is All_Properties or Only_Temp_Properties. Under
 * Only_Game_Properties the Golem adds nothing beyond the base data. Read and Write test the scope
 * separately, so both must run under the same scope for the stream to line up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris;
using Paris.Engine;
using static Paris.Engine.GameObjectAttributes;

namespace ParisSerializer
{
    public class GolemReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Golem";
        }

        public override int VERSION
        {
            get 
            { 
                return -1597484523; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                // A null obj is replaced with a new Golem, which goes back to the caller through
                // the ref parameter.
                obj = new Paris.Game.Actor.Golem();
            }
            base.Read(reader, ref obj);
            var golem = (Paris.Game.Actor.Golem) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                golem.StepPauseDuration = reader.ReadSingle();
            }

        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var golem = (Paris.Game.Actor.Golem) obj;
            if(ParisObject.SerializingScope == PropertyScope.All_Properties || ParisObject.SerializingScope == PropertyScope.Only_Temp_Properties)
            {
                writer.Write(golem.StepPauseDuration);
            }

        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified name to the base list.
                result.Add(typeof(GolemReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
