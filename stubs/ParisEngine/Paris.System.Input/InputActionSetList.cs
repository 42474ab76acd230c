// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.System.Input
{
    /// <summary>The content listing the input action sets (EngineSettings.ActionSets points at it).</summary>
    public class InputActionSetList
    {
        public List<InputActionSetListItem> Items = new List<InputActionSetListItem>();
    }
}
