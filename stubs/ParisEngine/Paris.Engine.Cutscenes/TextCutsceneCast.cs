// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Cutscenes
{
    /// <summary>A cast member showing a localised text.</summary>
    public class TextCutsceneCast : CutsceneCast
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private LocID _startText;

        public Renderer.Alignment Alignment;
        public bool DropShadow;
        public FontID Font = new FontID();
        public Color OutlineColor = Color.Black;
        public Color TextColor = Color.White;
        public LocID TextID = new LocID("");

        public override void Init()
        {
            base.Init();
            _startText = TextID;
        }

        public override void Reset()
        {
            base.Reset();
            TextID = _startText ?? TextID;
        }

        /// <summary>Shows another text.</summary>
        public void SetText(LocID text)
        {
            TextID = text;
            Log.Info("Cutscene text: {0}", text != null ? text.ID : "");
        }

        public override void Render(Vector2 cameraOffset)
        {
            if (Visible && TextID != null && !TextID.IsEmpty)
            {
                Renderer.Singleton.DrawTextAligned(Font.GetFontIndex(), Position - cameraOffset, TextID.GetString(), TextColor * Alpha, OutlineColor * Alpha, Alignment, Scale);
            }
        }
    }
}
