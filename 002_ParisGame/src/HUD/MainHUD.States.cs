/*
 * Runs the state handlers for the state machines behind the main HUD: the game-over screen, the
 * weapon outro, the tournament bonus tally, the tutorial popup, the weapon info panel and the
 * status-effect icon. Each handler takes an FSM.StateStep and switches on Enter, Execute, Render
 * and Exit. Each advances its own machine by calling ChangeState on _fsm, _fsmTutorial,
 * _fsmWeaponHUD, _fsmTournamentTally or _fsmStatusEffectIcon. The handlers share fields of the
 * partial MainHUD class, such as _stateTimer for the tally delays and PauseOwner for the
 * controller that owns input while paused. StateTournamentTally starts the tally machine and waits
 * for it to reach Done, then calls FinishWeaponOutro or switches to the WeaponOutro state; in
 * Tournament mode that state's Exit returns the tally machine to Hidden.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Menu.Control;
using Paris.Engine.Scene;
using Paris.Engine.Scene.HUD;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.System.RichPrescence;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.Progression;
using Paris.Game.System;
using Paris.System.FSM;


namespace Paris.Game.HUD
{
    public partial class MainHUD : GameHUD
    {
        /// <summary>
        /// Handler for the main machine's game-over state. Enter pauses the scene and sets up the
        /// game-over menu by game mode. Execute lets the menu take focus only once the game-over
        /// music is audible. Exit removes focus so no later input can select an entry.
        /// </summary>
        public void StateGameOver(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Game paused
                        CancelTutorial();
                        Scene2d.Active.Pause();


                        // Disable all HUD elements
                        _tournamentGroup.Visible = false;
                        // The deduction label starts hidden for every mode; only the Tournament
                        // branch below turns it back on.
                        _gameOvertTournamentPointsDeduction.Visible = false;

                        switch (GameInfo.Singleton.CurrentGameMode)
                        {
                            // Speedrun and Challenge share one branch with no selection list and a
                            // null focus, and the Execute step also skips focusing for these two
                            // modes.
                            case GameMode.Speedrun:
                            case GameMode.Challenge:
                                {
                                    // No GAMEOVER selection screen -> Show immediately
                                    _gameOverSelection.Visible = false;
                                    // Accept from this controller leads back to the speedrun menu.
                                    PauseOwner = PlayerManager.Singleton.Players.FirstOrDefault().Controller;
                                    _gameOverMenu.Focus = null;
                                }
                                break;

                            // In Tournament mode the deduction label is shown. Its localised text
                            // is used as a format string, with the continue cost from GameSettings
                            // filled into its placeholder and written to OverrideString.
                            case GameMode.Tournament:
                                {
                                    _gameOvertTournamentPointsDeduction.Visible = true;
                                    _gameOvertTournamentPointsDeduction.OverrideString = string.Format(_gameOvertTournamentPointsDeduction.Text.GetString(), GameSettings.Singleton.TournamentContinueValue);
                                }
                                break;

                            // Every other mode shows the selection list straight away, clears an
                            // unfinished inverted tower run and sets the rich presence status to
                            // the game-over text.
                            default:
                                {
                                    // Show selection immediately
                                    _gameOverSelection.Visible = true;

                                    // Reset inverted tower progress if abandoning (challenge)
                                    SaveGame saveGame = (SaveGame)PlayerManager.Singleton.HostPlayer.Save;
                                    // Progress is reset only if the host has a save, the current
                                    // context is a Stage, and that stage's inverted tower (chosen
                                    // by its remix flag) was started but not completed, so a
                                    // finished tower keeps its progress.
                                    if (saveGame != null)
                                    {
                                        Stage currentStage = ContextManager.Singleton.CurrentContext as Stage;
                                        if (currentStage != null && StageManager.Singleton.HasStartedInvertedTower(saveGame, currentStage.Info.IsRemix)
                                           && !StageManager.Singleton.HasCompletedInvertedTower(saveGame, currentStage.Info.IsRemix))
                                        {
                                            saveGame.ResetInvertedTowerProgress(currentStage.Info.IsRemix);
                                            // SaveDisabled is cleared before RequestSave is set,
                                            // so the request to store the reset progress is not
                                            // made while saving is flagged off.
                                            saveGame.SaveDisabled = false;
                                            saveGame.RequestSave = true;
                                        }
                                    }

                                    // Update rich prescence
                                    RichPresenceManager.Singleton.SetStatus(new LocID("rpGameOver"));
                                }
                                break;
                        }

                        // Update visbile buttons
                        ActiveButtons = MenuButtons.STARTMENU_OF_GENERICMENU;

                        // Start music
                        GameInfo.Singleton.PlayMusic("Panzer_Gameover_Long", true, false);
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        // Wait until music is playing or we have no sound (allow menu Input "wait" option)
                        if (GameInfo.Singleton.CurrentGameMode != GameMode.Speedrun && 
                            GameInfo.Singleton.CurrentGameMode != GameMode.Challenge)
                        {
                            // Focus doubles as a one-shot flag: while it is null the menu has not
                            // been armed, and once it holds _gameOverSelection this block stops
                            // repeating the assignment.
                            if (_gameOverMenu.Focus == null)
                            {
                                // The menu is armed only when the game-over track is actually
                                // playing, so input is not taken before the music starts; with
                                // NoSound the wait is skipped so the screen does not wait for
                                // music that never plays.
                                if (GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Gameover_Long") ||
                                    AudioManager.NoSound)
                                {
                                    // Menu input comes from the first entry in Players, whichever
                                    // player it is.
                                    _gameOverMenu.Controller = PlayerManager.Singleton.Players[0].Controller;
                                    _gameOverMenu.Focus = _gameOverSelection;
                                }
                            }
                        }
                        
                        // The menu ticks every frame in every mode, including Speedrun and
                        // Challenge where its focus stays null.
                        _gameOverMenu.Tick(deltaTime);
                    }
                    break;

                case FSM.StateStep.Render:
                    _gameOverMenu.Render();
                    break;

                case FSM.StateStep.Exit:
                    {
                        // Ensure menu is not selectable
                        _gameOverMenu.Focus = null;

                        // Exit shows the tournament group again, but only in Tournament mode,
                        // undoing the hide done on Enter.
                        _tournamentGroup.Visible = (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament);
                    }
                    break;
            }
        }
        /// <summary>
        /// Handler for the weapon outro. It plays the "Shine" animation, holds on its end for
        /// WEAPON_OUTRO_SHINE_HOLD_DURATION, then plays "Croptoblack" and calls FinishWeaponOutro
        /// once when that ends. The current animation name acts as the sub-state, and
        /// _weaponOutroAnimCompleted carries progress across frames.
        /// </summary>
        public void StateWeaponOutro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Reset animation
                        _weaponOutroAnim.CurrentAnimationName = "Shine";
                        _weaponOutroAnim.Replay();
                        _weaponOutroAnimCompleted = false;
                        // The hold timer starts at zero and only accumulates after Shine has
                        // finished, so the hold is measured from the end of the animation.
                        _weaponOutroTimer = 0.0f;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        _weaponOutroAnim.Tick(deltaTime);
                        // The animation name picks the case, so the names set here and the case
                        // labels must stay identical for the outro to advance.
                        switch (_weaponOutroAnim.CurrentAnimationName)
                        {
                            case "Shine":
                                {
                                    // Wait until animation is finished
                                    if (_weaponOutroAnim.Finished)
                                    {
                                        // The flag latches completion, so on later frames the code
                                        // goes straight on to the hold timer.
                                        _weaponOutroAnimCompleted = true;
                                    }

                                    // Wait until animation is completed
                                    if (!_weaponOutroAnimCompleted)
                                    {
                                        return;
                                    }

                                    // Wait until timer is elapsed
                                    _weaponOutroTimer += deltaTime;
                                    // For example, if the hold were 0.5 seconds at 0.016 seconds
                                    // per frame, about 32 frames would pass after Shine finishes
                                    // before Croptoblack starts.
                                    if (_weaponOutroTimer < WEAPON_OUTRO_SHINE_HOLD_DURATION)
                                    {
                                        return;
                                    }

                                    // Start the second one
                                    _weaponOutroAnim.CurrentAnimationName = "Croptoblack";
                                    // The flag is cleared so the Croptoblack case can use it as a
                                    // run-once guard around FinishWeaponOutro.
                                    _weaponOutroAnimCompleted = false;
                                }
                                break;

                            case "Croptoblack":
                                {
                                    // Wait until animation is finished
                                    if (!_weaponOutroAnim.Finished)
                                    {
                                        return;
                                    }

                                    // If not done yet
                                    if (!_weaponOutroAnimCompleted)
                                    {
                                        // Done!
                                        FinishWeaponOutro();
                                    }

                                    // We are done
                                    _weaponOutroAnimCompleted = true;
                                }
                                break;
                        }
                    }
                    break;

                case FSM.StateStep.Render:
                    _weaponOutroAnim.Render();
                    break;

                case FSM.StateStep.Exit:
                    {
                        // In Tournament mode, leaving the outro also returns the tally machine to
                        // Hidden, which hides its panel.
                        if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
                        {
                            _fsmTournamentTally.ChangeState(TournamentTallyState.Hidden);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Handler for the main machine's tournament tally state. It gives pause input to the first
        /// player while the separate tally machine runs its sequence, and checks each tick whether
        /// that machine has reached Done.
        /// </summary>
        public void StateTournamentTally(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Pause with this controller
                        PauseOwner = PlayerManager.Singleton.Players.FirstOrDefault().Controller;
                        // Starting at WaitToStart begins the chain WaitToStart, ShowPoints,
                        // ShowBonus, CalculateBonus, WaitToEnd and Done; each state advances from
                        // its own Execute step.
                        _fsmTournamentTally.ChangeState(TournamentTallyState.WaitToStart);
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        // Leaving this state depends on the tally machine reaching Done; after a
                        // last-boss fight the outro is finished, otherwise the HUD plays the weapon
                        // outro, which finishes the fight.
                        if (_fsmTournamentTally.IsInState(TournamentTallyState.Done))
                        {
                            if (TournamentManager.Singleton.WasFightingLastBoss)
                            {
                                FinishWeaponOutro();
                            }
                            else
                            {
                                _fsm.ChangeState(States.WeaponOutro);
                            }
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    {
                        // Exit releases the pause ownership taken on Enter.
                        PauseOwner = null;
                    }
                    break;
            }
        }
        /// <summary>
        /// Resting state of the tutorial machine. Entering it hides the whole tutorial group, which
        /// is how the Outro state ends a tutorial.
        /// </summary>
        public void TutorialStateHidden(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Hide GUI
                        _tutorialGroup.Visible = false;
                    }
                    break;
            }
        }
        /// <summary>
        /// Shows the tutorial group and plays the text box intro. When UpdateIntro returns true the
        /// intro is over and the machine moves to Display.
        /// </summary>
        public void TutorialStateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Display GUI
                        _tutorialGroup.Visible = true;

                        // Start playing intro
                        _tutorialText.PlayIntro();
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        if (_tutorialText.UpdateIntro(deltaTime))
                        {
                            _fsmTutorial.ChangeState(TutorialStates.Display);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Plays the tutorial text and stays in Display while CurrentTutorial is set. Only the
        /// completion message, used when CurrentTutorial is null, moves on to Outro once its text
        /// has finished.
        /// </summary>
        public void TutorialStateDisplay(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Start playing text
                        MainController playerController = PlayerManager.Singleton.Players.Count > 0 ? PlayerManager.Singleton.Players[0].Controller : null;
                        // Text sound is on for a real tutorial and off for the completion message.
                        _tutorialText.TextSoundEnabled = CurrentTutorial != null;
                        // The localisation key is "tut" followed by the string form of
                        // CurrentTutorial, or "tutCompleteMessage" when it has no value.
                        string tutorialText = CurrentTutorial.HasValue ? "tut" + CurrentTutorial.ToString() : "tutCompleteMessage";
                        _tutorialText.PlayText(playerController, tutorialText);
                        _log.Info("Tutorial shown: {0}", tutorialText);
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        // A true result from UpdateText means the text has finished playing; while
                        // CurrentTutorial is set the text stays on screen, which the comment below
                        // calls infinite.
                        if (_tutorialText.UpdateText(deltaTime))
                        {
                            // Out if not infinite
                            if (CurrentTutorial == null)
                            {
                                _fsmTutorial.ChangeState(TutorialStates.Outro);
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Plays the outro after TUTORIAL_OUTRO_START_DELAY and returns to Hidden once UpdateOutro
        /// reports it finished.
        /// </summary>
        public void TutorialStateOutro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Start playing outro with delay
                        _tutorialText.PlayOutro(TUTORIAL_OUTRO_START_DELAY);
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        if (_tutorialText.UpdateOutro(deltaTime))
                        {
                            _fsmTutorial.ChangeState(TutorialStates.Hidden);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Resting state of the weapon info machine; hiding the group keeps the panel from showing.
        /// </summary>
        public void WeaponHUDStateHidden(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Hide group
                        _weaponGroup.Visible = false;
                    }
                    break;
            }
        }
        /// <summary>
        /// First step of the weapon panel's appearance. The group becomes visible and only its
        /// background replays from the start, while the type, gauge, brackets and spell bar stay
        /// hidden until later states reveal them. It moves on once the background animation
        /// finishes.
        /// </summary>
        public void WeaponHUDStateAppearingIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Make group visible
                        _weaponGroup.Visible = true;

                        // Reset animations
                        _weaponBackground.Animator.Replay();

                        // Make parts hidden
                        _weaponType.Visible = false;
                        _weaponDurability.Visible = false;
                        _weaponDurabilityBracketLeft.Visible = false;
                        _weaponDurabilityBracketRight.Visible = false;
                        _weaponSpellTopBar.Visible = false;

                        // Clears the weapon name flash count, its timer and the nullable
                        // visibility flag for this appearance; Shown later sets the flag to true.
                        _weaponNameFlashCount = 0;
                        _weaponNameFlashTimer = 0f;
                        _isWeaponNameVisible = null;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        UpdateWeaponNameVisibility(deltaTime);
                        
                        // Wait until animation is done
                        if (_weaponBackground.Finished)
                        {
                            _fsmWeaponHUD.ChangeState(WeaponInfoState.AppearingFillBar);
                        }
                    }
                    break;

                case FSM.StateStep.Render:
                    // Each appearing state's Render step calls RenderWeaponSpell, so the spell
                    // part draws throughout the appearance.
                    RenderWeaponSpell();
                    break;
            }
        }
        /// <summary>
        /// Second appearing step: tweens the durability gauge from empty up to its target, shows
        /// the left bracket and weapon type, then moves on to the slot dots.
        /// </summary>
        public void WeaponHUDStateAppearingFillBar(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Make durability bar visible, but empty
                        float fDestRatio = _weaponDurability.TargetRatio;
                        // The target is read before the instant reset to empty, so the tween that
                        // follows can return to it.
                        _weaponDurability.SetRatio(0.0f, 0.0f, AnimatedGaugeBar.AnimationMethod.Instant);
                        // The tween time scales with the target, so the fill speed stays constant:
                        // a ratio of 0.5 takes half of
                        // WEAPON_DURABILITY_GAUGE_APPEAR_ANIMATION_DURATION and a full gauge takes
                        // all of it.
                        _weaponDurability.SetRatio(fDestRatio, WEAPON_DURABILITY_GAUGE_APPEAR_ANIMATION_DURATION * fDestRatio, AnimatedGaugeBar.AnimationMethod.Tweening);
                        _weaponDurability.Visible = true;

                        // Make bracket visible
                        _weaponDurabilityBracketLeft.Visible = true;

                        // Make weapon type visible
                        _weaponType.Visible = true;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        UpdateWeaponNameVisibility(deltaTime);

                        // Wait until done
                        if (_weaponDurability.CurrentRatio == _weaponDurability.TargetRatio)
                        {
                            _fsmWeaponHUD.ChangeState(WeaponInfoState.AppearingShowSlotDots);
                        }
                    }
                    break;

                case FSM.StateStep.Render:
                    RenderWeaponSpell();
                    break;

                case FSM.StateStep.Exit:
                    {
                        // Make right bracket visible
                        if (_weaponDurability.TargetRatio >= 1.0f)
                        {
                            _weaponDurabilityBracketRight.Visible = true;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Third appearing step: adds one slot dot every WEAPON_SLOT_DOT_DELAY until each equipped
        /// weapon has a dot, then switches to Shown.
        /// </summary>
        public void WeaponHUDStateAppearingShowSlotDots(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _weaponInfoSlotRenderCount = 0;
                        _weaponInfoSlotAppearTimer = 0.0f;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        UpdateWeaponNameVisibility(deltaTime);

                        // Update timer
                        _weaponInfoSlotAppearTimer += deltaTime;
                        if (_weaponInfoSlotAppearTimer >= WEAPON_SLOT_DOT_DELAY)
                        {
                            // Reset timer and dot that should be rendered for now
                            _weaponInfoSlotAppearTimer -= WEAPON_SLOT_DOT_DELAY;
                            _weaponInfoSlotRenderCount++;

                            // If all done
                            if (_weaponInfoSlotRenderCount > _inventory.GetEquippedWeaponCount())
                            {
                                // Start animation
                                _weaponInfoSlotRenderCount = _inventory.GetEquippedWeaponCount();
                                _fsmWeaponHUD.ChangeState(WeaponInfoState.Shown);
                            }
                        }
                    }
                    break;

                case FSM.StateStep.Render:
                    {
                        // Render stuff
                        RenderWeaponSpell();

                        // Render weapon dot indicator
                        Vector2 positionToRenderWeaponIndicator = INVENTORY_WEAPON_INDICATOR_POS;
                        // One sprite is reused for every dot by moving it before each render. It
                        // starts at INVENTORY_WEAPON_INDICATOR_POS and steps 5 units right, so dot
                        // i sits 5 times i to the right of the start.
                        for (int i = 0; i < _weaponInfoSlotRenderCount; i++)
                        {
                            // Set position for dot indicator
                            _weaponSlotDot.Position2D = positionToRenderWeaponIndicator;
                            _weaponSlotDot.Animator.Render(_weaponSlotDot.GetRenderPriority());

                            // Update position for next dot
                            positionToRenderWeaponIndicator.X += 5.0f;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Steady state of the weapon panel. Enter sets every part to its final look directly, so
        /// the panel ends up the same however Shown is reached. Execute swaps the gauge for a
        /// warning flash when durability is low.
        /// </summary>
        public void WeaponHUDStateShown(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Make group visible
                        _weaponGroup.Visible = true;

                        // Force last frame
                        _weaponBackground.Animator.CurrentFrameID = _weaponBackground.Animator.CurrentAnimationFrameCount - 1;

                        // Enable weapon info parts
                        _weaponType.Visible = true;
                        _weaponDurability.Visible = true;
                        _weaponDurabilityBracketLeft.Visible = true;
                        if (_weaponDurability.TargetRatio >= 1.0f)
                        {
                            _weaponDurabilityBracketRight.Visible = true;
                        }

                        // Show spell top bar
                        _weaponSpellTopBar.Visible = true;
                        // The top bar is resized after it is made visible, and the weapon name is
                        // then marked visible.
                        ResizeWeaponNameTopBar();
                        _isWeaponNameVisible = true;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        // Check for weapon durability warning
                        if (_inventory != null)
                        {
                            Weapon currentWeapon = _inventory.CurrentEquippedWeapon;
                            // At durability 4 or less the gauge and both brackets hide and the
                            // flash shows instead. At 5 or more, or with no weapon equipped, the
                            // else branch restores the gauge and left bracket, and the right
                            // bracket only for a full gauge.
                            if (currentWeapon != null && currentWeapon.Durability <= 4)
                            {
                                _weaponDurability.Visible = false;
                                _weaponDurabilityBracketLeft.Visible = false;
                                _weaponDurabilityBracketRight.Visible = false;
                                _weaponDurabilityFlash.Visible = true;
                            }
                            else
                            {
                                _weaponDurability.Visible = true;
                                _weaponDurabilityBracketLeft.Visible = true;
                                if (_weaponDurability.TargetRatio >= 1.0f)
                                {
                                    _weaponDurabilityBracketRight.Visible = true;
                                }

                                _weaponDurabilityFlash.Visible = false;
                            }
                        }
                    }
                    break;

                case FSM.StateStep.Render:
                    {
                        // Render weapon selection
                        RenderWeaponSpell();
                        // Shown is the only weapon state that also renders the weapon selection.
                        RenderWeaponSelection();
                    }
                    break;
            }
        }
        /// <summary>
        /// Hides the group on Enter and switches to Hidden on the next Execute, so disappearing
        /// lasts one tick.
        /// </summary>
        public void WeaponHUDStateDisappearing(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Hide group
                        _weaponGroup.Visible = false;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        _fsmWeaponHUD.ChangeState(WeaponInfoState.Hidden);
                    }
                    break;
            }
        }
        /// <summary>
        /// Resting state of the tally machine; it hides the tally panel. The weapon outro's Exit
        /// returns the machine here in Tournament mode.
        /// </summary>
        public void TournamentTallyStateHidden(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Hide GUI
                        _tournamentTallyGroup.Visible = false;
                    }
                    break;
            }
        }
        /// <summary>
        /// Keeps the panel hidden for one second, then moves on to ShowPoints.
        /// </summary>
        public void TournamentTallyStateWaitToStart(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Hide GUI
                        _tournamentTallyGroup.Visible = false;

                        // Reset timer
                        _stateTimer = 1.0f;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0.0f)
                        {
                            _fsmTournamentTally.ChangeState(TournamentTallyState.ShowPoints);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Shows the energy, time and perfect bonus values with a sound cue while the separator,
        /// bonus header and total stay hidden, then moves to ShowBonus after 0.5 seconds.
        /// </summary>
        public void TournamentTallyStateShowPoints(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Show points etc...
                        _tournamentTallyGroup.Visible = true;

                        // Show points
                        _tournamentTallyEnergyValue.OverrideString = TournamentManager.ToScoreString(TournamentManager.Singleton.GetBonusEnergyPoints());
                        _tournamentTallyTimeValue.OverrideString = TournamentManager.ToScoreString(TournamentManager.Singleton.GetBonusTimePoints());
                        _tournamentTallyPerfectValue.OverrideString = TournamentManager.ToScoreString(TournamentManager.Singleton.GetBonusPerfectPoints());

                        // Hide points
                        _tournamentTallySeparator.Visible = false;
                        _tournamentTallyBonusHeader.Visible = false;
                        _tournamentTallyBonusValue.Visible = false;

                        // Reset timer
                        _stateTimer = 0.5f;

                        // Play sound
                        AudioManager.Singleton.PlaySound(TournamentTallyScoreAppear);
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0.0f)
                        {
                            _fsmTournamentTally.ChangeState(TournamentTallyState.ShowBonus);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Reveals the separator, the bonus header and a total that reads "0", plays the same sound
        /// cue, and after 0.5 seconds starts the count.
        /// </summary>
        public void TournamentTallyStateShowBonus(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Show points etc...
                        _tournamentTallySeparator.Visible = true;
                        _tournamentTallyBonusHeader.Visible = true;

                        _tournamentTallyBonusValue.OverrideString = "0";
                        _tournamentTallyBonusValue.Visible = true;

                        // Reset timer
                        _stateTimer = 0.5f;

                        // Play sound
                        AudioManager.Singleton.PlaySound(TournamentTallyScoreAppear);
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0.0f)
                        {
                            _fsmTournamentTally.ChangeState(TournamentTallyState.CalculateBonus);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Counts the shown bonus total up in 100-point steps every 0.04 seconds until it reaches
        /// GetAllBonusPoints, or ends at once on a menu button from _controller. Either way it
        /// moves to WaitToEnd, and Exit applies the bonus.
        /// </summary>
        public void TournamentTallyStateCalculateBonus(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Get bonus points
                        _bonusPoints = TournamentManager.Singleton.GetAllBonusPoints();
                        _bonusPointsAccumulated = 0;
                        // The timer starts at zero so the first Execute takes a step at once.
                        _stateTimer = 0.0f;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        bool done = false;

                        // Calculate bonus
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0.0f && _bonusPointsAccumulated < _bonusPoints)
                        {
                            // Adding to the timer instead of setting it keeps leftover frame time.
                            // For 250 bonus points the display shows 100, then 200 about 0.04
                            // seconds later, then the step to 300 is clamped to 250 and done is
                            // set.
                            _stateTimer += 0.04f;
                            _bonusPointsAccumulated += 100;
                            if (_bonusPointsAccumulated >= _bonusPoints)
                            {
                                _bonusPointsAccumulated = _bonusPoints;
                                done = true;
                            }
                            // The display changes only on ticks that take a step, one step per
                            // tick at most.
                            _tournamentTallyBonusValue.OverrideString = TournamentManager.ToScoreString(_bonusPointsAccumulated);
                        }

                        // Any menu input skips the calculation
                        if (_controller != null)
                        {
                            // Any of these nine menu buttons pressed this frame ends the count
                            // early; the shown value then jumps to the full total in Exit.
                            if (_controller.MenuAccept.IsJustTriggered ||
                                _controller.MenuCancel.IsJustTriggered ||
                                _controller.MenuActionX.IsJustTriggered ||
                                _controller.MenuActionY.IsJustTriggered ||
                                _controller.MenuActionRB.IsJustTriggered ||
                                _controller.MenuActionLB.IsJustTriggered ||
                                _controller.MenuStart.IsJustTriggered ||
                                _controller.MenuBack.IsJustTriggered ||
                                _controller.MenuPause.IsJustTriggered)
                            {
                                done = true;
                            }
                        }

                        // Loop click sound
                        AudioManager.Singleton.PlaySound(TournamentTallyScoreTallyLoop);

                        // Done?
                        if (done)
                        {
                            _fsmTournamentTally.ChangeState(TournamentTallyState.WaitToEnd);
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    {
                        // Make sure to set total value
                        _tournamentTallyBonusValue.OverrideString = TournamentManager.ToScoreString(_bonusPoints);

                        // Update score
                        TournamentManager.Singleton.UpdateScoreWithAllBonusPoints();

                        // Play done sound
                        AudioManager.Singleton.PlaySound(TournamentTallyScoreDone);
                    }
                    break;
            }
        }
        public void TournamentTallyStateWaitToEnd(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Reset timer
                        _stateTimer = 2.0f;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0.0f)
                        {
                            _fsmTournamentTally.ChangeState(TournamentTallyState.Done);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Final tally state with no behaviour of its own; StateTournamentTally checks for it to
        /// finish the sequence.
        /// </summary>
        public void TournamentTallyStateDone(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    break;
            }
        }
        /// <summary>
        /// Resting state of the status icon machine. Enter resets the cycle index, the current
        /// effect and the timer, and hides the icon; Exit makes the icon visible again.
        /// </summary>
        public void StatusEffectIconStateHidden(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _statusEffectCurrentIndex = 0;
                        _statusEffectCurrent = null;
                        _statusIconCycleTimer = 0f;
                        _statusEffectIcon.Visible = false;
                    }
                    break;

                case FSM.StateStep.Exit:
                    {
                        _statusEffectIcon.Visible = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// Shows the status effect at _statusEffectCurrentIndex, wrapping to 0 past the end of the
        /// list. If more than one effect is active and the icon animation plays, it starts a
        /// STATUS_ICON_CYCLE_DELAY countdown that leads to Flipping.
        /// </summary>
        public void StatusEffectIconStateShown(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _statusIconCycleTimer = 0f;

                        SaveGame saveGame = (SaveGame)PlayerManager.Singleton.Players[0].Save;
                        if (saveGame == null)
                        {
                            // With no save or no active effects, Enter returns early with the
                            // timer at 0, so Execute never counts down and no flip starts.
                            return;
                        }

                        if (saveGame.Status.CurrentStatusEffects.Count == 0)
                        {
                            return;
                        }

                        // Select current status effect/set icon
                        if (_statusEffectCurrentIndex >= saveGame.Status.CurrentStatusEffects.Count)
                        {
                            _statusEffectCurrentIndex = 0;
                        }
                        _statusEffectCurrent = saveGame.Status.CurrentStatusEffects[_statusEffectCurrentIndex];

                        // With a single effect, or when PlayStatusEffectIconAnimation returns
                        // false, the timer stays at 0 and the icon does not cycle.
                        if (PlayStatusEffectIconAnimation() && saveGame.Status.CurrentStatusEffects.Count > 1)
                        {
                            // Cycle icon between other status effects
                            _statusIconCycleTimer = STATUS_ICON_CYCLE_DELAY;
                        }
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        // A timer of 0 means no cycle is pending; only a positive value counts
                        // down.
                        if (_statusIconCycleTimer > 0f)
                        {
                            _statusIconCycleTimer -= deltaTime;
                            if (_statusIconCycleTimer <= 0f)
                            {
                                _fsmStatusEffectIcon.ChangeState(StatusEffectIconState.Flipping);
                                return;
                            }
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    {
                        // Exit clears the current effect, and the next Enter picks it again from
                        // the index.
                        _statusEffectCurrent = null;
                    }
                    break;
            }
        }
        /// <summary>
        /// Moves the index on and plays "Boxflip", then returns to Shown once the flip finishes;
        /// Shown's Enter wraps the index and shows the next effect.
        /// </summary>
        public void StatusEffectIconStateFlipping(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _statusEffectCurrentIndex += 1;
                        _statusEffectIcon.PlayAnimation("Boxflip");
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        if (_statusEffectIcon.Finished)
                        {
                            _fsmStatusEffectIcon.ChangeState(StatusEffectIconState.Shown);
                        }
                    }
                    break;
            }
        }
    }
}
