/*
 * Plays back a recorded actor as a ghost that is drawn only while the level it was recorded in
 * matches the active scene's playfield path. Init turns off audio messages, Reset switches to a
 * texture ending in "Contrast", and ReadRecorder reads an optional level path before the base
 * packet data.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Recorder;
using System.IO;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Fantasma em tempo de reprodução: só é renderizado quando está no nível atual.
    /// </summary>
    public class Ghost : AnimatedRecordedObject
    {
        public string CurrentLevelPath { get; set; } = "";
        protected bool InCurrentLevel => CurrentLevelPath == Scene2d.Active.PlayfieldPath;

        protected virtual void RemoveAudioMessage()
        {
            if (Animator.AnimationData == null)
                return;

            Animator.AudioMessageEnabled = false;
        }

        public override void Init()
        {
            base.Init();
            RemoveAudioMessage();
        }

        public override void Reset()
        {
            base.Reset();

            // Scans every texture name, so when several end in "Contrast" the last one wins; with
            // none, the ID stays as base.Reset left it.
            for (int i = 0; i < Animator.AnimationData.TextureFilenames.Count; i++)
            {
                if (Animator.AnimationData.TextureFilenames[i].EndsWith("Contrast"))
                {
                    Animator.CurrentAnimationTextureID = i;
                }
            }
        }

        public override void ReadRecorder(int version, BinaryReader reader)
        {
            // A flag byte tells whether a level path follows, and it must be consumed before
            // base.ReadRecorder so the stream stays aligned.
            if (reader.ReadBoolean())
            {
                CurrentLevelPath = reader.ReadString();
                if (!InCurrentLevel)
                {
                    RecorderManager.Singleton.NotifyGhostInDifferentLevel();
                }
            }

            base.ReadRecorder(version, reader);
        }

        public override void Render()
        {
            if (!InCurrentLevel)
                return;

            base.Render();
        }
    }
}
