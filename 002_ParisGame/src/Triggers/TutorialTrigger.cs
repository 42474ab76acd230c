/*
 * Starts a tutorial when a living player enters the trigger zone. On first contact it plays a
 * start sound, sends the HUD a TutorialStart message that carries this trigger, and deactivates
 * itself so it fires only once. OnTutorialDone plays the success sound and records completion.
 * When a checkpoint is reset, the trigger is re-armed only if its tutorial was never completed.
 */
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Gameplay;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using System.ComponentModel;
using Paris.Engine.Messaging;
using Paris.Engine.Audio;
using Paris.Game.Data;
using Paris.Game.Actor.Objects;

namespace Paris.Game.Triggers
{
    public class TutorialTrigger : Trigger, ICheckpointedObject, IGameObject
    {
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID TutorialStartSound { get; set; } = new SoundID("");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID TutorialSuccessSound { get; set; } = new SoundID("TutorialSuccess");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Default)]
        [Category("Instance")]
        [Description("Tutorial type")]
        public TutorialType Tutorial { get; set; }

        public bool IsTutorialDone { get; set; } = false;

        public override void RenderEditor()
        {
            base.RenderEditor();
            Renderer.Singleton.DrawTextAligned(Renderer.Singleton.DebugFontID, ZoneAtWorldPos.Center.ToVector2(), "TUTORIAL: " + Tutorial.ToString(), Microsoft.Xna.Framework.Color.Yellow, Microsoft.Xna.Framework.Color.Black, Renderer.Alignment.Center);
        }
        public override bool OnCollision(RigidBody childBody, RigidBody otherBody)
        {
            Player playerActor = otherBody.Owner as Player;

            // Dead players and other bodies are ignored, and the Active check stops repeated
            // contacts from resending the message.
            if (playerActor != null && !playerActor.IsDead && Active)
            {
                AudioManager.Singleton.PlaySound(TutorialStartSound);
                // Passing this trigger in the message gives the receiver a reference it can later
                // use to call OnTutorialDone.
                SendMessage(Scene2d.Active.HUD, (int)GameMessageType.TutorialStart, new TutorialStartMessageInfo(Tutorial, this));
                Active = false;
            }
            // false is returned whether or not the tutorial was started.
            return false;
        }

        public void OnTutorialDone()
        {
            AudioManager.Singleton.PlaySound(TutorialSuccessSound);
            IsTutorialDone = true;
        }

        public void ResetCheckpoint()
        {
            // After a checkpoint reset, a finished tutorial stays inactive and an unfinished one
            // can fire again.
            Active = !IsTutorialDone;
        }

        public void ActivatedCheckpoint(Checkpoint checkpoint)
        {
        }

        public void DeactivatedCheckpoint(Checkpoint checkpoint)
        {
        }
    }
}
