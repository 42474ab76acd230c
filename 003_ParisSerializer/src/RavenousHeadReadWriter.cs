/*
 * Reads and writes a RavenousHead using only the EnemyReadWriter layout, since it adds no fields
 * of its own.
 */
namespace ParisSerializer
{
    using Paris.Engine;
    using Paris.Game.Actor;
    using System.Collections.Generic;
    using System.IO;

    public class RavenousHeadReadWriter : EnemyReadWriter
    {
        public override int VERSION
        {
            get
            {
                return -940635760;
            }
        }

        /// <summary>
        /// Creates a RavenousHead when obj is null so that base.Read fills the inherited fields on
        /// that type; nothing further is read.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new RavenousHead();
            }
            base.Read(reader, ref obj);
            RavenousHead head = (RavenousHead)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            RavenousHead head = (RavenousHead)obj;
        }

        /// <summary>
        /// Adds this read-writer's assembly-qualified name to the base dependency list.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(RavenousHeadReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

        public override string LinkedClass()
        {
            return "Paris.Game.Actor.RavenousHead";
        }
    }
}
