// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.Engine.Cutscenes
{
    /// <summary>A named part of a cutscene: its actions, played in order.</summary>
    public class CutsceneChapter
    {
        public string Name;
        public List<CutsceneAction> Actions = new List<CutsceneAction>();
    }
}
