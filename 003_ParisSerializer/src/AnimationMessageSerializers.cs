/*
 * Binary read/write handlers for animation message objects: one for the base message type and two
 * subclasses that each add a single string after the inherited fields. Every Read and Write calls
 * its base first. The stream therefore holds the fields of the whole base chain, then the
 * subclass's own field, and both directions must keep that order. GetDependencies builds a list of
 * assembly-qualified handler names, with each level adding its own name to the list its parent
 * returns.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

using Paris.Engine;

namespace ParisSerializer
{
    public class AnimationMessageReadWriter : BinaryReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.AnimationMessage";
        }

        public override int VERSION
        {
            get { return -477580579; }
        }

        /// <summary>
        /// Reads nothing beyond the base, so for this type the stream layout is exactly what
        /// BinaryReadWriter produces. Unlike the subclasses, it does not create obj when obj is
        /// null. The subclasses create their own instance before they call here.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            base.Read(reader, ref obj);
            AnimationMessage message = (AnimationMessage)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            AnimationMessage message = (AnimationMessage)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            // Each override appends after the base list, so a subclass's list ends with the names
            // of every handler above it, in base-to-derived order.
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(AnimationMessageReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }

    public class AnimationStringMessageReadWriter : AnimationMessageReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.AnimationStringMessage";
        }

        public override int VERSION
        {
            get { return -1279679054; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The instance is created before the base chain runs. That way the inherited fields
            // and Data are all filled into one AnimationStringMessage.
            if (obj == null)
            {
                obj = new AnimationStringMessage();
            }

            base.Read(reader, ref obj);
            AnimationStringMessage message = (AnimationStringMessage)obj;

            message.Data = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            AnimationStringMessage message = (AnimationStringMessage)obj;

            // A null Data is written as an empty string, so after a round trip it reads back as ""
            // rather than null.
            writer.Write(message.Data == null ? "" : message.Data);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(AnimationStringMessageReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }

    public class AnimationAudioMessageReadWriter : AnimationMessageReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.AnimationAudioMessage";
        }

        public override int VERSION
        {
            get { return 500738119; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // Created before base.Read so that every level of the chain fills the same
            // AnimationAudioMessage.
            if (obj == null)
            {
                obj = new AnimationAudioMessage();
            }

            base.Read(reader, ref obj);
            AnimationAudioMessage message = (AnimationAudioMessage)obj;

            message.SoundFilename = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            AnimationAudioMessage message = (AnimationAudioMessage)obj;

            // A null SoundFilename is saved as "", so null does not survive a round trip.
            writer.Write(message.SoundFilename == null ? "" : message.SoundFilename);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(AnimationAudioMessageReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }
}
