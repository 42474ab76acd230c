// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Never ends: the cutscene waits here until it is skipped.</summary>
    public class BlockForeverCutsceneAction : CutsceneAction
    {
    }
}
