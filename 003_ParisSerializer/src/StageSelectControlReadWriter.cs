/*
 * Serializes a Paris.Game.Menu.Control.StageSelectControl on top of
 * AnimatedObjectControlReadWriter, adding an inverted-tower flag and a stage ID after the
 * inherited fields. Both are handled only when ParisObject.SerializingScope is SerializeAll or
 * LevelData. Read and Write test that same condition, so the stream stays aligned only if both run
 * under the same scope.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class StageSelectControlReadWriter : AnimatedObjectControlReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Menu.Control.StageSelectControl"; }

        public override int VERSION { get { return 361135164; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // A new control is created only when the caller supplies none; otherwise the given
                // object is filled in place.
                obj = new Paris.Game.Menu.Control.StageSelectControl();
            }
            base.Read(reader, ref obj);
            Paris.Game.Menu.Control.StageSelectControl casted = ((Paris.Game.Menu.Control.StageSelectControl)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelData)))
            {
                // The flag takes one byte and is followed by the StageID as encoded by
                // BinaryContentManager, in the order Write stores them.
                casted.IsInvertedTower = reader.ReadBoolean();
                casted.Stage = ((Paris.Game.System.StageID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));   
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Menu.Control.StageSelectControl casted = ((Paris.Game.Menu.Control.StageSelectControl)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelData)))
            {
                writer.Write(casted.IsInvertedTower);
                // The stage is saved through BinaryContentManager, matching the Read call that
                // decodes it last in Read.
                Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.Stage, null);
            }
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(StageSelectControlReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
