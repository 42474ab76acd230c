/*
 * Draws the main in-game HUD and keeps it in step with gameplay messages. Render picks between the
 * pause menu and the HUD layers, and each layer is driven by its own state machine. ProcessMessage
 * turns incoming messages into changes to shared fields such as _inventory, _controllingSquire,
 * the tutorial fields and the status-effect index, then calls helpers that move those state
 * machines or reposition controls. SetWeaponInfo, UpdatePlayerHUD and UpdateStatusEffects all read
 * _controllingSquire, so that field must be updated before they are called. Weapon pickups are
 * queued as notifiers that fly an icon from the world to the HUD on each frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.Menu.Control;
using Paris.Engine.Scene;
using Paris.Engine.Scene.HUD;
using Paris.Engine.System;
using Paris.Engine.System.Helper;
using Paris.Engine.System.Localisation;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Engine.Messaging;
using Paris.Game.Progression;
using Paris.Game.Menu;
using Paris.Game.Menu.Control;
using Paris.Game.Actor;

namespace Paris.Game.HUD
{
    public partial class MainHUD : GameHUD
    {
        /// <summary>
        /// Draws both tournament timer lines twice. The first pass uses whatever font shader is
        /// current, with the gradient colour. The second pass switches to the inner-outline shader
        /// and draws the same text over the first.
        /// </summary>
        public void RenderTournamentTime()
        {
            // Nothing is drawn unless the inner-outline data exists and the tournament group is
            // visible.
            if (_innerOutlineFontShaderData != null && _tournamentGroup.Visible)
            {
                Renderer r = Renderer.Singleton;
                Renderer.Singleton.DrawTextAligned(
                    _tournamentTime0.TextFont.GetFontIndex(),
                    _tournamentTime0.Position2D,
                    _tournamentTime0.DisplayedText.ToUpper(),
                    _gradientFontShaderData.TextColor,
                    Color.Black,
                    _tournamentTime0.TextAlignement);
                Renderer.Singleton.DrawTextAligned(
                    _tournamentTime1.TextFont.GetFontIndex(),
                    _tournamentTime1.Position2D,
                    _tournamentTime1.DisplayedText.ToUpper(),
                    _gradientFontShaderData.TextColor,
                    Color.Black,
                    _tournamentTime1.TextAlignement);

                // Saves the renderer's current shader and its data, so the swap below can be
                // undone once the outline pass is finished.
                IFontShader cachedFontShader = r.CurrentFontShader;
                IFontShaderData cachedFontShaderData = r.CurrentFontShaderData;

                // The outline pass repeats the same font, position, uppercase text and alignment
                // as the first pass, so the two layers line up exactly.
                r.CurrentFontShader = Renderer.Singleton.InnerOutlineFontShader;
                r.CurrentFontShaderData = _innerOutlineFontShaderData;
                Renderer.Singleton.DrawTextAligned(
                    _tournamentTime0.TextFont.GetFontIndex(),
                    _tournamentTime0.Position2D,
                    _tournamentTime0.DisplayedText.ToUpper(),
                    _innerOutlineFontShaderData.TextColor,
                    Color.Black,
                    _tournamentTime0.TextAlignement);
                Renderer.Singleton.DrawTextAligned(
                    _tournamentTime1.TextFont.GetFontIndex(),
                    _tournamentTime1.Position2D,
                    _tournamentTime1.DisplayedText.ToUpper(),
                    _innerOutlineFontShaderData.TextColor,
                    Color.Black,
                    _tournamentTime1.TextAlignement);
                // Puts the saved shader back. Without this, every later text draw would keep using
                // the inner-outline shader.
                r.CurrentFontShader = cachedFontShader;
                r.CurrentFontShaderData = cachedFontShaderData;
            }
        }
        public override void Render()
        {
            // When this cheat's value equals 2, the method returns before anything is drawn,
            // including base.Render.
            if (CheatManager.Singleton.GetValue((int)GameCheats.InvisibleMode) == (byte) 2) //don't render if invisible
            {
                return;
            }
            // While paused, only the pause menu is drawn in place of the HUD layers. base.Render
            // still runs in both branches.
            if(Paused)
            {
                _pauseMenu.Render();
            }
            else if (_hudVisible)
            {
                // The layers are drawn in this fixed order each frame. Flying weapon icons come
                // right after the weapon panel, and the tutorial comes last.
                _hud.Render();
                _fsmWeaponHUD.Render();
                RenderWeaponAddedEquippedQueue();
                _fsmStatusEffectIcon.Render();
                _fsmTournamentTally.Render();
                RenderTournamentTime();
                _fsmTutorial.Render();
            }
            base.Render();
        }

        /// <summary>
        /// Moves the single shared _weaponAddedEquippedMoveIcon to each queued notifier's current
        /// position and renders it there. Every entry in the queue therefore reuses one control
        /// within the same frame.
        /// </summary>
        private void RenderWeaponAddedEquippedQueue()
        {
            Vector2 cameraPosWorld = Vector2.Zero;

            // Start positions are stored in world space and end positions in HUD space.
            // Subtracting the camera position converts the start into HUD space; with no camera,
            // the world position is used unchanged.
            GameCamera2d cam = Scene2d.Active.CurrentCamera;
            if (cam != null)
            {
                cameraPosWorld = cam.Position2D;
            }

            foreach (WeaponAddedEquippedData weaponNotifier in _weaponAddedEquippedQueue)
            {
                Vector2 startPos = weaponNotifier.StartWorldPosition - cameraPosWorld;
                Vector2 endPos = weaponNotifier.EndHUDPosition;
                // Progress along the path is the timer divided by the move duration, clamped to
                // 0..1. A negative timer, given to staggered entries, keeps the icon at its start
                // point.
                float t = ParisMath.Clamp(weaponNotifier.Timer / WEAPON_ADDED_EQUIPPED_MOVE_DURATION, 0.0f, 1.0f);

                // Cubing the progress gives an ease-in. For example, half the duration (0.5)
                // covers only 0.125 of the path, so the icon starts slowly and speeds up near the
                // end.
                t = t * t * t;

                // scaleT is non-negative when the timer is negative (the entry is still waiting)
                // or when the timer is at least 0.5. A timer of -0.3 gives 0.3, 0.2 gives -0.3 and
                // 0.7 gives 0.2, so only 0.2 gets no hover.
                float scaleT = weaponNotifier.Timer < 0.0f ? -weaponNotifier.Timer : weaponNotifier.Timer - 0.5f;

                //add hover at the end of move
                Vector2 hoverOffset = Vector2.Zero;
                if (scaleT >= 0.0f)
                {                    
                    // A vertical sine bob of 3 units, with its phase taken from the timer times 5.
                    hoverOffset = Vector2.UnitY * (float)Math.Sin(weaponNotifier.Timer * 5f) * 3f;
                }

                // Straight-line interpolation from start to end, driven by the eased progress,
                // plus the hover offset.
                _weaponAddedEquippedMoveIcon.SetPosition(((1.0f - t) * startPos) + (t * endPos) + hoverOffset);

                _weaponAddedEquippedMoveIcon.Render(0.0f);
            }            
        }
        /// <summary>
        /// The base class handles the message first. Each case casts param to the info type that
        /// matches its message, so a mismatched param throws InvalidCastException.
        /// </summary>
        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);

            GameMessageType gameMessageType = (GameMessageType)messageType;
            switch (gameMessageType)
            {
                // The inventory is kept so that a later ControllingPlayerChanged can redisplay
                // weapon info without being sent a new inventory.
                case GameMessageType.WeaponChanged:
                    {
                        WeaponChangedMessageInfo weaponChangedInfo = (WeaponChangedMessageInfo)param;

                        _inventory = weaponChangedInfo.Inventory;

                        SetWeaponInfo(_controllingSquire, _inventory);
                    }
                    break;
                // Only the HUD of the active scene reacts. Showing one checkpoint message resets
                // the other, so a new activation clears a pending deactivation notice.
                case GameMessageType.CheckpointActivate:
                    {
                        if (Scene2d.Active.HUD == this)
                        {
                            _checkPointActivateMessage.Show();
                            _checkPointDeactivateMessage.Reset();
                        }
                    }
                    break;
                // Mirrors the activation case: the deactivation notice is shown and the activation
                // notice is reset.
                case GameMessageType.CheckpointDeactivate:
                    {
                        if (Scene2d.Active.HUD == this)
                        {
                            _checkPointDeactivateMessage.Show();
                            _checkPointActivateMessage.Reset();
                        }
                    }
                    break;
                case GameMessageType.SpiritSpeaks:
                    {
                        if (Scene2d.Active.HUD == this)
                        {
                            _spiritMessage.Show();
                        }
                    }
                    break;
                case GameMessageType.SpiritDone:
                    {
                        if (Scene2d.Active.HUD == this)
                        {
                            _spiritMessage.Reset();
                        }
                    }
                    break;
                // The wait duration carried by the message is handed to the choice message's Show.
                case GameMessageType.EndgameHorsemanSpeaks:
                    {
                        if (Scene2d.Active.HUD == this)
                        {
                            EndgameHorsemanSpeaksMessageInfo endgameInfo = (EndgameHorsemanSpeaksMessageInfo)param;
                            _endgameChoiceMessage.Show(endgameInfo.WaitDuration);
                        }
                    }
                    break;
                case GameMessageType.EndgameHorsemanDone:
                    {
                        if (Scene2d.Active.HUD == this)
                        {
                            _endgameChoiceMessage.Reset();
                        }
                    }
                    break;
                // The previous value is kept so the portrait swap runs only when control actually
                // changed, or when an immediate refresh is asked for.
                case GameMessageType.ControllingPlayerChanged:
                    {
                        ControllingPlayerChangedMessageInfo controllingPlayerInfo = (ControllingPlayerChangedMessageInfo)param;
                        bool oldControllingSquire = _controllingSquire;

                        // Any player type other than Squire counts as the paladin.
                        _controllingSquire = (controllingPlayerInfo.PlayerType == Actor.PlayerType.Squire);                        
                        
                        if (oldControllingSquire != _controllingSquire || controllingPlayerInfo.Immediate)
                        {
                            UpdatePlayerHUD(controllingPlayerInfo.Immediate);
                        }

                        // Weapon info and status icons are refreshed on every such message,
                        // because both depend on who is in control.
                        SetWeaponInfo(_controllingSquire, _inventory);

                        UpdateStatusEffects();
                    }
                    break;
                // Death and a change in lives both just refresh the lives display.
                case GameMessageType.PlayerDied:
                case GameMessageType.LivesChanged:
                    UpdateLives();
                    break;
                // The durability gauge animates to durability / max. For example, 3 of 12 gives
                // 0.25. A max of zero would make the ratio meaningless, so the gauge is emptied at
                // once instead. Nothing changes when there is no inventory or no equipped weapon.
                case GameMessageType.WeaponUpdated:
                    {
                        WeaponUpdatedMessageInfo weaponUpdateInfo = (WeaponUpdatedMessageInfo)param;

                        if (weaponUpdateInfo.Inventory != null)
                        {
                            Weapon currentWeapon = weaponUpdateInfo.Inventory.CurrentEquippedWeapon;

                            if (currentWeapon != null)
                            {
                                if (currentWeapon.MaxDurability > 0)
                                {
                                    _weaponDurability.SetRatio(
                                        (float)currentWeapon.Durability / (float)currentWeapon.MaxDurability,
                                        WEAPON_DURABILITY_GAUGE_UPDATE_ANIMATION_DURATION,
                                        AnimatedGaugeBar.AnimationMethod.EaseOutCubic);
                                }
                                else
                                {
                                    _weaponDurability.SetRatio(0.0f, 0.0f, AnimatedGaugeBar.AnimationMethod.EaseOutCubic);
                                }
                            }
                        }
                    }
                    break;
                // Notifier data is recycled from the free list when possible and only allocated
                // when the list is empty.
                case GameMessageType.WeaponAddedEquipped:
                    {
                        WeaponAddedEquippedMessageInfo weaponInfo = (WeaponAddedEquippedMessageInfo)param;

                        WeaponAddedEquippedData data;
                        if (_weaponAddedEquippedDataFreeList.Count > 0)
                        {
                            data = _weaponAddedEquippedDataFreeList.PopBack();
                        }
                        else
                        {
                            data = new WeaponAddedEquippedData();
                        }

                        // Each new entry starts 0.15 further behind for every entry already
                        // queued. With two entries waiting, the new one starts at -0.3, so their
                        // flights are staggered.
                        float offsetTime = (float)(-_weaponAddedEquippedQueue.Count * 0.15f);

                        // The target is shifted 5 units in X per slot index, so slot 2 lands 10
                        // units right of the indicator position.
                        data.Reset(weaponInfo.StartPosition, INVENTORY_WEAPON_INDICATOR_POS + (Vector2.UnitX * (float)weaponInfo.SlotIndex * 5.0f), offsetTime);

                        _weaponAddedEquippedQueue.Add(data);
                    }
                    break;
                // Stores the tutorial and its instigator before entering Intro, so both are set
                // while the tutorial machine runs.
                case GameMessageType.TutorialStart:
                    {
                        _tutorialGroup.Visible = true;
                        TutorialStartMessageInfo tutorialInfo = (TutorialStartMessageInfo)param;
                        CurrentTutorial = tutorialInfo.Tutorial;
                        CurrentTutorialInstigator = tutorialInfo.Instigator;
                        _fsmTutorial.ChangeState((byte)TutorialStates.Intro);
                    }
                    break;
                case GameMessageType.TutorialComplete:
                    {
                        TutorialCompleteMessageInfo tutorialInfo = (TutorialCompleteMessageInfo)param;
                        // Completions for any tutorial other than the current one are ignored. The
                        // instigator is notified before both fields are cleared, and then the
                        // machine moves to Outro.
                        if (tutorialInfo.Tutorial == CurrentTutorial)
                        {
                            _log.Info("Tutorial done: tut{0}", tutorialInfo.Tutorial);
                            CurrentTutorialInstigator.OnTutorialDone();
                            CurrentTutorialInstigator = null;
                            CurrentTutorial = null;
                            _fsmTutorial.ChangeState((byte)TutorialStates.Outro);
                        }
                    }
                    break;
                // Adding or removing an effect just re-evaluates the icon state.
                case GameMessageType.StatusEffectAdded:
                case GameMessageType.StatusEffectRemoved:
                    UpdateStatusEffects();
                    break;
                case GameMessageType.StatusEffectBlink:
                    StatusEffectMessageInfo statusEffectInfo = (StatusEffectMessageInfo)param;
                    BlinkStatusEffect(statusEffectInfo.Effect);
                    break;
                // In tournament mode the HUD state machine goes to the tally state instead of the
                // weapon outro.
                case GameMessageType.WeaponOutroTransition:
                    {
                        GameMode currentGameMode = GameInfo.Singleton.CurrentGameMode;
                        if (currentGameMode == GameMode.Tournament)
                        {
                            _fsm.ChangeState((byte)States.TournamentTally);
                        }
                        else
                        {
                            _fsm.ChangeState((byte)States.WeaponOutro);
                        }
                    }
                    break;
                // Pauses only a scene that is not already paused, and records that this pause came
                // from lost focus.
                case GameMessageType.PauseFromGameLostFocus:
                    if (!Scene2d.Active.Paused)
                    {
                        IsPauseFromGameLostFocus = true;
                        Scene2d.Active.Paused = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies a change of controlling player to the portrait, names, brackets, lives and
        /// energy highlight. Immediate mode snaps everything into place and sets NoChange.
        /// Otherwise the portrait starts a fade-out and the state is set to MovingOldPlayerOut.
        /// </summary>
        private void UpdatePlayerHUD(bool immediate)
        {
            if (immediate)
            {
                _playerPortrait.PlayAnimation(_controllingSquire ? "Flameportraitidle" : "Gritportraitidle");
                _squireName.Visible = _controllingSquire;
                _paladinName.Visible = !_controllingSquire;

                _controllingPlayerState = ControllingPlayerState.NoChange;
            }
            else
            {
                // The fade-out belongs to the player who just lost control: when control moves to
                // the squire, the Grit fade-out plays, and the reverse.
                _playerPortrait.PlayAnimation(_controllingSquire ? "Gritportraitfadeout" : "Flameportraitfadeout");
                _controllingPlayerState = ControllingPlayerState.MovingOldPlayerOut;
            }


            // Names go back to their starting positions on both paths. Only brackets and lives get
            // the special transition placement below.
            _squireName.Position2D = _squireNameInitialPosition;
            _paladinName.Position2D = _paladinNameInitialPosition;
            _squireHealthBarBrackets[0].Visible = _controllingSquire;
            _squireHealthBarBrackets[1].Visible = _controllingSquire;
            _paladinHealthBarBrackets[0].Visible = !_controllingSquire;
            _paladinHealthBarBrackets[1].Visible = !_controllingSquire;
            // Lives are hidden for both players in Speedrun, Tournament and Challenge modes. In
            // other modes, only the controlling player's lives are visible.
            if (GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun 
                || GameInfo.Singleton.CurrentGameMode == GameMode.Tournament
                || GameInfo.Singleton.CurrentGameMode == GameMode.Challenge)
            {
                _squireLives.Visible = false;
                _paladinLives.Visible = false;
            }
            else
            {
                _squireLives.Visible = _controllingSquire;
                _paladinLives.Visible = !_controllingSquire;
            }

            // Immediate mode snaps brackets and lives to their rest positions. Otherwise the newly
            // controlled player's brackets and lives are placed at the other player's rest slot.
            // For example, on a switch to the squire, the squire brackets start at the paladin's
            // upgraded positions.
            if (immediate)
            {
                ResetBracketPositions();
                ResetLivesPositions();
            }
            else
            {
                if (_controllingSquire)
                {
                    _squireHealthBarBrackets[0].Position2D = _paladinHealthBarBracketsUpgradedPosition[0];
                    _squireHealthBarBrackets[1].Position2D = _paladinHealthBarBracketsUpgradedPosition[1];

                    _squireLives.Position2D = _paladinLivesInitialPosition;
                }
                else
                {
                    _paladinHealthBarBrackets[0].Position2D = _squireHealthBarBracketsInitialPosition[0];
                    _paladinHealthBarBrackets[1].Position2D = _squireHealthBarBracketsInitialPosition[1];

                    _paladinLives.Position2D = _squireLivesInitialPosition;
                }
            }

            // Restarting this timer starts the bracket movement from zero after a switch.
            _bracketMovementTimer = 0.0f;                

            _squireEnergy.IsHighlighted = _controllingSquire;
            _paladinEnergy.IsHighlighted = !_controllingSquire;
        }
        /// <summary>
        /// Rest positions are the squire brackets at their initial positions and the paladin
        /// brackets at their upgraded positions.
        /// </summary>
        private void ResetBracketPositions()
        {
            _squireHealthBarBrackets[0].Position2D = _squireHealthBarBracketsInitialPosition[0];
            _squireHealthBarBrackets[1].Position2D = _squireHealthBarBracketsInitialPosition[1];
            _paladinHealthBarBrackets[0].Position2D = _paladinHealthBarBracketsUpgradedPosition[0];
            _paladinHealthBarBrackets[1].Position2D = _paladinHealthBarBracketsUpgradedPosition[1];
        }
        private void ResetLivesPositions()
        {
            _squireLives.Position2D = _squireLivesInitialPosition;
            _paladinLives.Position2D = _paladinLivesInitialPosition;
        }
        /// <summary>
        /// Lays out the spell title and spell text from right to left, starting from the spell
        /// control's X, and stretches the top bar to their combined width. It measures the texts,
        /// so call it after their contents change.
        /// </summary>
        private void ResizeWeaponNameTopBar()
        {
            Vector2 weaponIconTextSize = _weaponSpellTitle.GetSize();
            Vector2 weaponSpellTextSize = _weaponSpell.GetSize();

            // Width is the sum of both texts plus one unit of spacing. Height is the taller of the
            // two.
            Vector2 weaponIconAndSpellTextSize = new Vector2(weaponIconTextSize.X + weaponSpellTextSize.X, global::System.Math.Max(weaponIconTextSize.Y, weaponSpellTextSize.Y));

            int extraSpace = 1;

            weaponIconAndSpellTextSize.X += extraSpace;

            // The text Y is the bar's Y plus the text height capped at 10, plus 2. A height of 12
            // therefore gives bar Y + 12.
            _weaponSpell.Position = _weaponSpell.Position.WithY(global::System.Math.Min(weaponIconAndSpellTextSize.Y, 10) + _weaponSpellTopBar.Position.Y + 2);
            _weaponSpellTitle.Position = _weaponSpellTitle.Position.WithY(_weaponSpell.Position.Y);

            // The title X sits the spell width plus 1 to the left of the spell X. With a spell X
            // of 200 and a spell width of 40, the title X is 159.
            _weaponSpellTitle.Position = _weaponSpellTitle.Position.WithX(_weaponSpell.Position.X - weaponSpellTextSize.X - extraSpace);

            Microsoft.Xna.Framework.Rectangle rect = _weaponSpellTopBar.Dimensions;
            rect.Width = (int)weaponIconAndSpellTextSize.X;
            _weaponSpellTopBar.Dimensions = rect;

            // The bar's first child must be a ColoredBoxControl, or the cast throws. It is resized
            // to a line one unit tall and one unit narrower than the bar.
            ColoredBoxControl innerBar = (ColoredBoxControl)_weaponSpellTopBar.Children[0];
            rect.Width = rect.Width - 1;
            rect.Height = 1;
            innerBar.Dimensions = rect;

            // The bar starts one unit left of where the title X minus the title width falls.
            _weaponSpellTopBar.Position2D = _weaponSpellTopBar.Position2D.WithX(_weaponSpellTitle.Position.X - weaponIconTextSize.X - 1);
        }

        /// <summary>
        /// Swaps two colours between the text and its parent box: black text on a (0, 191, 231) box
        /// when highlighted, and the reverse otherwise. The parent must be a ColoredBoxControl, or
        /// the cast throws.
        /// </summary>
        private void SetSectionHighlighted(MenuTextControl text, bool highlight)
        {
            Color highlightedColor = Color.Black;
            Color normalColor = new Color(0, 191, 231);

            Color textColor = highlight ? highlightedColor : normalColor;
            Color bgColor = highlight ? normalColor : highlightedColor;

            text.TextColor = textColor;
            ((ColoredBoxControl)text.Parent).Color = bgColor;
        }

        private bool IsWeaponHUDHidden
        {
            get
            {
                // A machine with no state yet counts as hidden, so the first Display happens even before the state
                // machine has ever been set.
                return _fsmWeaponHUD.IsInState((byte)WeaponInfoState.Hidden) || !_fsmWeaponHUD.HasState;
            }
        }

        /// <summary>
        /// Hides the weapon panel when the squire is in control, there is no inventory, or no
        /// weapon is equipped. Otherwise it shows the panel and fills it in. A state change is
        /// requested only when the panel is not already in the target visibility, so repeated calls
        /// do not restart a transition.
        /// </summary>
        private void SetWeaponInfo(bool squire, PlayerInventory inventory)
        {
            if (squire || inventory == null) //the squire has no weapons
            {
                if(!IsWeaponHUDHidden)
                {
                    _fsmWeaponHUD.ChangeState((byte)WeaponInfoState.Hidden);
                }
            }
            else
            {
                Weapon weapon = inventory.CurrentEquippedWeapon;

                if (weapon == null)
                {
                    if(!IsWeaponHUDHidden)
                    {
                        _fsmWeaponHUD.ChangeState((byte)WeaponInfoState.Hidden);
                    }
                }
                else
                {
                    if(IsWeaponHUDHidden)
                    {
                        // The intro starts only from hidden. A panel that is already showing just
                        // has its contents refreshed.
                        _fsmWeaponHUD.ChangeState((byte)WeaponInfoState.AppearingIntro);
                    }

                    // With no spell name, the LocID is emptied and "-" is shown through the
                    // override string. With a spell name, the override is cleared so the LocID
                    // text shows.
                    LocID spellName = weapon.Info.GetSpellName();
                    if (!spellName.IsEmpty)
                    {
                        _weaponSpell.Text = spellName;
                        _weaponSpell.OverrideString = "";
                    }
                    else
                    {
                        _weaponSpell.Text = new LocID();
                        _weaponSpell.OverrideString = "-";
                    }

                    // Must come after the spell text is set, because the layout is measured from
                    // the current text.
                    ResizeWeaponNameTopBar();

                    // The weapon-type animation is chosen by the name of the damage type.
                    _weaponType.PlayAnimation(weapon.Info.DamageType.ToString());

                    //don't update weapon wear if we had a state transition last frame
                    if (!_fsmWeaponHUD.IsInState((byte)WeaponInfoState.Disappearing))
                    {
                        // A duration of 0 sets the gauge instantly, unlike the animated update in
                        // WeaponUpdated. A zero max durability shows an empty gauge.
                        if (weapon.MaxDurability > 0)
                        {
                            _weaponDurability.SetRatio(weapon.Durability / (float)weapon.MaxDurability, 0.0f, AnimatedGaugeBar.AnimationMethod.EaseOutCubic);
                        }
                        else
                        {
                            _weaponDurability.SetRatio(0.0f, 0.0f, AnimatedGaugeBar.AnimationMethod.EaseOutCubic);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds both inventory lists from the first player's save. It also fills the spirit
        /// burden and danger panels and resets both selections.
        /// </summary>
        private void SetupInventory()
        {
            PlayerInfo player = Paris.Engine.System.PlayerManager.Singleton.Players.FirstOrDefault();
            _inventory = ((SaveGame)player.Save).Inventory;

            //reset lists
            _inventoryEquippedSelection.Items.Clear();
            _inventoryStorageSelection.Items.Clear();

            //setup equipped lists
            FontID smallFont = new FontID();
            // The equipped list always gets MaxShownItems rows, with null-weapon rows padding the
            // empty slots. With 4 rows and 2 equipped weapons, the list holds 2 weapon rows and 2
            // empty ones.
            for (int i = 0; i < _inventoryEquippedSelection.MaxShownItems; ++i)
            {
                if (i >= _inventory.GetEquippedWeaponCount())
                {
                    _inventoryEquippedSelection.Add(new WeaponSelectionItem(null, smallFont, WeaponSelectionItem.ValueColumnTypes.Durability, EQUIPPED_BURDEN_OFFSET));
                }
                else
                {
                    _inventoryEquippedSelection.Add(new WeaponSelectionItem(_inventory.GetEquippedWeapon(i), smallFont, WeaponSelectionItem.ValueColumnTypes.Durability, EQUIPPED_BURDEN_OFFSET));
                }
            }

            //setup storage list
            WeaponSelectionItem unequipItem = new WeaponSelectionItem(null, smallFont, WeaponSelectionItem.ValueColumnTypes.Durability, EQUIPPED_BURDEN_OFFSET);
            unequipItem.EmptyWeaponName = LOC_ACTION_UNEQUIP;
            _inventoryStorageSelection.Add(unequipItem);
            for (int i = 0; i < _inventory.GetStorageWeaponCount(); ++i)
            {
                Weapon weapon = _inventory.GetStorageWeapon(i);

                WeaponSelectionItem item = new WeaponSelectionItem(weapon, smallFont, WeaponSelectionItem.ValueColumnTypes.Durability, STORAGE_BURDEN_OFFSET);
                // Weapons with no durability left, or not available, are disabled, and disabled
                // entries cannot accept.
                item.Disabled = weapon.HasLostAllDurability || !weapon.IsAvailable;
                item.CanAccept = !item.Disabled;
                _inventoryStorageSelection.Add(item);
            }

            _inventoryTotalSpiritBurden.Value = _inventory.CurrentSpiritBurden;
            // Colours are reset to their defaults first, because only the High case below
            // overrides them.
            _inventorySpiritBurdenLevel.TextColor = PanzerPaladinColors.Blue;
            _inventoryDangerLevel.TextColor = PanzerPaladinColors.LightBlue;
            // Any text height beyond 11 pushes the label down. A height of 11 or less keeps Y at
            // 134, while a height of 22 gives 145.
            float currentSpiritBurdenHeight = global::System.Math.Max(_inventorySpiritBurdenLevel.GetSize().Y - 11, 0.0f);
            _inventorySpiritBurdenLevel.Position2D = _inventorySpiritBurdenLevel.Position2D.WithY(134.0f + currentSpiritBurdenHeight);
            switch (_inventory.CurrentSpiritBurdenLevel)
            {
                case SpiritBurdenLevel.Low:
                    _inventorySpiritBurdenLevelTip.Animator.CurrentAnimationName = "BlueArrowLine";
                    _inventorySpiritBurdenLevel.Text = LOC_SPIRIT_BURDEN_LEVEL_LOW;
                    _inventoryDangerLevel.Text = LOC_DANGER_LEVEL_NORMAL;
                    break;
                case SpiritBurdenLevel.Neutral:
                    _inventorySpiritBurdenLevelTip.Animator.CurrentAnimationName = "BlueArrowLine";
                    _inventorySpiritBurdenLevel.Text = LOC_SPIRIT_BURDEN_LEVEL_NORMAL;
                    _inventoryDangerLevel.Text = LOC_DANGER_LEVEL_NORMAL;
                    break;
                case SpiritBurdenLevel.High:
                    _inventorySpiritBurdenLevelTip.Animator.CurrentAnimationName = "OrangeArrowLine";
                    _inventorySpiritBurdenLevel.Text = LOC_SPIRIT_BURDEN_LEVEL_HIGH;
                    _inventorySpiritBurdenLevel.TextColor = PanzerPaladinColors.Orange;
                    _inventoryDangerLevel.Text = LOC_DANGER_LEVEL_HIGH;
                    _inventoryDangerLevel.TextColor = PanzerPaladinColors.Yellow;
                    break;
            }

            // Selections are reset after the lists are rebuilt, so they point into the new items.
            _inventoryEquippedSelection.ResetSelection();
            _inventoryStorageSelection.ResetSelection();
        }
        /// <summary>
        /// Fills the weapon detail panel from the selected item of whichever list has pause-menu
        /// focus, and labels the select button to match.
        /// </summary>
        private void SetupInventoryWeaponInfo()
        {
            //always enable these buttons
            ActiveButtons = MenuButtons.MenuSelect | MenuButtons.MenuGoBack;

            SelectionItem selectedItem = _pauseMenu.Focus == _inventoryEquippedSelection ? _inventoryEquippedSelection.SelectedItem : _inventoryStorageSelection.SelectedItem;

            // With no selected item, the weapon is cleared and the panel and button labels are
            // left as they were.
            if (selectedItem == null)
            {
                _inventoryWeapon = null;

                return;
            }

            WeaponSelectionItem selectedWeaponItem = (WeaponSelectionItem)selectedItem;

            _inventoryWeapon = selectedWeaponItem.Weapon;

            // A null-weapon row is either an empty equipped slot or the storage unequip entry. The
            // panel is hidden, and the button reads Equip for the equipped list and Unequip
            // otherwise.
            if (_inventoryWeapon == null)
            {
                _inventorySelectedWeaponContainer.Visible = false;

                if (_inventoryEquippedSelection.IsMenuFocus)
                {
                    ButtonDisplay.SetLocID(MenuButtons.MenuSelect, LOC_ACTION_EQUIP);
                }
                else
                {
                    ButtonDisplay.SetLocID(MenuButtons.MenuSelect, LOC_ACTION_UNEQUIP);
                }

                return;
            }

            _inventorySelectedWeaponContainer.Visible = true;

            // The type label's key is built by appending the damage type name to "wpnType".
            _inventoryWeaponTypeValue.Text = new LocID("wpnType" + _inventoryWeapon.Info.DamageType);
            _inventoryWeaponTypeIcon.PlayAnimation(_inventoryWeapon.Info.DamageType.ToString());
            // Builds a string like "<colour>5<light blue>/10": current durability in the weapon's
            // durability colour, then a slash and the max in light blue.
            _inventoryDurabilityValue.StringValue = string.Format("{0}{1}{2}/{3}",
                PanzerPaladinColors.ToTributeTextCode(_inventoryWeapon.DurabilityColor),
                _inventoryWeapon.Durability,
                PanzerPaladinColors.ToTributeTextCode(PanzerPaladinColors.LightBlue),
                _inventoryWeapon.MaxDurability);
            _inventoryBurdenValue.Value = _inventoryWeapon.SpiritBurden;
            _inventoryDmgValue.Value = _inventoryWeapon.Info.Damage;
            // An empty spell shows "-". Otherwise the override is cleared so the spell's LocID
            // text is used.
            if (!string.IsNullOrEmpty(_inventoryWeapon.Info.Spell))
            {
                _inventorySpellValue.OverrideString = null;
                _inventorySpellValue.Text = _inventoryWeapon.Info.GetSpellName();
            }
            else
            {
                _inventorySpellValue.OverrideString = "-";
            }
            _inventoryWeaponRenderer.WeaponRenderer.Weapon = _inventoryWeapon;

            // The select label becomes Equip only when the other list has items or a selection.
            // Otherwise the button keeps its previous label.
            if (_inventoryEquippedSelection.IsMenuFocus)
            {
                if (_inventoryStorageSelection.Items.Count > 0)
                {
                    ButtonDisplay.SetLocID(MenuButtons.MenuSelect, LOC_ACTION_EQUIP);
                }
            }
            else
            {
                if (_inventoryEquippedSelection.SelectedItem != null)
                {
                    ButtonDisplay.SetLocID(MenuButtons.MenuSelect, LOC_ACTION_EQUIP);
                }
            }
        }
        /// <summary>
        /// Re-evaluates the status icon machine against the effects in the first player's save.
        /// This is skipped in editor mode. When no branch below matches, the state is left alone.
        /// </summary>
        private void UpdateStatusEffects()
        {
            if (ContextManager.Singleton.EditorMode)
            {
                return;
            }

            PlayerInfo squire = PlayerManager.Singleton.Players[0];
            SaveGame temp = ((SaveGame)squire.Save);
            if (temp != null)
            {
                // With no effects, or while the squire is in control, the icon is hidden.
                if (temp.Status.CurrentStatusEffects.Count == 0 || _controllingSquire)
                {
                    _fsmStatusEffectIcon.ChangeState((byte)StatusEffectIconState.Hidden);
                }
                else if (_statusEffectCurrentIndex >= temp.Status.CurrentStatusEffects.Count)
                {
                    _fsmStatusEffectIcon.ChangeState((byte)StatusEffectIconState.Shown);
                }
                else if(_fsmStatusEffectIcon.IsInState((byte)StatusEffectIconState.Hidden))
                {
                    _fsmStatusEffectIcon.ChangeState((byte)StatusEffectIconState.Shown);
                }
                else if (_statusEffectCurrent != null)
                {
                    bool foundEffect = false;
                    foreach (PlayerStatus.StatusEffect effect in temp.Status.CurrentStatusEffects)
                    {
                        if (effect == _statusEffectCurrent)
                        {
                            foundEffect = true;
                            break;
                        }
                    }
                    if (!foundEffect)
                    {
                        _fsmStatusEffectIcon.ChangeState((byte)StatusEffectIconState.Shown);
                    }
                    else if (temp.Status.CurrentStatusEffects.Count > 1 && !_fsmStatusEffectIcon.IsInState((byte)StatusEffectIconState.Blinking))
                    {
                        _fsmStatusEffectIcon.ChangeState((byte)StatusEffectIconState.Shown);
                    }                    
                }
            }
        }
        /// <summary>
        /// Finds the given effect in the first player's effect list, stores its index and switches
        /// the icon to Blinking. If the effect is not found, the index and state stay as they were.
        /// The tracked effect is cleared in every case outside editor mode.
        /// </summary>
        private void BlinkStatusEffect(PlayerStatus.StatusEffect effectToBlink)
        {
            if (ContextManager.Singleton.EditorMode)
            {
                return;
            }

            _statusEffectCurrent = null;

            PlayerInfo squire = PlayerManager.Singleton.Players[0];
            SaveGame temp = ((SaveGame)squire.Save);
            if (temp != null)
            {
                for (int i = 0; i < temp.Status.CurrentStatusEffects.Count; ++i)
                {
                    if (temp.Status.CurrentStatusEffects[i] == effectToBlink)
                    {
                        _statusEffectCurrentIndex = i;
                        _fsmStatusEffectIcon.ChangeState((byte)StatusEffectIconState.Blinking);
                        break;
                    }
                }
            }
        }
    }
}
