// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Font;

namespace Paris.Engine.Cutscenes
{
    /// <summary>The credits: a list of lines moved (by the cutscene's actions) from Position towards LastPosition.</summary>
    public class CreditsCutsceneCast : CutsceneCast
    {
        public FontID Font = new FontID();
        public Vector2 LastPosition;
    }
}
