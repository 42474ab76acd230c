namespace Paris.Game.Menu
{
    using Game.System;
    using Game.Levels;
    using Paris.Engine.Menu;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Linq;
    using Engine;
    using Engine.Context;
    using Microsoft.Xna.Framework;

    internal class GameDebugLevelSelect : DebugLevelSelect
    {
        protected override void MenuActionX()
        {
            if (!CheatManager.Singleton.IsCheatDebugEnabled()) return;

            var levelItem = (LevelSelectionItem)_selection.SelectedItem;
            if (null != levelItem && levelItem.IsDirectory)
            {
                string newDir = "Stages";
                // Copy the browse stack so popping here leaves _currentDirStack intact. Copying a
                // stack reverses it: the copy's top entry is the root Stages folder, which is
                // dropped, and the remaining folders follow outermost first.
                Stack<string> currentDirStack = new Stack<string>(_currentDirStack);
                currentDirStack.Pop();

                // Stack.ToArray yields top first, so the loop walks it forwards to append the
                // outermost folder first.
                string[] currentDirArray = currentDirStack.ToArray();

                for (int i = 0; i < currentDirArray.Length; ++i)
                {
                    newDir = newDir + Path.DirectorySeparatorChar + currentDirArray[i];
                }

                bool success = true;

                StageManager.SetNextStageWithPath(newDir + Path.DirectorySeparatorChar + levelItem.Name);
                if (StageManager.Singleton.NextStage == null)
                {
                    // Second spelling joins the folder and the item name with no separator; it is
                    // tried only when the first yields no stage.
                    StageManager.SetNextStageWithPath(newDir + levelItem.Name);

                    if (StageManager.Singleton.NextStage == null)
                    {
                        success = false;
                    }
                }

                // The menu stays visible and the context is unchanged when neither path loads a
                // stage.
                if (success)
                {
                    Visible = false;
                    ContextManager.Singleton.SwitchToContext(typeof(Stage).AssemblyQualifiedName);
                }
            }
        }
    }
}
