/*
 * Serializes an Eyeball actor using only the enemy serializer's fields. Read supplies an Eyeball
 * instance, Write passes straight through, and GetDependencies adds this writer's name.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.Eyeball

    public class EyeballReadWriter : EnemyReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.Eyeball";
        }

        public override Int32 VERSION
        {
            get { return 122685917; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            if (obj == null)
            {
                // Created here so the enemy and character serializers fill an Eyeball, which the
                // cast below expects.
                obj = new Paris.Game.Actor.Eyeball();
            }
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Eyeball objAsT = (Paris.Game.Actor.Eyeball)obj;

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Eyeball objAsT = (Paris.Game.Actor.Eyeball)obj;

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.Eyeball objAsT = (Paris.Game.Actor.Eyeball)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Appended last, after all base dependencies.
            ret.Add(typeof(EyeballReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
