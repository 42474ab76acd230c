/*
 * Shows a full-screen debug menu that lists saved recordings and starts playback of the chosen
 * one. Making the menu visible resets the cursor, takes the local host's menu controller and
 * rebuilds the list from every folder under Recordings that holds the recorder's file. Tick and
 * Render do nothing while the menu is hidden. Accept reads a stage name out of the selected
 * folder's name, points the recorder at that folder's file, sets the game mode and switches to the
 * stage context. Cancel only raises a flag, and the next Render hides the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;

using Paris.Engine;
using Paris.Engine.Controller;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.Engine.Context;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;

namespace Paris.Game.Recorder
{
    public class DebugRecSelect : GameMenu
    {
        /// <summary>
        /// Logs when the browser is shown or hidden, how many recordings were listed and which one
        /// is played back.
        /// </summary>
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        #region Constants
        private const string CONTENT_FOLDER = "Content";
        private const string REC_PATH = "Recordings";
        #endregion
        #region Fields
        private bool _visible;
        /// <summary>
        /// Set by Cancel and cleared by Render, which hides the menu at the start of the next frame
        /// it draws.
        /// </summary>
        private bool _willclose;
        private string _rootPath;
        private SelectionMenuControl _selection = new SelectionMenuControl();
        /// <summary>
        /// Created on first access through Singleton; each list item reads its font from this
        /// instance while rendering.
        /// </summary>
        private static DebugRecSelect singleton;
        #endregion
        #region Properties
        public static DebugRecSelect Singleton
        {
            get
            {
                if (singleton == null)
                    singleton = new DebugRecSelect();
                return singleton;
            }
        }

        /// <summary>
        /// Font ID for the title; Init sets it to the renderer's debug font.
        /// </summary>
        public int HeadingFont { get; set; }

        /// <summary>
        /// Font ID used by every list item; Init sets it to 0.
        /// </summary>
        public int MainFont { get; set; }

        public bool Visible
        {
            get => _visible;

            private set
            {
                var previous = _visible;
                _visible = value;
                // Only a change from hidden to shown does this setup, so setting true again while
                // already visible does not rebuild the list or move the cursor.
                if (_visible && _visible != previous)
                {
                    _selection.ResetSelection();
                    // Null when there is no local host or its controller is not a MenuController.
                    Controller = PlayerManager.Singleton.GetLocalHost()?.Controller as MenuController;
                    BuildTree();
                }
                // Logs on both kinds of change, but not when the value stays the same.
                if (_visible != previous)
                {
                    _log.Info("Recording browser {0}", _visible ? "shown" : "hidden");
                }
            }
        }
        #endregion

        public override void Init()
        {
            HeadingFont = Renderer.Singleton.DebugFontID;
            MainFont = 0;

            Focus = _selection;

            _selection.Position2D = new Vector2
            {
                X = 18,
                Y = 50
            };

            _selection.Offset = new Vector2
            {
                X = 0,
                Y = 12
            };

            // Number of rows that fit below the list's top edge, rounded up. For example, with a
            // height of 240: (240 - 50 + 12 - 1) / 12 = 201 / 12 = 16 rows, so a last row that
            // only partly fits still counts.
            _selection.MaxShownItems = ((int)EngineSettings.Singleton.GameResolution.Y - (int)_selection.Position2D.Y + (int)_selection.Offset.Y - 1) / (int)_selection.Offset.Y;

            Add(_selection);

            base.Init();
        }

        public void AddRec(string name, bool isDirectory)
        {
            // Each call adds one row, and positions are recomputed straight away.
            _selection.Items.Add(new RecSelectionItem(name, isDirectory));
            _selection.RefreshPositioning();
        }

        /// <summary>
        /// When hidden, nothing is done here; the list is rebuilt anyway the next time Visible
        /// becomes true.
        /// </summary>
        public void Refresh()
        {
            if (Visible)
                BuildTree();
        }

        /// <summary>
        /// Input is only handled while the menu is shown.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            if (Visible)
                base.Tick(deltaTime);
        }
        
        public override void Render()
        {
            if (_willclose)
            {
                _willclose = false;
                Visible = false;
            }

            if (!Visible)
                return;

            // Dims the whole screen with black at alpha 192 before the list is drawn.
            Renderer.Singleton.DrawBox(
                new Rectangle(
                    0,
                    0,
                    (int)EngineSettings.Singleton.GameResolution.X,
                    (int)EngineSettings.Singleton.GameResolution.Y
                    ),
                new Color(
                    0x00,
                    0x00,
                    0x00,
                    192
                    ),
                0f
                );

            // scrollbar
            if (_selection.Items.Count > 0 && _selection.Items.Count > _selection.MaxShownItems)
            {
                // The track spans every visible row. The thumb's height and position are scaled by
                // the share of items that are shown. For example, with 16 rows of 12 px and 40
                // items: track 192, thumb 16 * 192 / 40 = 76 (integer division), and with
                // BasePosition 10 the thumb starts 10 * 192 / 40 = 48 px below the track top. The
                // bar is drawn only when there are more items than rows, which also keeps Count
                // above zero for these divisions.
                var maxHeight = _selection.MaxShownItems * (int)_selection.Offset.Y;
                var baseY = (int)_selection.Position.Y - 11;
                var scrollHeight = (_selection.MaxShownItems * maxHeight) / _selection.Items.Count;
                var scrollPos = baseY + ((_selection.BasePosition * maxHeight) / _selection.Items.Count);

                Renderer.Singleton.DrawRectangle(
                    new Rectangle(
                        (int)EngineSettings.Singleton.GameResolution.X - 12,
                        baseY + 1,
                        6,
                        maxHeight
                    ),
                    Color.Black,
                    0f
                );

                Renderer.Singleton.DrawBox(
                    new Rectangle(
                        (int)EngineSettings.Singleton.GameResolution.X - 12,
                        scrollPos,
                        6,
                        scrollHeight
                    ),
                    new Color(
                        0xD8,
                        0x6D,
                        0x7D
                    ),
                    0f
                );

                Renderer.Singleton.DrawRectangle(
                    new Rectangle(
                        (int)EngineSettings.Singleton.GameResolution.X - 12,
                        scrollPos,
                        6,
                        scrollHeight + 1
                    ),
                    new Color(
                        0xFF,
                        0xC7,
                        0xD7
                    ),
                    0f
                );

                Renderer.Singleton.DrawRectangle(
                    new Rectangle(
                        (int)EngineSettings.Singleton.GameResolution.X - 12,
                        baseY,
                        6,
                        maxHeight
                    ),
                    new Color(
                        0xFF,
                        0xC7,
                        0xD7
                    ),
                    0f
                );
            }

            // The title is drawn twice: first in black 2 px lower, then in colour on top, which
            // gives it a drop shadow.
            Renderer.Singleton.DrawText(
                HeadingFont,
                new Vector2(
                    18,
                    22
                    ),
                "Playback Record Select Menu",
                Color.Black,
                Color.Transparent
                );

            Renderer.Singleton.DrawText(
                HeadingFont,
                new Vector2(
                    18,
                    20
                    ),
                "Playback Record Select Menu",
                new Color(
                    0xF0,
                    0xD1,
                    0x88
                    ),
                Color.Transparent
                );

            base.Render();
        }

        /// <summary>Plays the selected recording back in its stage (the last part of its folder's name).</summary>
        protected override void Accept()
        {
            base.Accept();
            RecSelectionItem item = _selection.SelectedItem as RecSelectionItem;
            // The name is split on underscores into at most four parts, so the fourth part keeps
            // any further underscores. For example, "a_b_c_stage_x" gives the stage name
            // "stage_x". A missing item or a name with fewer than four parts leaves the stage
            // null.
            string[] parts = item != null ? item.Name.Split(new[] { '_' }, 4) : new string[0];
            StageInfo stage = parts.Length == 4 ? StageManager.Singleton.GetStageByName(parts[3]) : null;
            // An unknown stage name or an unreadable folder name starts no playback; only
            // base.Accept has run.
            if (stage == null)
            {
                return;
            }
            // The recording is a speedrun's (or a challenge's) of that stage: the stage is run in its mode and the
            // recorder plays the recording back by itself when the run starts.
            RecorderManager.Singleton.Reset();
            // The path is built from the working directory, Recordings, the folder's relative name
            // and the recorder's file name. The recorder is reset first, and the path is set after
            // that.
            RecorderManager.Singleton.ReplayRecording = Path.Combine(Environment.CurrentDirectory, REC_PATH, item.Name, RecorderManager.RECORDING_FILE);
            // The stage's SpeedrunIsChallenge flag picks Challenge over Speedrun.
            GameInfo.Singleton.CurrentGameMode = stage.SpeedrunIsChallenge ? GameMode.Challenge : GameMode.Speedrun;
            _log.Info("Playing back {0}", item.Name);
            // The menu is hidden before the stage path is set and the context switch is made.
            Visible = false;
            StageManager.SetNextStageWithPath(stage.Path);
            ContextManager.Singleton.SwitchToContext(typeof(Stage).AssemblyQualifiedName);
        }

        protected override void Cancel()
        {
            base.Cancel();
            // Hiding is left to the next Render.
            _willclose = true;
        }
        
        private void BuildShareFile()
        {
            // This is a direct cast, so a selected item of another type throws instead of being
            // skipped. Only directory items get a share file.
            RecSelectionItem item = (RecSelectionItem)_selection.SelectedItem;

            if (item != null &&
                item.IsDirectory)
            {
                var dir = Path.Combine(Environment.CurrentDirectory, REC_PATH, item.Name);
                var files = new List<string>(Directory.EnumerateFiles(dir, "*.json", SearchOption.AllDirectories));

                CreateZipFile(Path.Combine(dir, "share.zip"), files);
            }
        }

        public byte[] BuildShareFile(string name)
        {
            // Returns null when no folder of that name exists under Recordings. Otherwise every
            // .json file below it, at any depth, is gathered and handed to CreateZipFile with an
            // in-memory stream, and the stream's bytes are returned.
            string dir = Path.Combine(Environment.CurrentDirectory, REC_PATH, name);

            if (!Directory.Exists(dir))
            {
                return null;
            }

            var files = new List<string>(Directory.EnumerateFiles(dir, "*.json", SearchOption.AllDirectories));
            dir = Path.Combine(Environment.CurrentDirectory, REC_PATH);

            MemoryStream memStream = new MemoryStream();
            
            CreateZipFile(memStream, files);

            return memStream.ToArray();
        }
        

        private void BuildTree()
        {
            // This empties the list and moves the cursor back to the first row. Entries are added
            // afterwards through AddRec: one per saved recording, named by its folder under Recordings
            // ("<date>_<time>_<duration>_<context>", the context a stage ID that may hold a folder).
            _selection.Items.Clear();
            // The list is rebuilt from disk every time the menu is shown or refreshed while
            // visible. When the Recordings folder is missing, the list stays empty.
            _selection.Selection = 0;
            string root = Path.Combine(Environment.CurrentDirectory, REC_PATH);
            if (Directory.Exists(root))
            {
                // The search is recursive and looks for the recorder's fixed file name, so each
                // folder that holds that file gives exactly one row. That row is named by the
                // folder's path relative to Recordings.
                foreach (string file in Directory.GetFiles(root, RecorderManager.RECORDING_FILE, SearchOption.AllDirectories))
                {
                    AddRec(Path.GetRelativePath(root, Path.GetDirectoryName(file)), true);
                }
            }
            _log.Info("Recordings listed: {0}", _selection.Items.Count);
            // The cursor is reset again after the rows are added, so the view starts at the top of
            // the new list.
            _selection.ResetSelection();
        }

        #region Public
        public bool CreateZipFile(string filename, IList<string> files)
        {
            return false;
        }
        public bool CreateZipFile(Stream buffer, IList<string> files)
        {
            return false;
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// A row in the list. Name is the folder path relative to Recordings, and Accept parses it
        /// for the stage. Rows made by BuildTree always have IsDirectory set to true.
        /// </summary>
        internal class RecSelectionItem : SelectionItem
        {
            #region Properties
            public string Name { get; private set; }

            public bool IsDirectory { get; private set; }
            #endregion

            public RecSelectionItem(string name, bool isDirectory)
            {
                Name = name;
                IsDirectory = isDirectory;
            }

            /// <summary>
            /// Returns just the folder name, with no other details.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }

            public override void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
            {
                base.Render(pos, selected, centered, renderPriority);

                var renderer = Renderer.Singleton;
                // A selected row is drawn in the highlight colour and shifted 4 px to the left.
                var textColor = selected ? new Color(216, 109, 125) : new Color(206, 203, 191);
                var offset = selected ? pos - Vector2.UnitX * 4 : pos;
                var text = Name;

                // Black text drawn 1 px lower gives a shadow under the coloured text drawn next.
                // Both use the singleton's MainFont and this item's own Position2D plus the given
                // offset.
                renderer.DrawTextAligned(
                    DebugRecSelect.Singleton.MainFont,
                    Position2D + offset + Vector2.UnitY,
                    text,
                    Color.Black,
                    Color.Transparent,
                    Renderer.Alignment.Left,
                    1,
                    renderPriority
                    );

                renderer.DrawTextAligned(
                    DebugRecSelect.Singleton.MainFont,
                    Position2D + offset,
                    text,
                    textColor,
                    Color.Transparent,
                    Renderer.Alignment.Left,
                    1,
                    renderPriority
                    );
            }
        }
        #endregion
    }
}
