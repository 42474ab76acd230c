// Stand-in for the game's engine, which is not part of this code.
// The debug level select: browses the content's Stages folder. Accept opens a folder, Cancel goes
// up (and closes the menu at the top); the game's subclass loads the selected stage. A stage is an
// entry of its own, as a folder is (the game's X action loads a folder entry as a stage): its file
// and a folder of the same name are one entry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;

namespace Paris.Engine.Menu
{
    public class DebugLevelSelect : GameMenu
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private const string ROOT = "Stages";

        private bool _visible;

        protected SelectionMenuControl _selection = new SelectionMenuControl();

        /// <summary>The folders entered, the content's Stages folder at the bottom.</summary>
        protected Stack<string> _currentDirStack = new Stack<string>();

        public int HeadingFont;
        public int MainFont;

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                if (_visible)
                {
                    PlayerInfo host = PlayerManager.Singleton != null ? PlayerManager.Singleton.GetLocalHost() : null;
                    Controller = (host != null ? host.Controller as MenuController : null) ?? new MenuController();
                    if (_currentDirStack.Count == 0)
                        _currentDirStack.Push(ROOT);
                    List();
                }
                Log.Info("Debug level select {0}", _visible ? "shown" : "hidden");
            }
        }

        public override void Init()
        {
            _selection.Name = "DebugLevelSelection";
            _selection.Position2D = new Vector2(18f, 30f);
            _selection.Offset = new Vector2(0f, 12f);
            Add(_selection);
            Focus = _selection;
            base.Init();
        }

        public override void Tick(float deltaTime)
        {
            if (_visible)
                base.Tick(deltaTime);
        }

        public override void Render()
        {
            if (!_visible)
                return;
            Renderer.Singleton.DrawTextAligned(HeadingFont, new Vector2(18f, 12f), CurrentFolder, Color.White, Color.Black, Renderer.Alignment.Left, 1f, 0f);
            base.Render();
        }

        /// <summary>The folder shown, relative to the content folder.</summary>
        public string CurrentFolder
        {
            get
            {
                string[] folders = _currentDirStack.ToArray();
                Array.Reverse(folders);
                return string.Join(Path.DirectorySeparatorChar.ToString(), folders);
            }
        }

        protected override void Accept()
        {
            LevelSelectionItem item = _selection.SelectedItem as LevelSelectionItem;
            if (item == null || !item.IsDirectory || !Directory.Exists(Path.Combine(ContextManager.ContentFolder, CurrentFolder, item.Name)))
                return;
            _currentDirStack.Push(item.Name);
            List();
        }

        protected override void Cancel()
        {
            if (_currentDirStack.Count > 1)
            {
                _currentDirStack.Pop();
                List();
            }
            else
            {
                Visible = false;
            }
        }

        /// <summary>Fills the list with the folders, then the files, of the current folder, each by name.</summary>
        private void List()
        {
            _selection.Clear();
            string folder = Path.Combine(ContextManager.ContentFolder, CurrentFolder);
            if (Directory.Exists(folder))
            {
                foreach (string directory in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
                    AddItem(Path.GetFileName(directory), true);
                foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (!Directory.Exists(Path.ChangeExtension(file, null)))
                        AddItem(Path.GetFileNameWithoutExtension(file), true);
                }
            }
            _selection.ResetSelection();
            Log.Info("Debug level select: {0}, {1} entries", CurrentFolder, _selection.Items.Count);
        }

        private void AddItem(string name, bool isDirectory)
        {
            LevelSelectionItem item = new LevelSelectionItem(name, isDirectory);
            item.DebugLevelSelectFont = MainFont;
            _selection.Add(item);
        }
    }
}
