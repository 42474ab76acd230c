// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Cutscenes
{
    /// <summary>A dialog box whose text appears letter by letter at TextSpeed letters a second.</summary>
    public class DialogCutsceneCast : CutsceneCast
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private string _text = "";
        private float _shown;

        public Vector2 BoxSize;
        public string BoxTexturePath;
        public bool CenterText;
        public Color DropShadowColor = Color.Black;
        public Vector2 DropShadowOffset;
        public bool IsInteractive;
        public Vector2 LineOffset;
        public string MoreArrowPath;
        public Color TextColor = Color.White;
        public FontID TextFont = new FontID();
        public Vector2 TextOffset;
        public SoundID TextSound = new SoundID();
        public bool TextSoundEnabled;
        public float TextSpeed = 30f;

        /// <summary>The part of the text shown so far.</summary>
        public string ShownText
        {
            get { return _text.Substring(0, Math.Min(_text.Length, (int)_shown)); }
        }

        public bool TextComplete
        {
            get { return _shown >= _text.Length; }
        }

        public void SetText(LocID text, SoundID sound, bool soundEnabled)
        {
            _text = text != null ? text.GetString() ?? "" : "";
            _shown = TextSpeed > 0f ? 0f : _text.Length;
            Log.Info("Cutscene dialog: {0}", text != null ? text.ID : "");
            if (soundEnabled && AudioManager.Singleton != null)
            {
                AudioManager.Singleton.PlaySound(sound != null && !sound.IsEmpty ? sound : TextSound);
            }
        }

        public override void Reset()
        {
            base.Reset();
            _text = "";
            _shown = 0f;
        }

        public override void Tick(float deltaTime)
        {
            if (!TextComplete)
            {
                _shown += TextSpeed * deltaTime;
            }
        }
    }
}
