/*
 * Runs the workshop screen, where the player gives up weapons to raise the paladin's health rank.
 * Reset loads the first player's save, builds the weapon list and enters Intro. Intro slides
 * Bloom's portrait in and queues dialog lines. TalkingToBloom plays those lines and then moves to
 * SelectItem or Outro. In SelectItem the player ticks weapons until their spirit burden meets the
 * next rank's requirement; MenuActionX then starts UpgradeSequence, a nested state machine that
 * animates the paladin before DoneUpgradeSequence removes the ticked weapons, raises the rank and
 * requests a save. Outro slides the portrait away and fades to level select.
 */
using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;
using System.Linq;

using NLog;

using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.System.Helper;

using Paris.Game.Actor;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Menu.Control;
using Paris.Game.Progression;


using Paris.System;
using Paris.System.FSM;
using Paris.Game.HUD;

namespace Paris.Game.Menu
{
    /// <summary>
    /// Menu driven by the base class's state machine. The five top-level states share _localTimer,
    /// the dialog queue and _stateAfterDialog, and hand control to each other through ChangeState.
    /// Init must run before Reset, and Reset must run before Tick, because the fields they use are
    /// assigned there.
    /// </summary>
    public class WorkshopMenu : MenuBase
    {
        /// <summary>
        /// Intro eases the portrait from this offset back to InitialPosition. Outro eases it from
        /// InitialPosition out to the full offset, so both slides cover 24 pixels to the left.
        /// </summary>
        private static readonly Vector3 BLOOM_SLIDE_IN_BEFORE_OFFSET = new Vector3(-24f, 0, 0); // offset to slide bloom in from
        /// <summary>
        /// Column offsets for the check box, the weapon name and the burden value, passed to every
        /// WeaponToggleSelectionItem that RepopulateWeaponsList builds.
        /// </summary>
        private static readonly Vector2 INVENTORY_CHECK_OFFSET = new Vector2(0, 0);
        private static readonly Vector2 INVENTORY_TEXT_OFFSET = new Vector2(10, 0);
        private static readonly Vector2 INVENTORY_BURDEN_OFFSET = new Vector2(138, 0);

        /// <summary>
        /// Each value is cast to int and used as the row index into BLOOM_DIALOG_TEXTS, so the
        /// order of values must match the order of rows. Count equals the twelve rows.
        /// </summary>
        private enum BloomDialogTexts
        {
            FirstVisit, // first time visiting workshop
            CameBack, // second+ time visiting workshop
            CameBackClassicMax, // upgraded to classic max, revisiting
            CameBackOverallMax, // upgraded to overall max, revisiting
            UpgradedFirstTime, // first time upgrading workshop
            UpgradedNextTime, // second+ time upgrading workshop
            UpgradedClassicMax, // upgraded to classic max after upgrading
            UpgradedOverallMax, // upgraded to overall max after upgrading
            HasEnough, // first time going to upgrade action check
            HasEnoughAfterUpgrade, // going to upgrade action after first upgrade
            NotEnough, // first time going to dont have enough
            NotEnoughAfterUpgrade, // going to dont have enough after upgrading
            Count = 12
        }

        /// <summary>
        /// Listed in the same order in which AddStates registers the handler methods. Values are
        /// passed to the state machine as byte or int.
        /// </summary>
        private enum WorkshopMenuStates
        {
            Intro,
            SelectItem,
            UpgradeSequence,
            TalkingToBloom,
            Outro,
            Count = 5
        }
        /// <summary>
        /// Sub-steps of UpgradeSequence. The EXECUTE switch moves through them in declaration
        /// order, and the RENDER switch uses the current step to pick the backdrop and decide
        /// whether the paladin is drawn.
        /// </summary>
        private enum UpgradeSequenceStates
        {
            FadeOutMenu,
            PaladinShow,
            PaladinPreUpgrade,
            PaladinUpgrade,
            PaladinPostUpgrade,
            PaladinFanfare,
            PaladinPostFanfare,
            PaladinHide,
            FadeInMenu,
            Count = 9
        }

        /// <summary>
        /// Format string for the how-to line played on entering SelectItem. Its single argument is
        /// the max-HP bonus gained per rank.
        /// </summary>
        private static readonly LocID HOW_TO_TEXT = new LocID("mnuUpgradeHowToAndResults");

        /// <summary>
        /// One row per BloomDialogTexts value, played in order by TalkingToBloom. Two-entry rows
        /// add a closing line. For example, NotEnough queues "mnuBloomNotEnough" and then
        /// "mnuBloomNotEnoughOutro". The two classic-max rows and the two overall-max rows hold the
        /// same pairs, so those values differ only in which branch chooses them.
        /// </summary>
        private static readonly LocID[][] BLOOM_DIALOG_TEXTS =
        {
            new LocID[] {new LocID("mnuBloomFirstVisit")},
            new LocID[] {new LocID("mnuBloomCameBack")},
            new LocID[] { new LocID("mnuBloomFullyUpgradedVisit"), new LocID("mnuBloomFullyUpgradedOutro") },
            new LocID[] { new LocID("mnuBloomFullyUpgradedVisit"), new LocID("mnuBloomFullyUpgradedOutro") },
            new LocID[] {new LocID("mnuBloomUpgradedFirstTime")},
            new LocID[] {new LocID("mnuBloomUpgradedNextTime")},
            new LocID[] { new LocID("mnuBloomUpgradedLastTime"), new LocID("mnuBloomFullyUpgradedOutro") },
            new LocID[] { new LocID("mnuBloomUpgradedLastTime"), new LocID("mnuBloomFullyUpgradedOutro") },
            new LocID[] {new LocID("mnuBloomHasEnough")},
            new LocID[] {new LocID("mnuBloomHasEnoughAfterUpgrade")},
            new LocID[] { new LocID("mnuBloomNotEnough"), new LocID("mnuBloomNotEnoughOutro") },
            new LocID[] { new LocID("mnuBloomNotEnoughAfterUpgrade"), new LocID("mnuBloomNotEnoughOutro") }
    };

        /// <summary>
        /// Animation set loaded once in Init for the paladin shown during the upgrade sequence.
        /// </summary>
        private const string PALADIN_ANIM_PATH = "2d\\Animations\\Player\\Paladin\\Paladin";
        /// <summary>
        /// Seconds passed to SetRatio when the gauge should animate. When animated is false, 0 is
        /// passed instead and the bar snaps.
        /// </summary>
        private const float SPIRIT_POINTS_BAR_ANIMATION_SPEED = 0.35f;
        /// <summary>
        /// Length in seconds of the eased portrait slide in Intro and in Outro.
        /// </summary>
        private const float BLOOM_SLIDE_IN_DURATION = 0.5f;
        /// <summary>
        /// Half-period of the upgrade prompt blink: the label shows for 0.6 s and hides for 0.6 s,
        /// repeating every 1.2 s.
        /// </summary>
        private const float UPGRADE_ACTION_BLINK_INTERVAL = 0.6f;

        /// <summary>
        /// Set in Reset from the first registered player. Nothing checks it for null afterwards, so
        /// Reset needs at least one player.
        /// </summary>
        private PlayerInfo _playerInfo;
        /// <summary>
        /// The save is read for rank and progress flags and written when an upgrade completes or a
        /// flag changes. It comes from the player or is fetched from the story slot in Reset.
        /// </summary>
        private SaveGame _save;
        /// <summary>
        /// The save's inventory. Weapons are read from it and removed from it by equipment or
        /// storage index.
        /// </summary>
        private PlayerInventory _inventory;

        // common
        private int _currentSpiritPoints = 0;
        /// <summary>
        /// Bloom's portrait. Only its NonRecursivePosition is moved, by Intro and Outro.
        /// </summary>
        private AnimatedObjectControl _bloomPortrait;
        /// <summary>
        /// Shows both the how-to text in SelectItem and Bloom's queued lines. It takes menu focus
        /// while Bloom is talking.
        /// </summary>
        private DialogControl _dialogControl;
        /// <summary>
        /// State entered when the dialog queue runs dry. It is reset to Outro on leaving
        /// TalkingToBloom and in Reset, so Outro is the default unless a caller picks SelectItem.
        /// </summary>
        private byte _stateAfterDialog = (byte)WorkshopMenuStates.Outro;
        /// <summary>
        /// Set when a save flag was changed before a dialog. TalkingToBloom requests the save once
        /// all queued lines have played, then clears this flag.
        /// </summary>
        private bool _needsToSaveAfterDialog = false;
        private MenuTitleHeader _workshopTitle;

        // workshop select item
        private MenuTextControl _weaponListWeaponsHeading;
        private MenuTextControl _weaponListSpiritPointsHeading;
        /// <summary>
        /// Holds one WeaponToggleSelectionItem per non-ultimate weapon. Each item's Tag is a pair
        /// of sub-inventory type and index within that sub-inventory.
        /// </summary>
        private SelectionMenuControl _weaponListSelectionMenu;
        /// <summary>
        /// Frame behind the weapon list, shown and hidden together with the list.
        /// </summary>
        private MenuObject _weaponListBox;
        private NinePatchControl _weaponPreviewBox;
        private WeaponRendererControl _weaponPreviewRenderer;
        private GroupControl _spiritBarGroup;
        /// <summary>
        /// Fill shows the ticked burden divided by the next requirement. Tick compares its
        /// CurrentRatio between frames to animate the counter text.
        /// </summary>
        private AnimatedGaugeBar _spiritPointsGauge;
        private MenuTextControl _spiritPointsNeededLabel;
        /// <summary>
        /// Counter text. Its localized format takes {0} as the displayed points and {1} as the
        /// requirement. Tick writes the result to OverrideString, and clearing that string forces
        /// Tick to rebuild it.
        /// </summary>
        private MenuTextControl _spiritPointsOutOfTotal;
        /// <summary>
        /// Prompt that blinks in Tick once the gauge has settled with the ticked points at or above
        /// the requirement.
        /// </summary>
        private MenuTextControl _upgradeActionLabel;
        private MenuTextControl _upgradesRemainingLabel;
        /// <summary>
        /// Remaining upgrades, clamped at zero by UpdateSpiritPoints.
        /// </summary>
        private FloatTextControl _upgradesRemainingValue;
        /// <summary>
        /// Summary panel of required and owned spirit points. It is visible outside SelectItem,
        /// where the spirit bar group replaces it.
        /// </summary>
        private GroupControl _summaryGroup;
        private MenuTextControl _summarySpiritPointsNeededLabel;
        private FloatTextControl _summarySpiritPointsNeededValue;
        private MenuTextControl _summarySpiritPointsCurrentLabel;
        private FloatTextControl _summarySpiritPointsCurrentValue;
        /// <summary>
        /// Grows only while the upgrade prompt blinks. It returns to zero whenever the condition
        /// fails, so each new blink starts in the visible half.
        /// </summary>
        private float _upgradeActionBlinkTimer = 0.0f;
        /// <summary>
        /// Shared timer reused by Intro, every timed upgrade sub-step and Outro. Each user sets it
        /// to zero on entry or on moving to the next sub-step.
        /// </summary>
        private float _localTimer = 0.0f;
        /// <summary>
        /// Queue of dialog lines. AddDialog appends to the end and TalkingToBloom takes from the
        /// front with PopFront.
        /// </summary>
        private List<LocID> _bloomDialogTexts = new List<LocID>();

        // workshop upgrade sequence
        private UpgradeSequenceStates _upgradeSequenceState;
        /// <summary>
        /// Paladin HUD, drawn by hand in the upgrade sequence's RENDER step and slid vertically
        /// during PaladinShow and PaladinHide.
        /// </summary>
        private GroupControl _paladinHUD;
        /// <summary>
        /// Energy bar whose width grows with rank, so a higher max HP looks longer.
        /// </summary>
        private AnimatedGaugeBar _paladinEnergy;
        /// <summary>
        /// Right bracket of the energy bar. It is moved each time the bar's width changes so that
        /// it sits on the bar's right end.
        /// </summary>
        private AnimatedObjectControl _paladinHealthBarBracketRight;
        /// <summary>
        /// Paladin sprite, ticked and drawn only inside the upgrade sequence. Init loads it once
        /// and Reset resets it for each visit.
        /// </summary>
        private AnimatedObject2d _paladinAnim = new AnimatedObject2d();
        /// <summary>
        /// Bar width from the layout, captured in Init. It is the rank-0 width from which every
        /// scaled width is computed.
        /// </summary>
        int _paladinEnergyInitialWidth = 0;

        /// <summary>
        /// Passes no default buttons and the layout path that Init searches for controls by name.
        /// </summary>
        public WorkshopMenu() : base(MenuButtons.None, "Menu\\Project\\WorkshopMenu")
        {
        }

        /// <summary>
        /// Looks up every control by name in the loaded layout and casts it to its expected type.
        /// It then prepares the paladin animation and subscribes to its messages. Reset and the
        /// state handlers use these fields without null checks, so Init must run first.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Loads the list item assets before RepopulateWeaponsList creates any items.
            WeaponToggleSelectionItem.LoadAssets();
            
            _bloomPortrait = (AnimatedObjectControl)_menu.GetGameObjectByName("BloomPortrait");
            _dialogControl = (DialogControl)_menu.GetGameObjectByName("DialogControl");
            _workshopTitle = (MenuTitleHeader)_menu.GetGameObjectByName("MenuTitleHeader");

            _weaponListWeaponsHeading = (MenuTextControl)_menu.GetGameObjectByName("WeaponsHeading");
            _weaponListSpiritPointsHeading = (MenuTextControl)_menu.GetGameObjectByName("SpiritPointsHeading");
            _weaponListSelectionMenu = (SelectionMenuControl)_menu.GetGameObjectByName("WeaponListSelectionMenu");
            _weaponListBox = (NinePatchControl)_menu.GetGameObjectByName("WeaponListBox");
            _weaponPreviewBox = (NinePatchControl)_menu.GetGameObjectByName("WeaponPreviewBox");
            _weaponPreviewRenderer = (WeaponRendererControl)_menu.GetGameObjectByName("WeaponPreview");
            _spiritBarGroup = (GroupControl)_menu.GetGameObjectByName("SpiritBarGroup");
            _spiritPointsGauge = (AnimatedGaugeBar)_menu.GetGameObjectByName("SpiritPointsBar");
            _spiritPointsNeededLabel = (MenuTextControl)_menu.GetGameObjectByName("SpiritPointsNeededLabel");
            _upgradeActionLabel = (MenuTextControl)_menu.GetGameObjectByName("UpgradeActionLabel");
            _spiritPointsOutOfTotal = (MenuTextControl)_menu.GetGameObjectByName("SpiritPointsOutOfTotal");
            _upgradesRemainingLabel = (MenuTextControl)_menu.GetGameObjectByName("UpgradesRemainingLabel");
            _upgradesRemainingValue = (FloatTextControl)_menu.GetGameObjectByName("UpgradesRemainingValue");
            _summaryGroup = (GroupControl)_menu.GetGameObjectByName("SummaryGroup");
            _summarySpiritPointsNeededLabel = (MenuTextControl)_menu.GetGameObjectByName("SummarySpiritPointsNeededLabel");
            _summarySpiritPointsNeededValue = (FloatTextControl)_menu.GetGameObjectByName("SummarySpiritPointsNeededValue");
            _summarySpiritPointsCurrentLabel = (MenuTextControl)_menu.GetGameObjectByName("SummarySpiritPointsCurrentLabel");
            _summarySpiritPointsCurrentValue = (FloatTextControl)_menu.GetGameObjectByName("SummarySpiritPointsCurrentValue");

            _paladinHUD = (GroupControl)_menu.GetGameObjectByName("PaladinHUD");
            _paladinEnergy = (AnimatedGaugeBar)_menu.GetGameObjectByName("PaladinEnergy");
            _paladinHealthBarBracketRight = (AnimatedObjectControl)_menu.GetGameObjectByName("PaladinHealthBarBracketRight");
            // Taken before any rank scaling changes Width, so later scaling uses the layout's
            // width.
            _paladinEnergyInitialWidth = _paladinEnergy.Width;

            _paladinAnim.AnimationSetPath = PALADIN_ANIM_PATH;
            _paladinAnim.Init();
            // Routes animation messages, such as footstep cues, to PaladinAnimMessageTriggered.
            _paladinAnim.AnimMessageTriggered += PaladinAnimMessageTriggered;
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        /// <summary>
        /// Registers one handler per WorkshopMenuStates value, in enum order, after whatever the
        /// base class adds.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateIntro));

            _fsm.AddState(new FSM.State(StateSelectItem));
            _fsm.AddState(new FSM.State(StateUpgradeSequence));
            _fsm.AddState(new FSM.State(StateTalkingToBloom));
            _fsm.AddState(new FSM.State(StateOutro));
        }

        /// <summary>
        /// Prepares one visit. It hides the list, preview, spirit bar and paladin HUD and shows the
        /// summary. It then takes the first player's save, or fetches the story slot save when the
        /// player has none. The weapon list, gauge and summary are built before Intro starts, and
        /// the dialog queue and its follow-up state are cleared from any earlier visit.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            _currentSpiritPoints = 0;

            _paladinHUD.Visible = false;
            _weaponListBox.Visible = false;
            _weaponPreviewRenderer.Visible = false;
            _spiritBarGroup.Visible = false;
            _summaryGroup.Visible = true;

            ActiveButtons = MenuButtons.None;
            _menu.Focus = null;
            _playerInfo = PlayerManager.Singleton.Players.FirstOrDefault();
            // Casting a null Save gives null, and the branch below then replaces it.
            _save = (SaveGame)_playerInfo.Save;
            if (_playerInfo.Save == null)
            {
                // Fetches the story-slot save for this player's ID and flags it for loading,
                // saving and use. It is attached to the player so later visits reuse it.
                _save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>((int)_playerInfo.PlayerID, SaveSlot.Story);
                _save.RequestLoad = true;
                _save.SaveDisabled = false;
                _save.Used = true;
                _playerInfo.Save = _save;
            }
            _inventory = _save.Inventory;
            // Built before UpdateSpiritPoints, which iterates the list items to set their disabled
            // flags.
            RepopulateWeaponsList();
            // Snaps the gauge to its starting value without animation.
            UpdateSpiritPoints(false);
            UpdateSummary();
            _upgradeActionBlinkTimer = 0.0f;

            _paladinAnim.Reset();

            _bloomDialogTexts.Clear();
            _stateAfterDialog = (byte)WorkshopMenuStates.Outro;
            _needsToSaveAfterDialog = false;

            GameInfo.Singleton.PlayMusic("Panzer_Laboratory");
            // Set last so that Intro's ENTER runs with every field above already reset.
            _fsm.SetState((byte)WorkshopMenuStates.Intro);
        }

        /// <summary>
        /// Plays a footstep sound for each "Step" message, but only while the paladin's X lies
        /// within 16 pixels beyond either screen edge. Steps during the walk from far off-screen
        /// stay silent.
        /// </summary>
        private void PaladinAnimMessageTriggered(object sender, AnimMessageEventArgs e)
        {
            if (e.Message == "Step")
            {
                // dont play footsteps off screen
                if (_paladinAnim.Position2D.X > -16 && _paladinAnim.Position2D.X < EngineSettings.Singleton.GameResolution.X + 16)
                {
                    AudioManager.Singleton.PlaySound(MenuSounds.WORKSHOP_PALADIN_STEP_SOUND);
                }
            }
        }

        /// <summary>
        /// At the rank limit the needed value shows "-". Otherwise StringValue is cleared and Value
        /// is set to the requirement for the current rank. The current value shows the whole
        /// inventory's CurrentSpiritBurden, not just the ticked weapons.
        /// </summary>
        private void UpdateSummary()
        {
            bool isMaxClassic = _save.IsPaladinUpgradedToCurrentMax();
            if (isMaxClassic)
            {
                _summarySpiritPointsNeededValue.StringValue = "-";
            }
            else
            {
                _summarySpiritPointsNeededValue.StringValue = "";
                _summarySpiritPointsNeededValue.Value = GameSettings.Singleton.GetNextWorkshopUpgradeSpiritPointsRequirement(_save.Status.PaladinHealthUpgradeCount);
            }

            _summarySpiritPointsCurrentValue.Value = _inventory.CurrentSpiritBurden;
        }

        /// <summary>
        /// Sums the burden of ticked weapons, but only while in SelectItem; in other states the sum
        /// stays 0. Unless the paladin is at max, every unticked item is disabled once the sum
        /// meets the requirement. Example: requirement 100 with 60 and 50 ticked gives 110, so the
        /// gauge is capped at 100/100 = 1.0 and all other items are disabled. Remaining upgrades
        /// are the remix or classic rank limit minus the current rank, floored at 0.
        /// </summary>
        private void UpdateSpiritPoints(bool animated)
        {
            _currentSpiritPoints = 0;
            bool isMax = _save.IsPaladinUpgradedToCurrentMax();

            if (_fsm.IsInState((byte)WorkshopMenuStates.SelectItem))
            {
                foreach (WeaponToggleSelectionItem selection in _weaponListSelectionMenu.Items)
                {
                    KeyValuePair<PlayerInventory.SubInventoryType, int> data = (KeyValuePair<PlayerInventory.SubInventoryType, int>)selection.Tag;
                    Weapon weapon = data.Key == PlayerInventory.SubInventoryType.Equipment ? _inventory.GetEquippedWeapon(data.Value) : _inventory.GetStorageWeapon(data.Value);

                    if (selection.Checked)
                    {
                        _currentSpiritPoints += weapon.SpiritBurden;
                    }
                }
            }

            bool overMaxSpirits = _currentSpiritPoints >= GameSettings.Singleton.GetNextWorkshopUpgradeSpiritPointsRequirement(_save.Status.PaladinHealthUpgradeCount);
            foreach (WeaponToggleSelectionItem selection in _weaponListSelectionMenu.Items)
            {
                selection.Disabled = !isMax && overMaxSpirits && !selection.Checked;
            }

            int spirits = GameSettings.Singleton.GetNextWorkshopUpgradeSpiritPointsRequirement(_save.Status.PaladinHealthUpgradeCount);
            // Capping at the requirement keeps the bar from overfilling when the ticked total
            // overshoots.
            int displayedSpirits = Math.Min(_currentSpiritPoints, spirits);
            _spiritPointsGauge.SetRatio((float)displayedSpirits / (float)spirits, animated ? SPIRIT_POINTS_BAR_ANIMATION_SPEED : 0.0f);
            // Example: limit 5 with rank 3 shows 2. A rank above the limit shows 0 rather than a
            // negative number.
            _upgradesRemainingValue.Value = Math.Max((_save.IsRemixModeEnabled() ? GameSettings.Singleton.WorkshopUpgradeMaxRankOverall : GameSettings.Singleton.WorkshopUpgradeMaxRankClassic) - _save.Status.PaladinHealthUpgradeCount, 0);
        }

        /// <summary>
        /// Reads the gauge ratio before base.Tick so that a change during the base update shows up
        /// as a difference. The counter text is rebuilt only on such a change or when its override
        /// is empty.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            float oldBarRatio = _spiritPointsGauge.CurrentRatio;
            base.Tick(deltaTime);

            int spirits = GameSettings.Singleton.GetNextWorkshopUpgradeSpiritPointsRequirement(_save.Status.PaladinHealthUpgradeCount);
            if (oldBarRatio != _spiritPointsGauge.CurrentRatio || String.IsNullOrEmpty(_spiritPointsOutOfTotal.OverrideString))
            {
                // While the gauge animates, the number follows the bar: requirement 80 at ratio
                // 0.5 shows 40, truncated toward zero. Once progress reaches 1 it shows the exact
                // ticked sum, capped at the requirement.
                int displayedSpirits = Math.Min(_spiritPointsGauge.RatioAnimationProgress >= 1.0f ? _currentSpiritPoints : (int)(_spiritPointsGauge.CurrentRatio * spirits), spirits);
                String format = _spiritPointsOutOfTotal.Text.GetString();
                _spiritPointsOutOfTotal.OverrideString = string.Format(format, displayedSpirits, spirits);
            }

            if (_spiritPointsGauge.RatioAnimationProgress >= 1.0f && _currentSpiritPoints >= spirits)
            {
                // Visible in the first half of each 1.2 s cycle. For example, a timer of 0.7 gives
                // 0.7, so the label is hidden; 1.3 gives 0.1, so it is visible.
                _upgradeActionLabel.Visible = _upgradeActionBlinkTimer % (UPGRADE_ACTION_BLINK_INTERVAL * 2.0f) < UPGRADE_ACTION_BLINK_INTERVAL;
                _upgradeActionBlinkTimer += deltaTime;
            }
            else
            {
                _upgradeActionLabel.Visible = false;
                _upgradeActionBlinkTimer = 0.0f;
            }
        }

        /// <summary>
        /// Defers to the base class whether or not the state machine has just changed.
        /// </summary>
        public override bool Accept(bool mouseClick)
        {
            if (_fsm.HasChanged)
            {
                return base.Accept(mouseClick);
            }

            WorkshopMenuStates state = (WorkshopMenuStates)_fsm.CurrentState;

            return base.Accept(mouseClick);
        }

        /// <summary>
        /// In SelectItem, cancel leaves for Outro without any dialog. On a frame where the state
        /// machine has just changed, the state check is skipped and only the base class reacts.
        /// </summary>
        public override bool Cancel()
        {
            if (_fsm.HasChanged)
            {
                return base.Cancel();
            }

            WorkshopMenuStates state = (WorkshopMenuStates)_fsm.CurrentState;
            if (state == WorkshopMenuStates.SelectItem)
            {
                // cancel works whether sub menu is focused or not, so check current state instead
                _fsm.ChangeState((int)WorkshopMenuStates.Outro);
            }

            return base.Cancel();
        }

        /// <summary>
        /// Starts the upgrade only in SelectItem and only when the ticked burden meets the next
        /// rank's requirement. On a frame where the state has just changed, the method returns
        /// without doing anything.
        /// </summary>
        public override void MenuActionX()
        {
            if (_fsm.HasChanged)
            {
                return;
            }

            WorkshopMenuStates state = (WorkshopMenuStates)_fsm.CurrentState;
            if (state == WorkshopMenuStates.SelectItem)
            {
                if (_currentSpiritPoints >= GameSettings.Singleton.GetNextWorkshopUpgradeSpiritPointsRequirement(_save.Status.PaladinHealthUpgradeCount))
                {
                    AudioManager.Singleton.PlaySound(MenuSounds.WORKSHOP_CONFIRM_UPGRADE_SOUND);

                    _fsm.ChangeState((int)WorkshopMenuStates.UpgradeSequence);
                }
            }
            base.MenuActionY();
        }

        /// <summary>
        /// Appends every line of the chosen row, so calls stack. For example, FirstVisit followed
        /// by HasEnough queues two lines before SelectItem opens.
        /// </summary>
        private void AddDialog(BloomDialogTexts text)
        {
            _bloomDialogTexts.AddRange(BLOOM_DIALOG_TEXTS[(int)text]);
        }

        /// <summary>
        /// Queues the row's lines, then opens TalkingToBloom with SelectItem as the follow-up
        /// state.
        /// </summary>
        private void StartDialogSendToSelectItem(BloomDialogTexts text)
        {
            AddDialog(text);
            _stateAfterDialog = (byte)WorkshopMenuStates.SelectItem;
            _fsm.ChangeState((int)WorkshopMenuStates.TalkingToBloom);
        }

        /// <summary>
        /// Queues the row's lines, then opens TalkingToBloom with Outro as the follow-up state.
        /// </summary>
        private void StartDialogSendToOutro(BloomDialogTexts text)
        {
            AddDialog(text);
            _stateAfterDialog = (byte)WorkshopMenuStates.Outro;
            _fsm.ChangeState((int)WorkshopMenuStates.TalkingToBloom);
        }

        /// <summary>
        /// Compares the whole inventory's burden, not a selection, with the next rank's
        /// requirement. If it is enough, the dialog leads to SelectItem. Otherwise the dialog leads
        /// to Outro, and a true HasViewedPopupWorkshop is reset to false and marked to be saved
        /// once the dialog ends.
        /// </summary>
        private void CheckHasEnoughAndStartDialog(BloomDialogTexts hasEnough, BloomDialogTexts notEnough)
        {
            if (_inventory.CurrentSpiritBurden >= GameSettings.Singleton.GetNextWorkshopUpgradeSpiritPointsRequirement(_save.Status.PaladinHealthUpgradeCount))
            {
                StartDialogSendToSelectItem(hasEnough);
            }
            else
            {
                if (_save.HasViewedPopupWorkshop == true)
                {
                    _save.HasViewedPopupWorkshop = false;
                    _needsToSaveAfterDialog = true;
                }
                StartDialogSendToOutro(notEnough);
            }
        }

        /// <summary>
        /// Runs at the end of the upgrade sequence. For each ticked weapon it adds the weapon's
        /// MaxDurability to the remix or classic release total, then removes the weapon. Items are
        /// walked from last to first: within each sub-inventory, the tags hold indices that
        /// increase down the list, so if a removal shifts later entries down, the lower indices
        /// still to be visited stay valid. The rank then rises by one, a save is requested and the
        /// next dialog is chosen.
        /// </summary>
        private void DoneUpgradeSequence()
        {
            for (int i = _weaponListSelectionMenu.Items.Count - 1; i >= 0; i--)
            {
                WeaponToggleSelectionItem selection = (WeaponToggleSelectionItem)_weaponListSelectionMenu.Items[i];
                KeyValuePair<PlayerInventory.SubInventoryType, int> data = (KeyValuePair<PlayerInventory.SubInventoryType, int>)selection.Tag;
                bool equipment = (PlayerInventory.SubInventoryType)data.Key == PlayerInventory.SubInventoryType.Equipment;
                int index = data.Value;
                Weapon weapon = equipment ? _inventory.GetEquippedWeapon(index) : _inventory.GetStorageWeapon(index); // assumes only weapons

                // grant score
                if (selection.Checked)
                {
                    // The release score goes to the remix or classic total according to the
                    // current story mode, not the save's remix flag.
                    if (GameInfo.Singleton.IsStoryModeRemixed)
                    {
                        _save.SpiritsReleasedRemixed += weapon.MaxDurability;
                    }
                    else
                    {
                        _save.SpiritsReleasedClassic += weapon.MaxDurability;
                    }

                    // release item
                    if (equipment)
                    {
                        _inventory.RemoveEquippedWeapon(index);
                    }
                    else
                    {
                        _inventory.RemoveStorageWeapon(index);
                    }
                }
            }

            // upgrade paladin and save
            _save.Status.PaladinHealthUpgradeCount += 1;
            // Requested after the removals and the rank change so that both are written together.
            _save.RequestSave = true;
            _save.SaveDisabled = false;

            // Still in UpgradeSequence here, so the ticked sum is 0 and the summary shows the new
            // rank's requirement and the remaining burden.
            UpdateSpiritPoints(false);
            UpdateSummary();
            bool isMaxClassic = _save.IsPaladinUpgradedToCurrentMax();
            bool isMaxRemix = _save.IsPaladinUpgradedToOverallMax();
            // An overall-max rank unlocks the achievement and ends in Outro, and a classic-max
            // rank ends in Outro. Otherwise an "upgraded" line is queued (the first-time line when
            // the rank is now 1), followed by the has-enough check on the weapons that remain.
            if (isMaxClassic == true)
            {
                if (isMaxRemix == true)
                {
                    StartDialogSendToOutro(BloomDialogTexts.UpgradedOverallMax);

                    AchievementData.Unlock(AchievementID.PowerArmor);
                }
                else
                {
                    StartDialogSendToOutro(BloomDialogTexts.UpgradedClassicMax);
                }
            }
            else
            {
                if (_save.Status.PaladinHealthUpgradeCount == 1)
                {
                    AddDialog(BloomDialogTexts.UpgradedFirstTime);
                }
                else
                {
                    AddDialog(BloomDialogTexts.UpgradedNextTime);
                }
                CheckHasEnoughAndStartDialog(BloomDialogTexts.HasEnoughAfterUpgrade, BloomDialogTexts.NotEnoughAfterUpgrade);
            }
        }
        /// <summary>
        /// Select callback for each list item. Unticking is allowed every time. Ticking is refused
        /// at the rank limit or when the ticked sum already meets the requirement. Example:
        /// requirement 100 and sum 90 lets a 30-point weapon be ticked, making 120, after which
        /// UpdateSpiritPoints disables the rest.
        /// </summary>
        private void WeaponToggleSelected(SelectionItem selection)
        {
            WeaponToggleSelectionItem item = (WeaponToggleSelectionItem)selection;

            KeyValuePair<PlayerInventory.SubInventoryType, int> data = (KeyValuePair<PlayerInventory.SubInventoryType, int>)item.Tag;
            bool equipment = (PlayerInventory.SubInventoryType)data.Key == PlayerInventory.SubInventoryType.Equipment;
            int index = data.Value;
            Weapon weapon = equipment ? _inventory.GetEquippedWeapon(index) : _inventory.GetStorageWeapon(index); // assumes only weapons

            if (item.Checked)
            {
                item.Checked = false;
                selection.Refresh();
                UpdateSpiritPoints(true);
            }
            else
            {
                if (_save.IsPaladinUpgradedToCurrentMax() || _currentSpiritPoints >= GameSettings.Singleton.GetNextWorkshopUpgradeSpiritPointsRequirement(_save.Status.PaladinHealthUpgradeCount))
                    return;

                item.Checked = true;
                selection.Refresh();
                UpdateSpiritPoints(true);
            }
        }

        /// <summary>
        /// Rebuilds the list, equipped weapons first and then storage, skipping ultimate weapons.
        /// Each tag stores the index within its own sub-inventory, not the list position, so a
        /// skipped weapon leaves a gap in list positions but not in indices.
        /// </summary>
        private void RepopulateWeaponsList()
        {
            _weaponListSelectionMenu.Clear();

            FontID itemFont = new FontID();
            for (int i = 0; i < _inventory.GetEquippedWeaponCount(); ++i)
            {
                Weapon weapon = _inventory.GetEquippedWeapon(i);
                if (!weapon.Info.IsUltimate)
                {
                    _weaponListSelectionMenu.Add(new WeaponToggleSelectionItem(weapon, itemFont, INVENTORY_CHECK_OFFSET, INVENTORY_TEXT_OFFSET, WeaponSelectionItem.ValueColumnTypes.SpiritBurden, INVENTORY_BURDEN_OFFSET)
                    {
                        Tag = new KeyValuePair<PlayerInventory.SubInventoryType, int>(PlayerInventory.SubInventoryType.Equipment, i),
                        SelectCallback = WeaponToggleSelected
                    });
                }
            }
            for (int i = 0; i < _inventory.GetStorageWeaponCount(); ++i)
            {
                Weapon weapon = _inventory.GetStorageWeapon(i);
                if (!weapon.Info.IsUltimate)
                {
                    _weaponListSelectionMenu.Add(new WeaponToggleSelectionItem(weapon, itemFont, INVENTORY_CHECK_OFFSET, INVENTORY_TEXT_OFFSET, WeaponSelectionItem.ValueColumnTypes.SpiritBurden, INVENTORY_BURDEN_OFFSET)
                    {
                        Tag = new KeyValuePair<PlayerInventory.SubInventoryType, int>(PlayerInventory.SubInventoryType.Storage, i),
                        SelectCallback = WeaponToggleSelected
                    });
                }
            }
        }
        /// <summary>
        /// Shows the selected item's weapon in the preview. The preview is hidden when nothing is
        /// selected or the looked-up weapon is null.
        /// </summary>
        private void RefreshWeaponPreview()
        {
            SelectionItem selection = _weaponListSelectionMenu.SelectedItem;
            if (selection != null)
            {
                KeyValuePair<PlayerInventory.SubInventoryType, int> data = (KeyValuePair<PlayerInventory.SubInventoryType, int>)selection.Tag;
                Weapon weapon = data.Key == PlayerInventory.SubInventoryType.Equipment ? _inventory.GetEquippedWeapon(data.Value) : _inventory.GetStorageWeapon(data.Value);
                if (weapon != null)
                {
                    _weaponPreviewRenderer.Visible = true;
                    _weaponPreviewRenderer.WeaponRenderer.Weapon = weapon;
                }
                else
                {
                    _weaponPreviewRenderer.Visible = false;
                }
            }
            else
            {
                _weaponPreviewRenderer.Visible = false;
            }
        }

        /// <summary>
        /// ENTER hides the list, parks the portrait 24 pixels left and requests a 0.5 s fade in.
        /// EXECUTE waits for the fade to finish, then eases the portrait home. When the slide ends
        /// it picks the dialog: overall max first, then classic max, then first visit or return,
        /// with the last two followed by the has-enough check.
        /// </summary>
        private void StateIntro(FSM.StateStep stepType, float deltaTime)
        {
            switch (stepType)
            {
                case FSM.StateStep.ENTER:
                    {
                        _weaponListSelectionMenu.Visible = false;
                        _weaponListBox.Visible = false;
                        _menu.Focus = null;

                        _localTimer = 0.0f;
                        _bloomPortrait.NonRecursivePosition = _bloomPortrait.InitialPosition + BLOOM_SLIDE_IN_BEFORE_OFFSET;

                        ContextManager.Singleton.RequestFadeIn(0.5f);
                    }
                    break;

                case FSM.StateStep.EXECUTE:
                    if (ContextManager.Singleton.Fadestate != FadeState.Neutral)
                    {
                        break;
                    }

                    float ratio = ParisMath.Clamp(_localTimer / BLOOM_SLIDE_IN_DURATION, 0.0f, 1.0f);
                    // Example: a linear ratio of 0.25 gives -(cos(π/4) - 1)/2 ≈ 0.146, so the
                    // portrait is still about 20.5 px left of home. A ratio of 0.5 gives 0.5, and
                    // 1 gives exactly 1.
                    ratio = -((float)Math.Cos(ratio * Math.PI) - 1f) / 2f; // cosine easing in out
                    _bloomPortrait.NonRecursivePosition = _bloomPortrait.InitialPosition + BLOOM_SLIDE_IN_BEFORE_OFFSET * (1f - ratio);

                    // Advanced after positioning, so the first executed frame places the portrait
                    // at the full offset.
                    _localTimer += deltaTime;

                    // The clamp makes the eased value reach exactly 1, because cos(π) is -1, so
                    // this test ends the slide.
                    if (ratio >= 1.0f)
                    {
                        if (_save.IsPaladinUpgradedToOverallMax() == true)
                        {
                            StartDialogSendToOutro(BloomDialogTexts.CameBackOverallMax);
                            break;
                        }
                        if (_save.IsPaladinUpgradedToCurrentMax() == true)
                        {
                            StartDialogSendToOutro(BloomDialogTexts.CameBackClassicMax);
                            break;
                        }

                        // The visited flag is set now but saved only after the dialog, through
                        // _needsToSaveAfterDialog.
                        if (_save.WorkshopHasVisitedBefore == false)
                        {
                            _save.WorkshopHasVisitedBefore = true;
                            _needsToSaveAfterDialog = true;
                            AddDialog(BloomDialogTexts.FirstVisit);

                            CheckHasEnoughAndStartDialog(BloomDialogTexts.HasEnough, BloomDialogTexts.NotEnough);
                        }
                        else
                        {
                            AddDialog(BloomDialogTexts.CameBack);

                            CheckHasEnoughAndStartDialog(BloomDialogTexts.HasEnough, BloomDialogTexts.NotEnough);
                        }

                        break;
                    }

                    break;
            }
        }

        /// <summary>
        /// ENTER swaps the summary for the spirit bar and clears the counter override so Tick
        /// rewrites it. It plays the how-to text without a controller, rebuilds the list (after an
        /// upgrade the removed weapons must disappear) and focuses the list. EXECUTE refreshes the
        /// preview when the selection changes. EXIT stops the how-to text and hides the list.
        /// </summary>
        private void StateSelectItem(FSM.StateStep stepType, float deltaTime)
        {
            switch (stepType)
            {
                case FSM.StateStep.ENTER:
                    {
                        _summaryGroup.Visible = false;
                        _spiritBarGroup.Visible = true;
                        _weaponListBox.Visible = true;
                        _weaponListSelectionMenu.Visible = true;
                        _weaponPreviewRenderer.Visible = true;
                        _spiritPointsOutOfTotal.OverrideString = "";
                        _dialogControl.Dlg.Play(String.Format(HOW_TO_TEXT.GetString(), GameSettings.Singleton.WorkshopUpgradePaladinMaxHPBonusPerRank), null);

                        RepopulateWeaponsList();
                        UpdateSpiritPoints(false);
                        _weaponListSelectionMenu.Refresh();

                        _menu.Focus = _weaponListSelectionMenu;
                        RefreshWeaponPreview();
                    }
                    break;

                case FSM.StateStep.EXECUTE:

                    if (_weaponListSelectionMenu.HasChanged)
                    {
                        RefreshWeaponPreview();
                    }

                    break;

                case FSM.StateStep.EXIT:
                    _dialogControl.Dlg.Stop();
                    _weaponListBox.Visible = false;
                    _weaponPreviewRenderer.Visible = false;
                    _menu.Focus = null;
                    break;
            }
        }

        /// <summary>
        /// ENTER parks the paladin and HUD at (-999, -999), sizes the energy bar for the current
        /// rank, dims the music and fades to black over 0.3 s. EXECUTE then steps through
        /// UpgradeSequenceStates, each timed step restarting _localTimer, and hands over to
        /// DoneUpgradeSequence once the menu has faded back in.
        /// </summary>
        private void StateUpgradeSequence(FSM.StateStep stepType, float deltaTime)
        {
            switch (stepType)
            {
                case FSM.StateStep.ENTER:
                    {
                        _menu.Focus = null;

                        _localTimer = 0.0f;
                        _upgradeSequenceState = UpgradeSequenceStates.FadeOutMenu;

                        _paladinAnim.CurrentAnimationName = "Walk";
                        var pos = new Vector2(-999f, -999f);
                        _paladinAnim.SetPosition(pos);
                        _paladinHUD.Position2D = pos;

                        int initialRank = _save.Status.PaladinHealthUpgradeCount;
                        // Width grows by rank times bonus over base HP. Example: width 100, rank
                        // 2, bonus 25, HP 100 gives 100 × (1 + 50/100) = 150.
                        _paladinEnergy.Width = (int)((float)_paladinEnergyInitialWidth * (1f + (float)(initialRank * GameSettings.Singleton.WorkshopUpgradePaladinMaxHPBonusPerRank) / GameSettings.Singleton.PaladinHP));
                        _paladinEnergy.SetRatio(1f, 1f, AnimatedGaugeBar.AnimationMethod.ByWidth);
                        Vector3 displacement = _paladinHealthBarBracketRight.InitialPosition - _paladinEnergy.InitialPosition;
                        int widthGain = _paladinEnergy.Width - _paladinEnergyInitialWidth;
                        // Keeps the bracket at its layout distance from the bar, shifted right by
                        // the extra width (50 px in the example above).
                        _paladinHealthBarBracketRight.Position = _paladinEnergy.Position + displacement + widthGain * Vector3.UnitX;

                        ContextManager.Singleton.RequestFadeOut(0.3f, Color.Black, false);
                        AudioManager.Singleton.MusicDimVolume = 0.6f;
                }
                    break;

                case FSM.StateStep.EXECUTE:

                    _paladinAnim.Tick(deltaTime);

                    switch (_upgradeSequenceState)
                    {
                        // After the fade-out completes, an instant fade in removes the overlay.
                        // From then on the black box drawn in RENDER hides the menu.
                        case UpgradeSequenceStates.FadeOutMenu:
                            if (ContextManager.Singleton.Fadestate == FadeState.OUT)
                            {
                                _localTimer = 0f;
                                ContextManager.Singleton.RequestFadeIn(0.0f);
                                _upgradeSequenceState = UpgradeSequenceStates.PaladinShow;
                            }
                            break;

                        // Over 1.8 s the HUD drops from 100 px above its place, and the paladin
                        // walks from half a screen off the left edge to the center. Example at
                        // 320×180: from (-160, 90) to (160, 90).
                        case UpgradeSequenceStates.PaladinShow:
                            // slide in paladin and menu
                            float paladinShowTime = 1.8f;
                            float paladinShowRatio = ParisMath.Clamp(_localTimer / paladinShowTime, 0.0f, 1.0f);
                            _localTimer += deltaTime;

                            _paladinHUD.Visible = true;
                            _paladinHUD.Position = _paladinHUD.InitialPosition - 100f * Vector3.UnitY * (1f - paladinShowRatio);
                            _paladinAnim.SetPosition(EngineSettings.Singleton.GameResolution / 2f * paladinShowRatio + (EngineSettings.Singleton.GameResolution / 2f - EngineSettings.Singleton.GameResolution.X * Vector2.UnitX) * (1f - paladinShowRatio));
                            if (paladinShowRatio >= 1.0f)
                            {
                                _localTimer = 0;
                                _upgradeSequenceState = UpgradeSequenceStates.PaladinPreUpgrade;
                                _paladinAnim.CurrentAnimationName = "Idle";
                            }
                            break;

                        // Idles for 0.5 s, then plays the flash sound as the flash step begins.
                        case UpgradeSequenceStates.PaladinPreUpgrade:
                            float paladinPreUpgradeTime = 0.5f;
                            _localTimer += deltaTime;
                            if (_localTimer >= paladinPreUpgradeTime)
                            {
                                _localTimer = 0;
                                _upgradeSequenceState = UpgradeSequenceStates.PaladinUpgrade;
                                AudioManager.Singleton.PlaySound(MenuSounds.WORKSHOP_FLASH_SOUND);
                            }
                            break;

                        // For 0.2 s the paladin is tinted black while RENDER fills the screen with
                        // white, giving a silhouette flash. The save's rank is not raised until
                        // DoneUpgradeSequence, so the new rank is the current one plus 1.
                        case UpgradeSequenceStates.PaladinUpgrade:
                            float paladinUpgradeTime = 0.2f;
                            _localTimer += deltaTime;
                            _paladinAnim.AnimColor = Color.Black;
                            if (_localTimer >= paladinUpgradeTime)
                            {
                                _localTimer = 0;
                                _paladinAnim.AnimColor = Color.White;
                                _upgradeSequenceState = UpgradeSequenceStates.PaladinPostUpgrade;

                                int rank = _save.Status.PaladinHealthUpgradeCount + 1;
                                _paladinEnergy.Width = (int)((float)_paladinEnergyInitialWidth * (1f + (float)(rank * GameSettings.Singleton.WorkshopUpgradePaladinMaxHPBonusPerRank) / GameSettings.Singleton.PaladinHP));
                                // Example: HP 100, bonus 25, new rank 3 gives before 150 and after
                                // 175. The bar starts at 150/175 ≈ 0.857 of its new width and
                                // fills to 1 over 0.5 s. Max(…, 1) keeps both values at least 1,
                                // so the division cannot be by zero.
                                int before = Math.Max(GameSettings.Singleton.PaladinHP + (rank - 1) * GameSettings.Singleton.WorkshopUpgradePaladinMaxHPBonusPerRank, 1);
                                int after = Math.Max(GameSettings.Singleton.PaladinHP + rank * GameSettings.Singleton.WorkshopUpgradePaladinMaxHPBonusPerRank, 1);
                                _paladinEnergy.SetRatio((float)before / (float)after, 0f, AnimatedGaugeBar.AnimationMethod.ByWidth);
                                _paladinEnergy.SetRatio(1f, 0.5f, AnimatedGaugeBar.AnimationMethod.ByHitPoints);

                            // Moves the bracket to the widened bar's right end, as in ENTER.
                            Vector3 displacement = _paladinHealthBarBracketRight.InitialPosition - _paladinEnergy.InitialPosition;
                            int widthGain = _paladinEnergy.Width - _paladinEnergyInitialWidth;
                            _paladinHealthBarBracketRight.Position = _paladinEnergy.Position + displacement + widthGain * Vector3.UnitX;
                        }
                            break;

                        // Holds for 0.3 s, then starts the victory animation.
                        case UpgradeSequenceStates.PaladinPostUpgrade:
                            float paladinPostUpgradeTime = 0.3f;
                            _localTimer += deltaTime;
                            if (_localTimer >= paladinPostUpgradeTime)
                            {
                                _localTimer = 0;
                                _paladinAnim.CurrentAnimationName = "Victory";
                                _upgradeSequenceState = UpgradeSequenceStates.PaladinFanfare;
                            }
                            break;

                        // The 0.5 s hold begins only once the victory animation reaches its last
                        // frame or finishes. Before that the timer does not advance.
                        case UpgradeSequenceStates.PaladinFanfare:
                            float paladinFanfareTime = 0.5f;
                            if (_paladinAnim.CurrentFrameID == _paladinAnim.CurrentAnimationFrameCount - 1 || _paladinAnim.Finished == true)
                            {
                                _localTimer += deltaTime;
                                if (_localTimer >= paladinFanfareTime)
                                {
                                    _paladinAnim.CurrentAnimationName = "Idle";
                                    _localTimer = 0;
                                    _upgradeSequenceState = UpgradeSequenceStates.PaladinPostFanfare;
                                }
                            }
                            break;

                        // Holds for 0.3 s in idle, then switches to the walk animation for the
                        // exit.
                        case UpgradeSequenceStates.PaladinPostFanfare:
                            float paladinPostFanfareTime = 0.3f;
                            _localTimer += deltaTime;
                            if (_localTimer >= paladinPostFanfareTime)
                            {
                                _localTimer = 0;
                                _paladinAnim.CurrentAnimationName = "Walk";
                                _upgradeSequenceState = UpgradeSequenceStates.PaladinHide;
                            }
                            break;

                        // Over 1.8 s the HUD rises 100 px and the paladin walks from the center to
                        // half a screen past the right edge; at 320×180 that ends at (480, 90).
                        // The final frame hides both groups and starts an instant fade to black.
                        case UpgradeSequenceStates.PaladinHide:
                            // jump out paladin and menu
                            float paladinHideTime = 1.8f;
                            float paladinHideRatio = ParisMath.Clamp(_localTimer / paladinHideTime, 0.0f, 1.0f);
                            _localTimer += deltaTime;

                            _paladinHUD.Position = _paladinHUD.InitialPosition - 100f * Vector3.UnitY * paladinHideRatio;
                            _paladinAnim.SetPosition(EngineSettings.Singleton.GameResolution / 2f * (1f - paladinHideRatio) + (EngineSettings.Singleton.GameResolution / 2f + EngineSettings.Singleton.GameResolution.X * Vector2.UnitX) * paladinHideRatio);
                            if (paladinHideRatio >= 1.0f)
                            {
                                _paladinHUD.Visible = false;
                                _localTimer = 0;
                                _spiritBarGroup.Visible = false;
                                _summaryGroup.Visible = false;
                                ContextManager.Singleton.RequestFadeOut(0.0f, Color.Black, false);
                                _upgradeSequenceState = UpgradeSequenceStates.FadeInMenu;
                            }
                            break;
                        // Fades back in over 0.3 s once the screen is black. When the fade is
                        // neutral, DoneUpgradeSequence chooses the next state.
                        case UpgradeSequenceStates.FadeInMenu:
                            if (ContextManager.Singleton.Fadestate == FadeState.OUT)
                            {
                                ContextManager.Singleton.RequestFadeIn(0.3f);
                            }
                            else if (ContextManager.Singleton.Fadestate == FadeState.Neutral)
                            {
                                DoneUpgradeSequence();
                            }
                            break;

                    }

                    break;

                // Chooses the backdrop: white while flashing, nothing during the two fade steps so
                // the menu shows through the fade, and black for every other step. The HUD and the
                // paladin are drawn from PaladinShow through PaladinHide.
                case FSM.StateStep.RENDER:
                    switch (_upgradeSequenceState)
                    {
                        case UpgradeSequenceStates.PaladinUpgrade:
                            Renderer.Singleton.DrawBox(new Rectangle(0, 0, (int)EngineSettings.Singleton.GameResolution.X, (int)EngineSettings.Singleton.GameResolution.Y), Color.White);
                            break;
                        case UpgradeSequenceStates.FadeOutMenu:
                            // fade menu out
                            break;
                        case UpgradeSequenceStates.FadeInMenu:
                            // fade menu in
                            break;
                        default:
                            Renderer.Singleton.DrawBox(new Rectangle(0, 0, (int)EngineSettings.Singleton.GameResolution.X, (int)EngineSettings.Singleton.GameResolution.Y), Color.Black);       
                            break;
                    }

                    switch (_upgradeSequenceState)
                    {
                        case UpgradeSequenceStates.PaladinShow:
                        case UpgradeSequenceStates.PaladinPreUpgrade:
                        case UpgradeSequenceStates.PaladinUpgrade:
                        case UpgradeSequenceStates.PaladinPostUpgrade:
                        case UpgradeSequenceStates.PaladinFanfare:
                        case UpgradeSequenceStates.PaladinPostFanfare:
                        case UpgradeSequenceStates.PaladinHide:
                            _paladinHUD.Render();
                            _paladinAnim.Render();
                            break;
                    }
                    break;
                    
                case FSM.StateStep.EXIT:
                    // Restores full music volume that ENTER dimmed to 0.6.
                    AudioManager.Singleton.MusicDimVolume = 1f;
                    break;
            }
        }

        /// <summary>
        /// ENTER focuses the dialog, starts the first queued line with the player's controller,
        /// shows the summary and hides the list. EXECUTE starts the next line when one ends; when
        /// the queue is empty it saves if flagged and moves to _stateAfterDialog. Example: a first
        /// visit without enough points plays three lines, FirstVisit, NotEnough and NotEnoughOutro,
        /// then Outro.
        /// </summary>
        private void StateTalkingToBloom(FSM.StateStep stepType, float deltaTime)
        {
            switch (stepType)
            {
                case FSM.StateStep.ENTER:
                    {
                        _menu.Focus = _dialogControl;
                        if (_bloomDialogTexts.Count > 0)
                        {
                            // An empty queue plays nothing here, and the next EXECUTE goes
                            // straight to the follow-up state.
                            _dialogControl.Dlg.Play(_bloomDialogTexts.PopFront().GetString(), Controller);
                        }
                        UpdateSummary();
                        _spiritBarGroup.Visible = false;
                        _summaryGroup.Visible = true;

                        _weaponListSelectionMenu.Visible = false;
                        _weaponListBox.Visible = false;
                    }
                    break;

                case FSM.StateStep.EXECUTE:

                    if (_dialogControl.Dlg.IsPlaying == false)
                    {
                        if (_bloomDialogTexts.Count > 0)
                        {
                            _dialogControl.Dlg.Play(_bloomDialogTexts.PopFront().GetString(), Controller);
                        }
                        else
                        {
                            if (_needsToSaveAfterDialog == true)
                            {
                                _save.RequestSave = true;
                                _save.SaveDisabled = false;
                                _needsToSaveAfterDialog = false;
                            }

                            _dialogControl.Dlg.Stop();

                            _fsm.ChangeState(_stateAfterDialog);
                        }
                    }
                    break;

                case FSM.StateStep.EXIT:
                    // Clearing the queue and restoring the Outro default keeps an interrupted
                    // dialog from leaking into the next one.
                    _bloomDialogTexts.Clear();
                    _stateAfterDialog = (byte)WorkshopMenuStates.Outro;
                    _menu.Focus = null;
                    break;
            }
        }

        /// <summary>
        /// EXECUTE eases the portrait 24 px left over 0.5 s with the same cosine curve as Intro.
        /// After that it requests a 0.5 s fade to black, and once the screen is black it flags the
        /// workshop exit and switches to the level select context.
        /// </summary>
        private void StateOutro(FSM.StateStep stepType, float deltaTime)
        {
            switch (stepType)
            {
                case FSM.StateStep.ENTER:
                    {
                        _menu.Focus = null;

                        _localTimer = 0.0f;
                    }
                    break;

                case FSM.StateStep.EXECUTE:

                    float bloomSlideInRatio = ParisMath.Clamp(_localTimer / BLOOM_SLIDE_IN_DURATION, 0.0f, 1.0f);
                    bloomSlideInRatio = -((float)Math.Cos(bloomSlideInRatio * Math.PI) - 1f) / 2f; // cosine easing in out
                    _bloomPortrait.NonRecursivePosition = _bloomPortrait.InitialPosition + BLOOM_SLIDE_IN_BEFORE_OFFSET * bloomSlideInRatio;

                    _localTimer += deltaTime;

                    // The fade-out is requested only from the neutral fade state, and the context
                    // switch happens only once the fade is fully out.
                    if (bloomSlideInRatio >= 1.0f)
                    {
                        if (ContextManager.Singleton.Fadestate == FadeState.OUT)
                        {
                            GameInfo.Singleton.ExitWorkshopToLevelSelect = true;
                            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextLevelSelect, 0f, Color.Black, false, true);
                        }
                        else if (ContextManager.Singleton.Fadestate == FadeState.Neutral)
                        {
                            ContextManager.Singleton.RequestFadeOut(0.5f, Color.Black, true);
                        }
                    }
                    break;
            }
        }
    }
}
