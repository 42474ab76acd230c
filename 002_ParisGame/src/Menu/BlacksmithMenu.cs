/*
 * Runs the blacksmith screen, where the player picks one of eight custom weapon slots, paints the
 * weapon on a 16 by 48 pixel canvas, spends a 50 point budget on its stats and submits it as
 * user-generated content. A state machine drives the flow: LoadUGCWeapons fetches items,
 * CreationSelection lists them, Paint edits pixels and pivot, SetStats steps through the stat
 * controls, then ReadyToSubmit and Submitting send the item and go back to loading. Canvas
 * strokes, point changes and pivot moves all write into the shared _weaponInfo and then recompute
 * the points left, which decides whether A may advance past the last stat. Popups park the machine
 * in WaitForPopup until their callbacks choose the next state.
 */
namespace Paris.Game.Menu
{
    using Paris.Game.HUD;
    using global::System;
    using global::System.Collections.Generic;
    using global::Paris.Engine;
    using global::Paris.Engine.Context;
    using Paris.Engine.Audio;
    using Paris.Engine.Controller;
    using Paris.Engine.Graphics;
    using Paris.Engine.Graphics.Animations;
    using Paris.Engine.Graphics.Font;
    using Paris.Engine.Menu;
    using Paris.Engine.Menu.Control;
    using Paris.Engine.System;
    using Paris.Engine.System.Localisation;
    using Paris.Engine.System.Popup;
    using Paris.Engine.System.UGC;
    using Paris.Game.Actor;
    using Paris.Game.Combat;
    using Paris.Game.Data;
    using Paris.Game.Menu.Control;
    using Paris.Game.System;
    using Paris.Game.System.Weapons;
    using Paris.System;
    using Paris.System.FSM;
    using Paris.System.Input;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Every layout control is fetched by name in Init and cast directly. A control of the wrong
    /// type throws on the cast, and a missing one leaves a null that fails the first time it is
    /// used.
    /// </summary>
    public class BlacksmithMenu : MenuBase
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Loaded and placed in Init, reset in Reset with the edited weapon attached, ticked every
        /// frame and drawn only while the forge group is visible.
        /// </summary>
        public Paladin _paladin;

        /// <summary>
        /// The single weapon being edited, reused for every slot. Accept either clears it through
        /// SetWeaponDefaults or copies a cached item into it, and _weapon wraps this same instance
        /// for the paladin preview.
        /// </summary>
        private CustomWeaponInfo _weaponInfo = new CustomWeaponInfo();
        private Weapon _weapon;
        /// <summary>
        /// Number of rows in the creation list. Fetched items fill the first rows and empty
        /// placeholders fill the rest, so when eight or more items are fetched no placeholder is
        /// added.
        /// </summary>
        private const int MAX_WEAPONS = 8;
        /// <summary>
        /// Label for empty rows; a deleted row is switched back to it in place.
        /// </summary>
        private static readonly LocID EMPTY_WEAPON_ID = new LocID("emptyWeaponID");
        private MenuTextControl _ugcWeaponLoading;
        private SelectionMenuControl _creationSelection;

        private GroupControl _forgeGroup;
        private GroupControl _creationGroup;
        private MenuTextControl _creationName;
        private FloatTextControl _creationDamage;
        private FloatTextControl _creationDurability;
        private MenuTextControl _creationSpell;
        private WeaponRendererControl _creationWeaponRenderer;

        private PaintCanvasControl _weaponCanvas;
        private ColoredBoxControl _verticalLine;
        private ColoredBoxControl _horizontalLine;
        private ColoredBoxControl _pivot;
        private SelectionMenuControl _weaponPalette;
        private FloatTextControl _pointsLeft;

        /// <summary>
        /// Order matches STATS_CONTROLS, so a value indexes _weaponStatsControls directly:
        /// WeaponType (5) is the one row that receives no focus, and Spell (6) is the last row,
        /// where the budget gates A.
        /// </summary>
        private enum WeaponOptions
        {
            Name,
            Damage,
            Speed,
            ThrowDamage,
            Durability,
            WeaponType,
            Spell
        }

        /// <summary>
        /// Each value is passed to the FSM as a byte and is compared against CurrentState and
        /// PreviousState.
        /// </summary>
        private enum States
        {
            CreationSelection,
            Paint,
            SetStats,
            ReadyToSubmit,
            Submitting,
            LoadUGCWeapons,
            WaitForPopup,
        }

        /// <summary>
        /// Layout names of the controls walked in SetStats. The order here is the editing order and
        /// must stay aligned with WeaponOptions.
        /// </summary>
        static readonly string[] STATS_CONTROLS = new [] { "WeaponName", "DamagePoints", "SpeedPoints", "ThrowDamagePoints", "DurabilityPoints", "WeaponType", "SpellPoints" };

        /// <summary>
        /// Accumulates time for the loading dots. It is never reset, so leftover time carries into
        /// the next load.
        /// </summary>
        private float _localTimer = 0;
        private List<MenuObject> _weaponStatsControls = new List<MenuObject>();
        /// <summary>
        /// Row index into _weaponStatsControls, from 0 to Count - 1; _currentSpell indexes
        /// CustomWeaponData.AVAILABLE_SPELLS.
        /// </summary>
        private int _currentStat = 0;
        private int _currentSpell = 0;
        /// <summary>
        /// Draws the left arrow through its own position, while the right arrow is drawn through
        /// _arrowRightAnim using the same frame, so the two stay in step.
        /// </summary>
        private AnimatedObject2d _statArrows = new AnimatedObject2d();
        private AnimationID _arrowRightAnim;

        private TextEditControl _weaponName;
        private PointMenuControl _dmgPoints;
        private FloatTextControl _dmgValue;

        private PointMenuControl _speedPoints;
        private FloatTextControl _speedValue;

        private PointMenuControl _throwDmgPoints;
        private FloatTextControl _throwValue;

        private PointMenuControl _durabilityPoints;
        private FloatTextControl _durabilityValue;

        private AnimatedObjectControl _weaponType;
        private MenuTextControl _wpnTypeValue;

        private PointMenuControl _spellPoints;
        private MenuTextControl _spellValue;

        /// <summary>
        /// Grows by one dot every half second and resets after three, cycling "", ".", "..", "...".
        /// </summary>
        private string _loadingDots = "";
        /// <summary>
        /// Seconds the loading state waits before it cancels the UGC query and shows the list
        /// anyway; _overTimer counts toward it and is zeroed on entry.
        /// </summary>
        private float FETCH_TIMEOUT_TICK = 10f;
        private float _overTimer;

        /// <summary>
        /// Cache of each item's loaded weapon data, keyed by UGC item ID. Only IDs not already
        /// present are added, so removing an entry on submit forces that item to be reloaded on the
        /// next list build.
        /// </summary>
        private Dictionary<string, CustomWeaponInfo> _fetchedItems = new Dictionary<string, CustomWeaponInfo>();

        private NinePatchControl _submittingWindow;
        /// <summary>
        /// Static and set when the loading state exits, even after a timeout, so later visits to
        /// this menu within the same run skip the fetch and go straight to the list.
        /// </summary>
        private static bool _fetchedUGCItems;

        /// <summary>
        /// Button order applied in Init; Reset sets the override back to null.
        /// </summary>
        static readonly MenuButtons[] BLACKSMITH_MENU_BUTTONS_ORDER = new MenuButtons[]
        {
            MenuButtons.NONE,
            MenuButtons.A,
            MenuButtons.X,
            MenuButtons.NONE
        };

        public override Color ClearColor
        {
            get { return Color.Purple; }
        }

        public BlacksmithMenu()
            : base(MenuButtons.NONE, "Menu\\Project\\Blacksmith")
        {
        }

        /// <summary>
        /// Registers the menu's own state handlers after the base states.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateCreationSelection));
            _fsm.AddState(new FSM.State(StatePaint));
            _fsm.AddState(new FSM.State(StateSetStats));
            _fsm.AddState(new FSM.State(StateReadyToSubmit));
            _fsm.AddState(new FSM.State(StateSubmitting));
            _fsm.AddState(new FSM.State(StateLoadUGCWeapons));
            _fsm.AddState(new FSM.State(StateWaitForPopup));
        }

        /// <summary>
        /// Resolves the layout controls, wires callbacks and sets up the preview. The 16 by 48
        /// canvas size must match the loops in Accept, which store the cell at x, y in row-major
        /// order at index x + y * 16.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _weapon = new Weapon(_weaponInfo);  

            _creationGroup = (GroupControl)_menu.GetGameObjectByName("SelectWeaponGroup");
            _creationName = (MenuTextControl)_menu.GetGameObjectByName("CreationName");
            _creationDamage = (FloatTextControl)_menu.GetGameObjectByName("CreationDamage");
            _creationDurability = (FloatTextControl)_menu.GetGameObjectByName("CreationDurability");
            _creationSpell = (MenuTextControl)_menu.GetGameObjectByName("CreationSpell");
            _creationWeaponRenderer = (WeaponRendererControl)_menu.GetGameObjectByName("SelectedWeapon");

            _forgeGroup = (GroupControl)_menu.GetGameObjectByName("ForgeGroup");
            _creationSelection = (SelectionMenuControl)_menu.GetGameObjectByName("CreationsSelection");
            _ugcWeaponLoading = (MenuTextControl)_menu.GetGameObjectByName("WeaponUGCLoading");
            _weaponCanvas = (PaintCanvasControl)_menu.GetGameObjectByName("PaintCanvasControl");
            _weaponCanvas.OnPaint = OnPaint;
            _weaponCanvas.CanvasHeight = 48;
            _weaponCanvas.CanvasWidth = 16;

            _horizontalLine = (ColoredBoxControl)_menu.GetGameObjectByName("HorizontalLine");
            _verticalLine = (ColoredBoxControl)_menu.GetGameObjectByName("VerticalLine");
            _pivot = (ColoredBoxControl)_menu.GetGameObjectByName("Pivot");
            _weaponPalette = (SelectionMenuControl)_menu.GetGameObjectByName("PaletteSelection");
            // Transparent entries are skipped, so palette row i stands for PALETTE[i + 1]. That
            // offset is used again in OnPaint, StatePaint and the LB/RB handlers, and it holds
            // only while a single transparent entry sits first in the palette.
            foreach (Color color in CustomWeaponData.PALETTE)
            {
                if (color == Color.Transparent)
                    continue;
                _weaponPalette.Add(new ColorSelectionItem(4, color, PanzerPaladinColors.LightBlue, PanzerPaladinColors.DarkBlue));
            }
            
            _pointsLeft = (FloatTextControl)_menu.GetGameObjectByName("PointsLeft");

            // Every named control joins the list, including the text field and the type selector,
            // so list indices match WeaponOptions. Only point controls are hooked to recompute
            // stats when their value changes.
            foreach (String controlName in STATS_CONTROLS)
            {
                MenuObject mo = _menu.GetGameObjectByName(controlName);

                if (mo is PointMenuControl)
                {
                    ((PointMenuControl)mo).OnValueChanged = OnPointValueChanged;
                }
                _weaponStatsControls.Add(mo);
            }

            // These resolve to the same objects already in _weaponStatsControls and give typed
            // access to them.
            _weaponName = (TextEditControl)_menu.GetGameObjectByName("WeaponName");
            _dmgPoints = (PointMenuControl)_menu.GetGameObjectByName("DamagePoints");
            _dmgValue = (FloatTextControl)_menu.GetGameObjectByName("DamageValue");
            _speedPoints = (PointMenuControl)_menu.GetGameObjectByName("SpeedPoints");
            _speedValue = (FloatTextControl)_menu.GetGameObjectByName("SpeedValue");
            _throwDmgPoints = (PointMenuControl)_menu.GetGameObjectByName("ThrowDamagePoints");
            _throwValue = (FloatTextControl)_menu.GetGameObjectByName("ThrowDamageValue");
            _durabilityPoints = (PointMenuControl)_menu.GetGameObjectByName("DurabilityPoints");
            _durabilityValue = (FloatTextControl)_menu.GetGameObjectByName("DurabilityValue");
            _weaponType = (AnimatedObjectControl)_menu.GetGameObjectByName("WeaponType");
            _wpnTypeValue = (MenuTextControl)_menu.GetGameObjectByName("WeaponTypeValue");
            _spellPoints = (PointMenuControl)_menu.GetGameObjectByName("SpellPoints");
            _spellValue = (MenuTextControl)_menu.GetGameObjectByName("SpellValue");
            _submittingWindow = (NinePatchControl)_menu.GetGameObjectByName("SubmittingWindow");

            // Hide displayed object to prevent temporary displaying
            _submittingWindow.Visible = false;

            // Runs before any stat has been set, so it reflects the cost of the still-empty
            // _weaponInfo.
            RecalculatePointsLeft();

            // Fixed spot for the paladin in the forge view. Init must run before Reset, which
            // resets this instance and attaches the weapon to it.
            _paladin = GameContextManager.Singleton.LoadContent<Paladin>("2d\\Actor2d\\Paladin");
            _paladin.InitialPosition = new Vector3(230, 68, 0);
            _paladin.Init();

            _statArrows.AnimationSetPath = "2d\\Animations\\Menu\\Blacksmith\\Points\\Points";
            _statArrows.CurrentAnimationName = "Arrow";

            // Sourced from _statArrows, so GetAnimID looks up "Arrowright" in the same animation
            // set as the left arrow.
            _arrowRightAnim = new AnimationID("Arrowright");
            _arrowRightAnim.Source = _statArrows;


            NinePatchControl npColor = (NinePatchControl)_menu.GetGameObjectByName("ButtonDisplayBackground");
            _buttonDisplay.Background = npColor;
            _buttonDisplay.BackgroundPositionOffset = new Point(0, 2);
            _buttonDisplay.BackgroundSizeOffset = new Point(0, -1);
            _buttonDisplay.TextColor = PanzerPaladinColors.TextDeselected;
            _buttonDisplay.OverrideMenuButtonOrder = BLACKSMITH_MENU_BUTTONS_ORDER;
            _buttonDisplay.TextCase = TextCase.UPPER_CASE;

            // Moves the button bar 3 pixels down. The shift is relative, so it adds up each time
            // Init runs.
            _buttonDisplay.Origin = _buttonDisplay.Origin.WithY(_buttonDisplay.Origin.Y + 3);
        }

        /// <summary>
        /// Returns to a clean selection screen before deciding between the tutorial popup, a fetch
        /// and the list. Clearing focus and passing null to UpdateCreationSelection hides the
        /// preview and disables X until a filled row is selected.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            _buttonDisplay.TextCase = TextCase.UPPER_CASE;
            _buttonDisplay.OverrideMenuButtonOrder = null;

            _weaponPalette.Selection = 0;
            _weaponCanvas.PaintColor = CustomWeaponData.PALETTE[_weaponPalette.Selection];

            // The paladin is reset first, then given the shared weapon, so the preview follows
            // every later change to _weaponInfo.
            _paladin.Reset();
            _paladin.SetBlackSmithMenuWeapon(_weapon);

            _forgeGroup.Visible = false;
            _creationGroup.Visible = true;
            _ugcWeaponLoading.Visible = false;

            _menu.Focus = null;
            UpdateCreationSelection(null);
            ActiveButtons = MenuButtons.NONE;
            _buttonDisplay.RefreshLayout();

            StartBlacksmithMenu();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // The paladin ticks even while hidden; Render draws it only while the forge group is
            // shown.
            _paladin.Tick(deltaTime);
        }

        /// <summary>
        /// Styles the popup's button bar like the menu's own, shows the one-time tutorial as an OK
        /// popup and waits in WaitForPopup until ConfirmedBlacksmithPopup runs.
        /// </summary>
        private void StartBlacksmithPopup()
        {
            // Set button display
            ContextManager.Singleton.Popup.SetButtonDisplayOrigin(_buttonDisplay.Origin);
            ContextManager.Singleton.Popup.SetupButtonDisplayBackground(_buttonDisplay.Background, new Point(0, 2), new Point(0, -1));
            ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER_CASE);

            // Show tutorial popup
            ContextManager.Singleton.Popup.Show(
            PopupPriority.MEDIUM,
            LocManager.Singleton.GetString("popupBlacksmith"),
            PopupType.OK,
            _menu.Controller,
            ConfirmedBlacksmithPopup, true);

            AudioManager.Singleton.PlaySound(MenuSounds.WORKSHOP_CONFIRM_UPGRADE_SOUND, -1);

            _fsm.ChangeState((byte)States.WaitForPopup);
        }

        /// <summary>
        /// The flag is ignored because the popup only offers OK. It marks the tutorial as seen and
        /// requests a save, then re-enters StartBlacksmithMenu, which now passes the popup check
        /// and moves on to loading or the list.
        /// </summary>
        private void ConfirmedBlacksmithPopup(bool confirm)
        {
            var save = (SaveGame)PlayerManager.Singleton.HostPlayer.Save;
            save.HasViewedPopupBlacksmith = true;
            save.SaveDisabled = false;
            save.RequestSave = true;
            
            StartBlacksmithMenu();
        }

        /// <summary>
        /// The tutorial comes first while the host save says it hasn't been seen; a null save skips
        /// it. After that the list is fetched only once per run, as tracked by the static flag.
        /// </summary>
        private void StartBlacksmithMenu()
        {
            var save = (SaveGame)PlayerManager.Singleton.HostPlayer.Save;
            if (save != null && save.HasViewedPopupBlacksmith == false)
            {
                StartBlacksmithPopup();
                return;
            }

            if (!_fetchedUGCItems)
            {
                _fsm.SetState((byte)States.LoadUGCWeapons);
            }
            else
            {
                _fsm.SetState((byte)States.CreationSelection);
            }
        }

        /// <summary>
        /// Starting values for a new weapon: 0 damage, 6 speed, 4 throw and 8 durability points,
        /// the first weapon type, the first spell, and the pivot at cell (8, 37) of the 16 by 48
        /// canvas.
        /// </summary>
        private void SetWeaponDefaults()
        {
            this._weaponName.Value = "";
            this._dmgPoints.Value = 0;
            this._speedPoints.Value = 6;
            this._throwDmgPoints.Value = 4;
            this._durabilityPoints.Value = 8;
            this._weaponType.Animator.CurrentAnimationID = 0;
            this._currentSpell = 0;
            this._weaponInfo.Pivot = new Vector2((float)Math.Round(8f), 37);
            this._weaponCanvas.Clear();
            this._weaponInfo.Clear();

            // Order matters here. The pivot marker is placed first, then CalculateStatValues
            // writes the control values into _weaponInfo, and only after that does the points-left
            // figure read its cost.
            UpdatePivotCanvasPosition();
            CalculateStatValues();
            RecalculatePointsLeft();
        }

        /// <summary>
        /// In Paint, X erases on the canvas. In the list it opens a delete confirmation, but only
        /// while X is active, which UpdateCreationSelection allows only for a row that holds an
        /// item.
        /// </summary>
        public override void MenuActionX()
        {
            base.MenuActionX();

            if (_fsm.IsInState((byte)States.Paint))
            {
                this._weaponCanvas.Erase();
            }
            else if (_fsm.IsInState((byte)States.CreationSelection))
            {
                if ((ActiveButtons & MenuButtons.X) != MenuButtons.X)
                    return;

                ContextManager.Singleton.Popup.SetButtonDisplayOrigin(_buttonDisplay.Origin);
                ContextManager.Singleton.Popup.SetupButtonDisplayBackground(_buttonDisplay.Background, new Point(0, 3), new Point(0, -2));
                ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER_CASE);

                ContextManager.Singleton.Popup.Show(
                    PopupPriority.MEDIUM,
                    LocManager.Singleton.GetString("mnuConfirmDeleteBlacksmith"),
                    PopupType.YES_NO,
                    _menu.Controller,
                    ConfirmDeleteBlacksmithItem, true);

                AudioManager.Singleton.PlaySound(MenuSounds.DELETE_SAVE_WARNING_SOUND, -1);

                _fsm.ChangeState((byte)States.WaitForPopup);
            }
        }

        /// <summary>
        /// In Paint, Y moves the weapon's pivot to the canvas cursor cell and repositions the
        /// crosshair.
        /// </summary>
        public override void MenuActionY()
        {
            base.MenuActionY();

            if (_fsm.IsInState((byte)States.Paint))
            {
                AudioManager.Singleton.PlaySound(MenuSounds.EQUIP_SOUND, -1);
                this._weaponInfo.Pivot = new Vector2(this._weaponCanvas.CursorPos.X, this._weaponCanvas.CursorPos.Y);

                UpdatePivotCanvasPosition();
            }
        }

        /// <summary>
        /// Maps the pivot cell to screen space as canvas position + 1 + pivot * (GridLineSize +
        /// CanvasPixelScale). With a grid line of 1 and a scale of 3, pivot (8, 37) lands at offset
        /// (33, 149). Each guide line moves on one axis only.
        /// </summary>
        private void UpdatePivotCanvasPosition()
        {
            Vector2 position = this._weaponCanvas.Position2D + Vector2.One;
            position += this._weaponInfo.Pivot * (float)(this._weaponCanvas.GridLineSize + this._weaponCanvas.CanvasPixelScale);
            this._pivot.Position2D = position;
            this._verticalLine.Position2D = this._verticalLine.Position2D.WithX(position.X);
            this._horizontalLine.Position2D = this._horizontalLine.Position2D.WithY(position.Y);

            RecalculatePointsLeft();
        }

        public override bool Accept(bool mouseClick)
        {
            States state = (States)_fsm.CurrentState;
            switch (state)
            {
                case States.SetStats:
                // On the name row, an empty name blocks advancing.
                if (_weaponName.IsMenuFocus && _weaponName.Value.Length == 0)
                {
                    // Invalid selection, since name is required
                    return false;
                }

                // A is cleared by RecalculatePointsLeft while on the last row with a negative
                // budget, so this stops the player from moving past Spell while over budget.
                if ((ActiveButtons & MenuButtons.A) == 0)
                {
                    // No valid selection
                    return false;
                }

                AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);
                MoveForwardStats();
                    break;

                // An empty row starts a new weapon from defaults. A filled row copies its cached
                // data into the controls and _weaponInfo. The tag and the cache entry are both set
                // in StateCreationSelection, so the lookup finds the item.
                case States.CreationSelection:
                    SelectionItem selectedItemObj = _creationSelection.SelectedItem;

                    if (selectedItemObj == null || selectedItemObj.Tag == null)
                    {
                        // Setup weapon to non-ugc
                        _weaponInfo.SetUGCItem(new UGCItem("UGC", "", UGCItem.Visibility.PUBLIC, false));
                        SetWeaponDefaults();
                    }
                    else
                    {
                        var ugcItem = (UGCItem)selectedItemObj.Tag;

                        var weaponInfo = _fetchedItems[ugcItem.ID];
                        _weaponName.Value = weaponInfo.Name;
                        _dmgPoints.Value = (int)weaponInfo.DMGPoints;
                        _speedPoints.Value = (int)weaponInfo.SpeedPoints;
                        _throwDmgPoints.Value = (int)weaponInfo.ThrowDMGPoints;
                        _durabilityPoints.Value = (int)weaponInfo.DurabilityPoints;
                        // The weapon type is chosen by animation name, so animation names must
                        // match WeaponType names. ReadyToSubmit parses them back the same way.
                        _weaponType.Animator.CurrentAnimationName = weaponInfo.DamageType.ToString();
                        _currentSpell = CustomWeaponData.GetSpellIDFromName(weaponInfo.CustomSpell);
                        _weaponInfo.Pivot = weaponInfo.Pivot;

                        // Load pallette
                        for (int x = 0; x < 16; x++)
                        {
                            for (int y = 0; y < 48; y++)
                            {
                                int index = x + y * 16;
                                _weaponCanvas.Colors[index] = CustomWeaponData.PALETTE[weaponInfo.Colors[index]];
                                _weaponInfo.Colors[index] = weaponInfo.Colors[index];
                            }
                        }

                        // Links the edit to the existing item. CalculateStatValues then writes the
                        // loaded point values back into _weaponInfo and refreshes the derived
                        // values and the budget.
                        _weaponInfo.SetUGCItem(ugcItem);
                        _weaponInfo.SetDirty();

                        UpdatePivotCanvasPosition();
                        CalculateStatValues();
                    }

                    _fsm.ChangeState((byte)States.Paint);
                    break;

                // Nothing is done while _fsm.HasChanged is true. Otherwise the final control
                // values are stored, the cached copy is dropped and the submit starts.
                case States.ReadyToSubmit:
                    if (!_fsm.HasChanged)
                    {
                        AudioManager.Singleton.PlaySound(MenuSounds.ENTER_SOUND, -1);
                        // Point values are stored as bytes.
                        _weaponInfo.DMGPoints = (byte)this._dmgPoints.Value;
                        _weaponInfo.SpeedPoints = (byte)this._speedPoints.Value;
                        _weaponInfo.ThrowDMGPoints = (byte)this._throwDmgPoints.Value;
                        _weaponInfo.DurabilityPoints = (byte)this._durabilityPoints.Value;

                        WeaponType damageType = WeaponType.Pierce;
                        // The weapon type is parsed from the name of the current type animation.
                        Enum.TryParse(this._weaponType.Animator.CurrentAnimationName, out damageType);

                        _weaponInfo.DamageType = damageType;
                        _weaponInfo.Name = _weaponName.Value;

                        // Dropping the cache entry makes the next list build load this item again
                        // instead of showing the old stats.
                        if (_fetchedItems.ContainsKey(_weaponInfo.ID))
                        {
                            _fetchedItems.Remove(_weaponInfo.ID);
                        }

                        // StateSubmitting polls _weaponInfo.Submitting to know when this submit
                        // has finished.
                        _weaponInfo.Submit();
                        _fsm.ChangeState((byte)States.Submitting);
                    }
                    break;
            }

            return base.Accept(mouseClick);
        }

        public override bool Cancel()
        {
            switch((States)_fsm.CurrentState)
            {
                // Leaving the list exits the blacksmith entirely. The GameInfo flag is set before
                // the context switch to the main menu.
                case States.CreationSelection:
                    AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND, -1);
                    GameInfo.Singleton.ExitBlacksmithToMainMenuGameModeSelection = true;
                    ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 1f, Color.Black, false, true);
                    break;

                // Leaving Paint asks for confirmation. The palette and menu focus are dropped so
                // only the popup reacts, and ConfirmLeaveBlacksmith picks the next state.
                case States.Paint:
                    // Confirm leave window
                    AudioManager.Singleton.PlaySound(MenuSounds.QUIT_WARNING_SOUND, -1);

                    _weaponPalette.IsMenuFocus = false;
                    _menu.Focus = null;

                    ContextManager.Singleton.Popup.SetButtonDisplayOrigin(_buttonDisplay.Origin);
                    ContextManager.Singleton.Popup.SetupButtonDisplayBackground(_buttonDisplay.Background, new Point(0, 3), new Point(0, -2));
                    ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER_CASE);
            
                    ContextManager.Singleton.Popup.Show(
                        PopupPriority.MEDIUM,
                        LocManager.Singleton.GetString("mnuConfirmLeaveBlacksmith"),
                        PopupType.YES_NO,
                        _menu.Controller,
                        ConfirmLeaveBlacksmith, true);

                    _fsm.ChangeState((byte)States.WaitForPopup);
                    break;

                // Going back from ReadyToSubmit re-enters SetStats, whose ON_ENTER puts the cursor
                // on the last row because the previous state was ReadyToSubmit.
                case States.ReadyToSubmit:
                    AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);
                    _fsm.ChangeState((byte)States.SetStats);
                    break;

                case States.SetStats:
                    // On the name row with keyboard input, a just-pressed Backspace does not leave
                    // for Paint, so deleting characters with Backspace cannot drop the player out
                    // of the stats page.
                    if ((_currentStat == 0) &&
                        PlayerManager.Singleton.Players[0].Input == ParisInputType.KEYBOARD &&
                        InputManager.Singleton.IsKeyJustPressed(Keys.Back, false))
                    {
                        // Hitting backspace too early
                        break;
                    }
                    if (_currentStat == 0)
                    {
                        AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND, -1);
                    }
                    else
                    {
                        AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);
                    }
                    // From the first row, Back returns to Paint. Otherwise it steps up one row and
                    // turns A back on, since the last row may have cleared it while over budget.
                    if (_currentStat <= 0)
                    {
                        _fsm.ChangeState((byte)States.Paint);
                    }
                    else
                    {
                        _currentStat -= 1;
                        ActiveButtons = ActiveButtons | MenuButtons.A;

                        if (_currentStat == (int)WeaponOptions.WeaponType)
                        {
                            // Set no focus
                            _menu.Focus = null;
                        }
                        else
                        {
                            _menu.Focus = _weaponStatsControls[_currentStat];
                        }
                    }
                    break;
            }       
         
            return base.Cancel();
        }

        /// <summary>
        /// On the type row, the type cycles backward with wraparound and skips any animation named
        /// "Whip". The loop ends only when it reaches another name, so the set needs at least one
        /// non-Whip animation. On the spell row it stops at the first spell without wrapping and
        /// without a sound.
        /// </summary>
        public override void PressedLeft()
        {
            base.PressedLeft();

            if (_fsm.IsInState((byte)States.SetStats))
            {
                if (_currentStat == (int)WeaponOptions.WeaponType)
                {
                    AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);

                    // Cycle around to prev
                    do
                    {
                        if (_weaponType.Animator.CurrentAnimationID > 0)
                        {
                            _weaponType.Animator.CurrentAnimationID -= 1;
                        }
                        else
                        {
                            _weaponType.Animator.CurrentAnimationID = _weaponType.Animator.AnimationCount - 1;
                        }
                    }
                    while (_weaponType.Animator.CurrentAnimationName == "Whip");
                    CalculateStatValues();
                }
                else if (_currentStat == (int)WeaponOptions.Spell)
                {
                    if (_currentSpell > 0)
                    {
                        AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);
                        _currentSpell -= 1;
                        CalculateStatValues();
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors PressedLeft: the type wraps forward past "Whip", and the spell stops at the last
        /// entry of AVAILABLE_SPELLS.
        /// </summary>
        public override void PressedRight()
        {
            base.PressedRight();

            if (_fsm.IsInState((byte)States.SetStats))
            {
                if (_currentStat == (int)WeaponOptions.WeaponType)
                {
                    AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);

                    // Cycle around to next
                    do
                    {
                        if (_weaponType.Animator.CurrentAnimationID + 1 < _weaponType.Animator.AnimationCount)
                        {
                            _weaponType.Animator.CurrentAnimationID += 1;
                        }
                        else
                        {
                            _weaponType.Animator.CurrentAnimationID = 0;
                        }
                    }
                    while (_weaponType.Animator.CurrentAnimationName == "Whip");
                    CalculateStatValues();
                }
                else if (_currentStat == (int)WeaponOptions.Spell)
                {
                    if (_currentSpell + 1 < CustomWeaponData.AVAILABLE_SPELLS.Length)
                    {
                        AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);
                        _currentSpell += 1;
                        CalculateStatValues();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the budget first so the check in MoveForwardStats reads the current points
        /// left.
        /// </summary>
        private void SpellSelected()
        {
            RecalculatePointsLeft();
            MoveForwardStats();
        }

        /// <summary>
        /// Moves to the next row. Arriving on the last row (Spell, index 6 of 7) with a negative
        /// budget disables A. Stepping past it goes to ReadyToSubmit, and the type row gets no
        /// focus.
        /// </summary>
        private void MoveForwardStats()
        {
            _currentStat += 1;
            if (_currentStat == _weaponStatsControls.Count - 1 && _fsm.IsInState((byte)States.SetStats))
            {
                if (_pointsLeft.Value < 0)
                {
                    ActiveButtons &= (~MenuButtons.A);
                }
            }

            if (_currentStat >= _weaponStatsControls.Count)
            {
                _fsm.ChangeState((byte)States.ReadyToSubmit);
                return;
            }

            if (_currentStat == (int)WeaponOptions.WeaponType)
            {
                // Set no focus
                _menu.Focus = null;
            }
            else
            {
                _menu.Focus = _weaponStatsControls[_currentStat];
            }
        }

        /// <summary>
        /// LB and RB move the palette row, and the brush color becomes PALETTE[Selection + 1] to
        /// match the skipped transparent entry.
        /// </summary>
        public override void MenuActionLB()
        {
            base.MenuActionLB();

            if (_fsm.IsInState((byte)States.Paint))
            {
                AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);
                _weaponPalette.Selection -= 1;
                _weaponCanvas.PaintColor = CustomWeaponData.PALETTE[_weaponPalette.Selection + 1];
            }
        }

        public override void MenuActionRB()
        {
            base.MenuActionRB();

            if (_fsm.IsInState((byte)States.Paint))
            {
                AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);
                _weaponPalette.Selection += 1;
                _weaponCanvas.PaintColor = CustomWeaponData.PALETTE[_weaponPalette.Selection + 1];
            }
        }

        /// <summary>
        /// Pushes the control values into _weaponInfo and reads back the derived numbers for
        /// display. The order is the spell cost first, then damage, speed, throw and durability,
        /// then the type label, spell, budget and log line. Speed is shown as a rounded percentage,
        /// so a speed of 1.254 displays as 125.
        /// </summary>
        private void CalculateStatValues()
        {
            // SPELLS
            _spellPoints.Value = CustomWeaponData.AVAILABLE_SPELLS[_currentSpell].CustomWeaponValue;

            // DAMAGE
            _weaponInfo.DMGPoints = (byte)_dmgPoints.Value;
            _dmgValue.Value = (float)_weaponInfo.Damage;

            // SPEED
            _weaponInfo.SpeedPoints = (byte)_speedPoints.Value;
            _speedValue.Value = (float)Math.Round(_weaponInfo.Speed * 100);

            // THROW DMG
            _weaponInfo.ThrowDMGPoints = (byte)_throwDmgPoints.Value;
            _throwValue.Value = (float)_weaponInfo.ThrownDamageModifier;

            // DURABILITY
            _weaponInfo.DurabilityPoints = (byte)_durabilityPoints.Value;
            _durabilityValue.Value = (float)_weaponInfo.Durability;

            // The label key is "wpnType" plus the animation name, so each type animation needs a
            // matching localisation entry.
            _wpnTypeValue.Text = new LocID("wpnType" + _weaponType.Animator.CurrentAnimationName);

            _weaponInfo.CustomSpell = CustomWeaponData.AVAILABLE_SPELLS[_currentSpell].Name.ID;
            _weaponInfo.Spell = CustomWeaponData.AVAILABLE_SPELLS[_currentSpell].GameObjectTemplate;
            _spellValue.Text = _weaponInfo.GetSpellName();

            RecalculatePointsLeft();
            _log.Info("Weapon stats: damage {0}, speed {1}, throw {2}, durability {3}, {4}, spell {5}, points left {6}",
                _dmgValue.Value, _speedValue.Value, _throwValue.Value, _durabilityValue.Value, _wpnTypeValue.Text.ID, _spellValue.Text.ID, _pointsLeft.Value);
        }

        /// <summary>
        /// Any point control change plays a click and recomputes every derived value and the
        /// budget.
        /// </summary>
        private void OnPointValueChanged(int newValue)
        {
            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND, -1);

            CalculateStatValues();
        }

        /// <summary>
        /// The budget is 50 minus _weaponInfo.CalculateValue(); for example, 53 used gives -3,
        /// shown in orange. Only on the last row in SetStats does it also switch A on or off;
        /// elsewhere only the color changes.
        /// </summary>
        private void RecalculatePointsLeft()
        {
            int statPoints = 50;
            int usedPoints = _weaponInfo.CalculateValue();

            _pointsLeft.Value = statPoints - usedPoints;

            var isLastStat = _currentStat == _weaponStatsControls.Count - 1 && _fsm.IsInState((byte)States.SetStats);
            if (_pointsLeft.Value >= 0)
            {
                _pointsLeft.TextColor = PanzerPaladinColors.LightBlue;
                if (isLastStat)
                {
                    ActiveButtons |= MenuButtons.A;
                }
            }
            else
            {
                _pointsLeft.TextColor = PanzerPaladinColors.Orange;
                if (isLastStat)
                {
                    ActiveButtons &= (~MenuButtons.A);
                }
            }
        }

        /// <summary>
        /// A transparent stroke stores index 0. Any other stroke stores the palette row + 1, which
        /// is the index into PALETTE that Accept uses to load it back.
        /// </summary>
        private void OnPaint(Vector2 pos, Color color)
        {
            if (color == Color.Transparent)
            {
                _weaponInfo.SetColor(pos, 0);
            }
            else
            {
                _weaponInfo.SetColor(pos, (byte)(_weaponPalette.Selection + 1));
            }

            RecalculatePointsLeft();
        }

        /// <summary>
        /// Yes returns to the list without submitting; no resumes painting.
        /// </summary>
        public void ConfirmLeaveBlacksmith(bool confirm)
        {
            if (confirm)
            {
                _fsm.ChangeState((byte)States.CreationSelection);
            }
            else
            {
                _fsm.ChangeState((byte)States.Paint);
            }
        }

        /// <summary>
        /// Yes deletes the row's UGC item and turns the row into an empty placeholder in place; no
        /// leaves it as it was. Either way the list is re-entered, and since it is not empty it is
        /// not rebuilt, only its preview is refreshed.
        /// </summary>
        public void ConfirmDeleteBlacksmithItem(bool confirm)
        {
            if (confirm)
            {
                TextSelectionItem item = (TextSelectionItem)_creationSelection.SelectedItem;
                
                UGCManager.Singleton.DeleteItem((UGCItem)item.Tag);

                item.TextLocId = EMPTY_WEAPON_ID;
                item.Tag = null;
            }
            _fsm.ChangeState((byte)States.CreationSelection);
        }

        /// <summary>
        /// An empty or null row shows dashes, hides the weapon preview, disables X and labels A
        /// "Forge". A filled row shows the cached name, damage, durability and spell, renders the
        /// weapon, enables X and labels A "Edit".
        /// </summary>
        private void UpdateCreationSelection(SelectionItem selectedCreation)
        {
            if (selectedCreation == null || selectedCreation.Tag == null)
            {
                _creationWeaponRenderer.Visible = false;
                _creationName.OverrideString = "---";
                _creationDamage.FormatString = "-";
                _creationDurability.FormatString = "-";
                _creationSpell.OverrideString = "---";
                ActiveButtons &= (~MenuButtons.X);
                _buttonDisplay.SetLocID(MenuButtons.A, new LocID("mnuForge"));
                return;
            }

            var ugcItem = (UGCItem)selectedCreation.Tag;
            var weaponInfo = _fetchedItems[ugcItem.ID];
            
            _creationName.OverrideString = weaponInfo.Name;
            _creationDamage.Value = weaponInfo.Damage;
            _creationDurability.Value = weaponInfo.Durability;
            _creationSpell.OverrideString = "";
            _creationSpell.Text = new LocID(weaponInfo.CustomSpell);
            _creationDamage.FormatString = "{0}";
            _creationDurability.FormatString = "{0}";
            _creationWeaponRenderer.Visible = true;
            _creationWeaponRenderer.WeaponID = new global::Paris.Game.System.WeaponID(weaponInfo.ID);

            ActiveButtons |= MenuButtons.X;
            _buttonDisplay.SetLocID(MenuButtons.A, new LocID("mnuEdit"));
        }

        /// <summary>
        /// The paladin is drawn only while the forge group is visible, that is, outside the list
        /// and loading screens.
        /// </summary>
        public override void Render()
        {
            base.Render();
            var renderer = Renderer.Singleton;
            
            if (_forgeGroup.Visible)
            {
                _paladin.Render();
            }
        }

        /// <summary>
        /// The list is built only when it is empty and the UGC manager is ready. Each item gets one
        /// row, with its Weapon.pbn cached on first sight, and placeholders pad the list to eight
        /// rows. If the manager is not ready the list stays empty, and Accept then treats the null
        /// selection as a new weapon.
        /// </summary>
        public void StateCreationSelection(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ON_ENTER:
                    this._forgeGroup.Visible = false;
                    this._creationGroup.Visible = true;
                    this._ugcWeaponLoading.Visible = false;

                    _menu.Focus = _creationSelection;

                    if (_creationSelection.Items.Count == 0 && UGCManager.Singleton.Ready)
                    {
                        var ugcItems = UGCManager.Singleton.GetUGCItems(true, new List<string>() { "BlacksmithWeapon" }, false, true);
                        foreach (UGCItem item in ugcItems)
                        {
                            var itemobj = new TextSelectionItem(
                                item.Title,
                                new FontID("DataMind"),
                                PanzerPaladinColors.TextSelected,
                                PanzerPaladinColors.TextDeselected,
                                PanzerPaladinColors.TextDisabled);

                            if (!_fetchedItems.ContainsKey(item.ID))
                            {
                                // Cache the item
                                var weaponInfo = item.LoadContent<CustomWeaponInfo>("Weapon.pbn");
                                weaponInfo.SetUGCItem(item);
                                _fetchedItems.Add(item.ID, weaponInfo);
                            }

                            itemobj.Tag = item;
                            _creationSelection.Add(itemobj);
                        }

                        // Add missing ones
                        for (int i = ugcItems.Count; i < MAX_WEAPONS; i++)
                        {
                            var itemobj = new TextSelectionItem(
                                EMPTY_WEAPON_ID,
                                new FontID("DataMind"),
                                PanzerPaladinColors.TextSelected,
                                PanzerPaladinColors.TextDeselected,
                                PanzerPaladinColors.TextDisabled);
                        
                            _creationSelection.Add(itemobj);
                        }
                    }

                    // X is turned on here, and UpdateCreationSelection turns it off again if the
                    // selected row is empty.
                    ActiveButtons = MenuButtons.X | MenuButtons.A | MenuButtons.BACK;
                    _buttonDisplay.SetLocID(MenuButtons.X, new LocID("mnuDelete"));

                    UpdateCreationSelection(_creationSelection.SelectedItem);
                    break;

                case FSM.StateStep.ON_UPDATE:
                    if (_creationSelection.HasChanged)
                        UpdateCreationSelection(_creationSelection.SelectedItem);
                    break;
            }
        }

        /// <summary>
        /// Shows the forge, hands the canvas this menu's controller and focuses it with the palette
        /// active. PAUSE moves on to SetStats, and leaving releases the palette focus.
        /// </summary>
        public void StatePaint(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ON_ENTER:
                    this._forgeGroup.Visible = true;
                    this._creationGroup.Visible = false;
                    this._weaponCanvas.Controller = (MenuController)this.Controller;

                    _weaponPalette.IsMenuFocus = true;
                    _menu.Focus = _weaponCanvas;
                    _weaponCanvas.PaintColor = CustomWeaponData.PALETTE[_weaponPalette.Selection + 1];
                    ActiveButtons = MenuButtons.BACK | MenuButtons.PAUSE;
                    _buttonDisplay.SetLocID(MenuButtons.PAUSE, new LocID("mnuSetProperties"));
                    break;
                case FSM.StateStep.ON_UPDATE:
                    if (this._controller.PressedPause())
                    {
                        AudioManager.Singleton.PlaySound(MenuSounds.PAUSE_SOUND, -1);
                        _fsm.ChangeState((byte)States.SetStats);
                        return;
                    }
                    break;
                case FSM.StateStep.ON_EXIT:
                    _weaponPalette.IsMenuFocus = false;
                    break;
            }
        }

        /// <summary>
        /// Entry starts on the last row when coming back from ReadyToSubmit and on the name row
        /// otherwise, and hands each stat control this menu's controller.
        /// </summary>
        public void StateSetStats(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ON_ENTER:
                    _currentStat = _fsm.PreviousState == (byte)States.ReadyToSubmit ? _weaponStatsControls.Count - 1 : 0;
                    _menu.Focus = _weaponStatsControls[_currentStat];

                    foreach(MenuObject obj in _weaponStatsControls)
                    {
                        obj.Controller = (MenuController)this.Controller;
                    }

                    ActiveButtons = MenuButtons.BACK | MenuButtons.A;
                    _buttonDisplay.SetLocID(MenuButtons.A, new LocID("mnuNext"));
                    break;

                case FSM.StateStep.ON_UPDATE:
                    _statArrows.Tick(deltaTime);
                    break;

                case FSM.StateStep.ON_RENDER:
                    // Arrows sit 2 pixels left of and 1 pixel right of the focused row's selection
                    // zone, centered vertically. For a zone at (100, 40) sized 30 by 11, they land
                    // at (98, 46) and (131, 46).
                    Rectangle rectArrow = _weaponStatsControls[_currentStat].GetSelectionZone();
                    Vector2 arrowPos = new Vector2(rectArrow.X - 2, rectArrow.Y + (float)Math.Round(rectArrow.Height * 0.5f));
                    Vector2 arrowPos2 = arrowPos.WithX(rectArrow.Right + 1);
                    _statArrows.SetPosition(arrowPos);
                    _statArrows.Render();
                    _statArrows.Render(arrowPos2, 0, _arrowRightAnim.GetAnimID(), this._statArrows.CurrentFrameID, 0, false, false, Color.White);
                    break;

                case FSM.StateStep.ON_EXIT:
                    _weaponPalette.IsMenuFocus = false;
                    break;
            }
        }
        /// <summary>
        /// Focus is dropped and A reads "Finish". On exit A is relabeled "Confirm" and every button
        /// is turned off until the next state sets its own.
        /// </summary>
        public void StateReadyToSubmit(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ON_ENTER:
                    _menu.Focus = null;
                    ActiveButtons = MenuButtons.BACK | MenuButtons.A;
                    _buttonDisplay.SetLocID(MenuButtons.A, new LocID("mnuFinish"));
                    break;
                case FSM.StateStep.ON_EXIT:
                    _buttonDisplay.SetLocID(MenuButtons.A, new LocID("mnuConfirm"));
                    ActiveButtons = MenuButtons.NONE;
                    break;
            }
        }

        /// <summary>
        /// The forge text is greyed while the submitting window keeps its own color. The
        /// achievement unlocks on entry, and once _weaponInfo stops submitting, the state reloads
        /// the list.
        /// </summary>
        public void StateSubmitting(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ON_ENTER:
                    _forgeGroup.ForcedTextColor = PanzerPaladinColors.TextDisabled;
                    global::Paris.Game.Data.AchievementData.Unlock(global::Paris.Game.Data.AchievementID.ForgedInFire);
                    _submittingWindow.IgnoreParentForceTextColor = true;
                    _submittingWindow.Visible = true;
                    break;

                case FSM.StateStep.ON_UPDATE:
                    if (!_weaponInfo.Submitting)
                    {
                        _fsm.ChangeState((byte)States.LoadUGCWeapons);
                    }
                    break;

                case FSM.StateStep.ON_EXIT:
                    _forgeGroup.ForcedTextColor = null;
                    _submittingWindow.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Entry starts a fetch of "BlacksmithWeapon" items, empties the list, clears the preview
        /// and disables all buttons.
        /// </summary>
        public void StateLoadUGCWeapons(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ON_ENTER:
                    this._forgeGroup.Visible = false;
                    this._creationGroup.Visible = true;
                    UGCManager.Singleton.FetchUGC(new List<string>() { "BlacksmithWeapon" }, UGCManager.FetchType.ALL, "");
                    this._ugcWeaponLoading.Visible = true;
                    _creationSelection.Items.Clear();
                    UpdateCreationSelection(_creationSelection.SelectedItem);
                    ActiveButtons = MenuButtons.NONE;
                    _overTimer = 0;
                    break;

                case FSM.StateStep.ON_UPDATE:
                    // When the fetch is done and the manager is ready, the list is cleared so that
                    // CreationSelection rebuilds it from the fresh items.
                    if (UGCManager.Singleton.Fetching == false && UGCManager.Singleton.Ready)
                    {
                        _creationSelection.Clear();
                        _fsm.ChangeState((byte)States.CreationSelection);
                    }

                    _localTimer += deltaTime;
                    if (_localTimer >= 0.5f)
                    {
                        _localTimer -= 0.5f;
                        _loadingDots += ".";
                        if (_loadingDots.Length > 3)
                        {
                            _loadingDots = "";
                        }
                        _ugcWeaponLoading.OverrideString = LocManager.Singleton.GetString("mnuLoading") + _loadingDots;
                    }

                    // After FETCH_TIMEOUT_TICK seconds the query is cancelled and the list is
                    // shown with whatever the manager holds.
                    _overTimer += deltaTime;
                    if (_overTimer >= FETCH_TIMEOUT_TICK)
                    {
                        UGCManager.Singleton.CancelQuery();
                        _fsm.ChangeState((byte)States.CreationSelection);
                    }
                    break;

                case FSM.StateStep.ON_EXIT:
                    // Set on every exit, including after a timeout, so the fetch is not tried
                    // again this run.
                    _fetchedUGCItems = true;
                    this._ugcWeaponLoading.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// While a popup is up, focus and buttons are cleared and the popup's text style is applied
        /// again every update. The button bar is relaid on both entry and exit.
        /// </summary>
        public void StateWaitForPopup(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ON_ENTER:
                    _menu.Focus = null;
                     ActiveButtons = MenuButtons.NONE;
                    this._buttonDisplay.RefreshLayout();

                    ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER_CASE);
                    break;

                case FSM.StateStep.ON_UPDATE:
                    ContextManager.Singleton.Popup.SetupButtonDisplayText(PanzerPaladinColors.TextDeselected, TextCase.UPPER_CASE);
                    break;

                case FSM.StateStep.ON_EXIT:
                    this._buttonDisplay.RefreshLayout();
                    break;
            }
        }
    }
}
