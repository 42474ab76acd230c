/*
 * Restores an animated object from a recorded stream: position, visibility, then the animator's
 * packet, in that fixed order.
 */
using Paris.Engine.Graphics.Animations;
using Paris.Engine.GameObject;
using Paris.Engine.System.Helper;
using System.IO;

namespace Paris.Game.Actor
{
    public class AnimatedRecordedObject : AnimatedGameObject
    {
        public AnimatedRecordedObject()
        {
        }

        /// <summary>
        /// The version argument is not read here; being virtual, subclasses can override the read.
        /// </summary>
        public virtual void ReadRecorder(int version, BinaryReader reader)
        {
            this.Position2D = Helpers.ReadVector2(reader);
            this.MasterVisibility = reader.ReadBoolean();
            this.Animator.ReadPacket(reader);
        }
    }
}
