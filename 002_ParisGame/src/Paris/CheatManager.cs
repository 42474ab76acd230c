using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Controller;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu.Control;
using Paris.Engine.Messaging;
using Paris.Engine.System;

namespace Paris
{
    /// <summary>
    /// The debug cheat registry and its menu: one value per cheat of <see cref="GameCheats"/> (0 is off),
    /// shown as a list whose Accept steps the selected cheat to its next value. Only available when
    /// <see cref="DebugEnabled"/> is set.
    /// </summary>
    public class CheatManager : GameMenu
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
        private static CheatManager _singleton;

        private readonly Dictionary<int, int> _values = new Dictionary<int, int>();
        private readonly SelectionMenuControl _selection = new SelectionMenuControl();
        private bool _visible;
        private bool _initialized;

        /// <summary>Turns the debug cheats on (the engine's debug switch, +paris_debug; off for players).</summary>
        public static bool DebugEnabled
        {
            get { return ParisGameHost.DebugEnabled; }
            set { ParisGameHost.DebugEnabled = value; }
        }

        public static CheatManager Singleton
        {
            get { return _singleton ?? new CheatManager(); }
        }

        public int CheatMenuHeadingFont { get; set; }
        public int CheatMenuMainFont { get; set; }

        /// <summary>The last one made (from content or on first use) is the registry.</summary>
        public CheatManager()
        {
            _singleton = this;
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value && !_initialized)
                {
                    Init();
                }
                if (value && !_visible)
                {
                    Controller = PlayerManager.Singleton.GetLocalHost()?.Controller as MenuController;
                    Refresh();
                }
                if (_visible != (value && DebugEnabled))
                {
                    _log.Info("Cheat menu {0}", value && DebugEnabled ? "shown" : "hidden");
                }
                _visible = value && DebugEnabled;
            }
        }

        public bool IsCheatDebugEnabled()
        {
            return DebugEnabled;
        }

        public bool IsActive(int id)
        {
            return GetValue(id) != 0;
        }

        public int GetValue(int id)
        {
            int value;
            return _values.TryGetValue(id, out value) ? value : 0;
        }

        public void SetValue(int id, int value)
        {
            if (GetValue(id) == value)
            {
                return;
            }
            _values[id] = value;
            _log.Info("Cheat {0} = {1}", Enum.IsDefined(typeof(GameCheats), id) ? ((GameCheats)id).ToString() : id.ToString(), value);
            MessageSystem.Singleton.SendMessage(null, (int)GameMessageType.CheatChanged, new CheatMessageExtraInfo(id, value), false, false);
            if (_visible)
            {
                Refresh();
            }
        }

        /// <summary>Steps the cheat to its next value (back to 0 after its highest) and selects it in the menu.</summary>
        public void Select(int id)
        {
            _selection.Selection = Array.IndexOf(Enum.GetValues(typeof(GameCheats)), (GameCheats)id);
            SetValue(id, (GetValue(id) + 1) % (GetMaxValue(id) + 1));
        }

        /// <summary>
        /// Highest value of a cheat: the forced burden levels, three speed steps, InvisibleMode up to 2
        /// (the HUD hides at 2), else on/off.
        /// </summary>
        private static int GetMaxValue(int id)
        {
            switch ((GameCheats)id)
            {
                case GameCheats.PlayerSpiritBurden: return (int)PlayerSpiritBurdenCheatValues.ForceHigh;
                case GameCheats.PlayerSpeedUp: return 3;
                case GameCheats.InvisibleMode: return 2;
                default: return 1;
            }
        }

        public override void Init()
        {
            _initialized = true;
            _selection.Position2D = new Vector2(18, 30);
            _selection.Offset = new Vector2(0, 10);
            _selection.MaxShownItems = 20;
            Add(_selection);
            Focus = _selection;
            base.Init();
            Refresh();
        }

        public override void Tick(float deltaTime)
        {
            if (_visible)
            {
                base.Tick(deltaTime);
            }
        }

        public override void Render()
        {
            if (_visible)
            {
                base.Render();
            }
        }

        protected override void Cancel()
        {
            base.Cancel();
            Visible = false;
        }

        /// <summary>One line per cheat: its name and value.</summary>
        private void Refresh()
        {
            int selection = _selection.Selection;
            _selection.Clear();
            foreach (GameCheats cheat in Enum.GetValues(typeof(GameCheats)))
            {
                int id = (int)cheat;
                TextSelectionItem item = new TextSelectionItem(cheat + ": " + GetValue(id), new FontID(), Color.Yellow, Color.White, Color.Gray);
                item.Tag = id;
                item.SelectCallback = s => Select((int)s.Tag);
                _selection.Add(item);
            }
            if (_selection.Items.Count > 0)
            {
                _selection.Selection = Math.Clamp(selection, 0, _selection.Items.Count - 1);
            }
        }
    }
}
