/*
 * Runs the main in-game HUD each frame and handles what happens after a weapon outro ends. Tick
 * works in a fixed order each frame: player energy, a delayed reveal of the _toArms element, the
 * two-phase swap animation when control passes between the squire and the paladin, the boss gauge
 * state machine, pause and inventory menu input, a queue of weapon-acquired popups, and then the
 * HUD's sub state machines. The swap animation and the boss HUD keep their progress in fields
 * between frames, so each tick picks up from the state the previous tick left. FinishWeaponOutro
 * records the stage result and chooses the next cutscene or context. The two render methods draw
 * the weapon indicators and the gradient-shaded weapon spell text.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Cutscenes;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.Menu.Control;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;
using Paris.Engine.Scene.HUD;
using Paris.Engine.System;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.Menu.Control;
using Paris.Game.System;

namespace Paris.Game.HUD
{
    /// <summary>
    /// GUI players:
    /// - Hearts
    /// - Energy
    /// - Place for power ups
    /// - Score text
    /// - Bonus text
    /// - Name and special gauge of boss (Hidden, visible on boss entrance of screen trigger)
    /// - Portraits, names and trick buttons for 2nd player (Hidden, visible if a second player plays)
    /// </summary>
    public partial class MainHUD : GameHUD
    {
        /// <summary>
        /// Runs once per frame, and the order of its steps matters. The swap state machine can
        /// reach NoChange before the bracket interpolation below checks it. _hud.Tick runs only
        /// after the boss HUD has set this frame's visibility and gauge ratios.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (_status != null)
            {
                // A frame with zero deltaTime is passed to UpdatePlayerEnergy as a boolean flag
                // instead of skipping the call.
                UpdatePlayerEnergy(deltaTime == 0);
            }

            // Counts down the delay before _toArms appears. The reveal happens once because the
            // timer is pinned to 0 and the outer check then fails. For example, 0.1 left with a
            // 0.016 step takes seven frames.
            if (_toArmsDelayTimer > 0)
            {
                _toArmsDelayTimer -= deltaTime;

                if (_toArmsDelayTimer <= 0)
                {
                    _toArmsDelayTimer = 0;
                    _toArms.Visible = true;
                    // Resetting the animator makes the element's animation start from its first
                    // frame when it becomes visible.
                    _toArms.Animator.Reset();
                }
            }

            // Two-phase swap of the controlled character's portrait and name. The outgoing name
            // slides away while the portrait fades out, then the incoming name slides back while
            // the portrait fades in. Each phase ends when the portrait animation reports Finished,
            // not after a fixed time.
            switch (_controllingPlayerState)
            {
                case ControllingPlayerState.MovingOldPlayerOut:
                    if (_playerPortrait.Finished)
                    {
                        // The incoming name is placed at the outgoing name's current,
                        // already-moved position, so it slides back from where the old one
                        // stopped.
                        _playerPortrait.PlayAnimation(_controllingSquire ? "Flameportraitfadein" : "Gritportraitfadein");
                        _squireName.Visible = _controllingSquire;
                        _paladinName.Visible = !_controllingSquire;

                        if (_controllingSquire)
                        {
                            _squireName.Position2D = _paladinName.Position2D;
                        }
                        else
                        {
                            _paladinName.Position2D = _squireName.Position2D;
                        }

                        _controllingPlayerState = ControllingPlayerState.MovingNewPlayerIn;
                    }
                    else
                    {
                        if (_controllingSquire)
                        {
                            // Subtracting moves the outgoing name toward negative Y at
                            // PLAYER_NAME_SWAP_SPEED per unit of deltaTime until the fade-out
                            // finishes.
                            _paladinName.Position2D -= Vector2.UnitY * PLAYER_NAME_SWAP_SPEED * (float)deltaTime;
                        }
                        else
                        {
                            _squireName.Position2D -= Vector2.UnitY * PLAYER_NAME_SWAP_SPEED * (float)deltaTime;
                        }
                    }
                    break;

                case ControllingPlayerState.MovingNewPlayerIn:
                    if (_playerPortrait.Finished)
                    {
                        // The fade-in is replaced by the idle animation. Names snap to their rest
                        // positions in case the portrait finished before the slide reached them.
                        _playerPortrait.PlayAnimation(_controllingSquire ? "Flameportraitidle" : "Gritportraitidle");

                        if (_controllingSquire)
                        {
                            _squireName.Position2D = _squireNameInitialPosition;
                        }
                        else
                        {
                            _paladinName.Position2D = _paladinNameInitialPosition;
                        }

                        ResetBracketPositions();
                        _controllingPlayerState = ControllingPlayerState.NoChange;
                    }
                    else
                    {
                        if (_controllingSquire)
                        {
                            _squireName.Position2D += Vector2.UnitY * PLAYER_NAME_SWAP_SPEED * (float)deltaTime;

                            // Clamps the name so a large deltaTime cannot carry it past its rest
                            // position. The comparison assumes the name approaches from smaller Y.
                            if (_squireName.Position2D.Y > _squireNameInitialPosition.Y)
                            {
                                _squireName.Position2D = _squireNameInitialPosition;
                            }
                        }
                        else
                        {
                            _paladinName.Position2D += Vector2.UnitY * PLAYER_NAME_SWAP_SPEED * (float)deltaTime;

                            if (_paladinName.Position2D.Y > _paladinNameInitialPosition.Y)
                            {
                                _paladinName.Position2D = _paladinNameInitialPosition;
                            }
                        }
                    }

                    break;
            }

            // Brackets and lives counters move on their own timer for the whole swap, separate
            // from the portrait phases. percentTimer is the elapsed fraction clamped to 0..1. If
            // the delay were 0.5 and 0.2 had elapsed, it would be 0.4, so each element would sit
            // 40% of the way from start to target.
            if (_controllingPlayerState != ControllingPlayerState.NoChange)
            {
                _bracketMovementTimer += deltaTime;
                float percentTimer = Paris.ParisMath.Clamp(_bracketMovementTimer / PLAYER_NAME_SWAP_DELAY, 0, 1);

                // Once the fraction reaches 1, positions are snapped to their final values on
                // every remaining frame of the swap instead of interpolated.
                if (percentTimer >= 1)
                {
                    ResetBracketPositions();
                    ResetLivesPositions();
                }
                else
                {
                    if (_controllingSquire)
                    {
                        // When the squire takes control, its brackets travel from the paladin's
                        // upgraded bracket positions and its lives counter from the paladin's
                        // lives position, ending at the squire's initial positions.
                        _squireHealthBarBrackets[0].Position2D = Paris.ParisMath.Lerp(_paladinHealthBarBracketsUpgradedPosition[0], _squireHealthBarBracketsInitialPosition[0], percentTimer);
                        _squireHealthBarBrackets[1].Position2D = Paris.ParisMath.Lerp(_paladinHealthBarBracketsUpgradedPosition[1], _squireHealthBarBracketsInitialPosition[1], percentTimer);
                        _squireLives.Position2D = Paris.ParisMath.Lerp(_paladinLivesInitialPosition, _squireLivesInitialPosition, percentTimer);
                    }
                    else
                    {
                        // Mirror case: the paladin's elements travel from the squire's initial
                        // positions to the paladin's own.
                        _paladinHealthBarBrackets[0].Position2D = Paris.ParisMath.Lerp(_squireHealthBarBracketsInitialPosition[0], _paladinHealthBarBracketsUpgradedPosition[0], percentTimer);
                        _paladinHealthBarBrackets[1].Position2D = Paris.ParisMath.Lerp(_squireHealthBarBracketsInitialPosition[1], _paladinHealthBarBracketsUpgradedPosition[1], percentTimer);
                        _paladinLives.Position2D = Paris.ParisMath.Lerp(_squireLivesInitialPosition, _paladinLivesInitialPosition, percentTimer);
                    }
                }
            }

            Scene2d currentScene = Scene2d.Active;

            // Boss HUD logic is skipped on frames with zero deltaTime, so its timers and state
            // freeze instead of advancing.
            if (currentScene != null && deltaTime > 0)
            {
                bool isBossFound = false;

                // Each frame handles only the first boss that is active, alive and has its HUD
                // visible; the break after its switch ends the search. If no boss qualifies,
                // isBossFound stays false and the hide path below runs.
                foreach (IBoss boss in currentScene.GetGameObjectsOfType<IBoss>())
                {
                    if (!boss.GameObject.Active)
                        continue;

                    if (!boss.IsDead && boss.IsHUDVisible)
                    {
                        // A boss with no name sets the text ID to null through the
                        // null-conditional instead of throwing.
                        _bossName.Text.ID = boss.BossName?.ID;
                        isBossFound = true;

                        // Recomputed each frame from the intro type. When true, the code below
                        // never sends CutsceneStop for this boss and ignores the skip-intro cheat.
                        _bossManualEndIntro = IsBossIntroManualEnd(boss.BossIntroType);

                        switch (_bossHUDState)
                        {
                            // Hiding falls into the same branch, so a boss that reappears while
                            // the gauge is draining restarts its intro from the beginning. One of
                            // three paths is chosen: the skip-intro cheat shows the full gauge at
                            // once, the warning intro plays first, or the gauge background appears
                            // directly.
                            case BossHUDStates.Hidden:
                            case BossHUDStates.Hiding:
                                _bossHUDState = BossHUDStates.Hidden;
                                _bossIntroPlaying = true;

                                if (IsBossIntroPlayerCutscene(boss.BossIntroType))
                                {
                                    // Intros that use a player cutscene announce the start and ask
                                    // each active player character to flip toward the boss object.
                                    SendMessageAll(GameMessageType.BossIntroStart, null); 
                                    SendMessageAll(GameMessageType.CutscenePlayerSetFlipRequested, new CutscenePlayerSetFlipRequestedMessageInfo { PlayerType = PlayerType.Squire, OnlyIfActive = true, Target = boss.GameObject });
                                    SendMessageAll(GameMessageType.CutscenePlayerSetFlipRequested, new CutscenePlayerSetFlipRequestedMessageInfo { PlayerType = PlayerType.Paladin, OnlyIfActive = true, Target = boss.GameObject });
                                }

                                // The cheat is ignored for manual-end intros, so those still go
                                // through the warning or the gauge intro.
                                if (!_bossManualEndIntro && CheatManager.Singleton.IsActive((int)GameCheats.SkipIntro))
                                {
                                    _bossGroup.Visible = false;
                                    _bossName.Visible = true;
                                    // The ratio is HP over MaxHP. For example, 300 of 400 gives
                                    // 0.75.
                                    _bossEnergy.SetRatio((float)boss.HP / (float)boss.MaxHP, BOSS_GAUGE_UPDATE_ANIMATION_DURATION, AnimatedGaugeBar.AnimationMethod.AnimationRunning);
                                    _bossIntroPlaying = false;
                                    SendMessageAll(GameMessageType.BossIntroEnd, null);
                                    SendMessageAll(GameMessageType.CutsceneStop, null);
                                    _bossHUDState = BossHUDStates.Visible;
                                }
                                else if (IsBossIntroWarningEnabled(boss.BossIntroType))
                                {
                                    _bossGroup.Visible = false;
                                    _bossHUDTimer = BOSS_HUD_INTRO_WARNING_PART_DURATION;
                                    _bossWarning.PlayAnimation("HudBosswarning");
                                    _bossWarning.Animator.Replay();
                                    _bossWarning.Visible = true;
                                    _bossHUDState = BossHUDStates.IntroWarning;
                                    // Null means the warning sound is not armed yet; the
                                    // IntroWarning state arms it later.
                                    _bossWarningSoundTimer = null;
                                }
                                else
                                {
                                    _bossGroup.Visible = true;
                                    _bossName.Visible = false;
                                    _bossEnergy.ReplayAnimations();
                                    // The direct path skips the warning and starts the gauge
                                    // background from an empty gauge, with no animation.
                                    _bossEnergy.SetRatio(0, 0, AnimatedGaugeBar.AnimationMethod.AnimationRunning);
                                    _bossHUDState = BossHUDStates.IntroGaugeBackgroundAppear;
                                }
                                break;

                            // Counts _bossHUDTimer down from BOSS_HUD_INTRO_WARNING_PART_DURATION.
                            // Once it drops to 3.5000002 or below, the sound timer is armed with
                            // BOSS_HUD_INTRO_WARNING_SOUND_DURATION, and PlaySound is then called
                            // on every frame while that sound timer stays positive. When the main
                            // timer runs out, the gauge background is shown.
                            case BossHUDStates.IntroWarning:
                                if (IsBossIntroWarningEnabled(boss.BossIntroType) && _bossWarningSoundTimer != null)
                                {
                                    // _bossWarningSoundTimer is nullable and is only decremented
                                    // after it has been armed, which the null check above ensures.
                                    _bossWarningSoundTimer -= deltaTime;

                                    if (_bossWarningSoundTimer > 0)
                                        AudioManager.Singleton.PlaySound(_bossWarningSound);
                                }

                                _bossHUDTimer -= deltaTime;

                                if (_bossHUDTimer <= 3.5000002f && _bossWarningSoundTimer == null)
                                {
                                    _bossWarningSoundTimer = BOSS_HUD_INTRO_WARNING_SOUND_DURATION;
                                }

                                if (_bossHUDTimer <= 0)
                                {
                                    // BossIntroEnd is sent when the warning ends, before the gauge
                                    // animates. CutsceneStop waits until the gauge has filled.
                                    SendMessageAll(GameMessageType.BossIntroEnd, null);

                                    _bossGroup.Visible = true;
                                    _bossName.Visible = false;
                                    _bossEnergy.ReplayAnimations();
                                    // The gauge is set empty with no animation, so the later fill
                                    // animates up from zero.
                                    _bossEnergy.SetRatio(0, 0, AnimatedGaugeBar.AnimationMethod.AnimationRunning);
                                    _bossHUDState = BossHUDStates.IntroGaugeBackgroundAppear;
                                }
                                break;

                            case BossHUDStates.IntroGaugeBackgroundAppear:
                                // Waits for the gauge background animation to finish. It then
                                // fills the gauge to the boss's current HP fraction over
                                // BOSS_GAUGE_INITIAL_ANIMATION_DURATION, framerate-controlled, and
                                // reveals the name.
                                if (_bossEnergy.IsBackgroundAppearFinished)
                                {
                                    _bossEnergy.SetRatio((float)boss.HP / (float)boss.MaxHP, BOSS_GAUGE_INITIAL_ANIMATION_DURATION, AnimatedGaugeBar.AnimationMethod.FramerateControlled);
                                    _bossName.Visible = true;

                                    _bossHUDState = BossHUDStates.IntroGaugeFill;
                                }
                                break;

                            case BossHUDStates.IntroGaugeFill:
                                // RatioAnimationProgress reaching 1 marks the fill as done. Only
                                // then is the cutscene stopped, unless the intro ends manually,
                                // and the HUD set to Visible.
                                if (_bossEnergy.RatioAnimationProgress >= 1)
                                {
                                    if (!_bossManualEndIntro)
                                    {
                                        SendMessageAll(GameMessageType.CutsceneStop, null);
                                    }

                                    _bossHUDState = BossHUDStates.Visible;
                                }
                                break;

                            case BossHUDStates.Visible:
                                // Each visible frame re-targets the gauge to the current HP ratio,
                                // so damage animates over BOSS_GAUGE_UPDATE_ANIMATION_DURATION.
                                // Clearing _bossIntroPlaying here keeps a later hide from sending
                                // CutsceneStop.
                                _bossIntroPlaying = false;
                                _bossEnergy.SetRatio((float)boss.HP / (float)boss.MaxHP, BOSS_GAUGE_UPDATE_ANIMATION_DURATION, AnimatedGaugeBar.AnimationMethod.AnimationRunning);
                                break;
                        }
                        break;
                    }
                }

                // No qualifying boss this frame. The gauge starts draining to zero once, on
                // entering Hiding; when the drain completes, the group and warning are hidden. If
                // the boss disappeared mid-intro, the intro cutscene is stopped here unless the
                // intro ends manually.
                if (!isBossFound && _bossHUDState != BossHUDStates.Hidden)
                {
                    if (_bossHUDState != BossHUDStates.Hiding)
                    {
                        _bossEnergy.SetRatio(0, BOSS_GAUGE_HIDING_ANIMATION_DURATION, AnimatedGaugeBar.AnimationMethod.AnimationRunning);
                        _bossHUDState = BossHUDStates.Hiding;
                    }

                    if (_bossEnergy.RatioAnimationProgress >= 1)
                    {
                        if (_bossIntroPlaying && !_bossManualEndIntro)
                        {
                            SendMessageAll(GameMessageType.CutsceneStop, null);
                        }

                        _bossIntroPlaying = false;
                        _bossHUDState = BossHUDStates.Hidden;
                        _bossGroup.Visible = false;
                        _bossWarning.Visible = false;
                    }
                }
            }

            // The underlying HUD is ticked after the boss state has been updated for this frame.
            _hud.Tick(deltaTime);

            // Menu input is read only while paused, and not during the tournament tally state even
            // if paused.
            if (Paused && _fsm.CurrentState != (byte)States.TournamentTally)
            {
                _pauseMenu.Tick(deltaTime);

                PlayerController controller = _controller as PlayerController;

                if (controller != null)
                {
                    // RB and LB switch between the pause and inventory pages. goToState starts at
                    // the States.Count sentinel and keeps it unless the FSM is on one of those
                    // pages or sliding between them; in that case neither test below matches and
                    // the cancel sound plays.
                    if (controller.MenuActionRB.IsJustTriggered || controller.MenuActionLB.IsJustTriggered)
                    {
                        if (!IsInventoryBlocked)
                        {
                            States goToState = States.Count;

                            if (_fsm.IsInState((byte)States.Inventory) || _fsm.IsInState((byte)States.Paused))
                            {
                                goToState = (States)_fsm.CurrentState;
                            }
                            else if (_fsm.IsInState((byte)States.SlidePauseMenu))
                            {
                                // Mid-slide, the page being slid to counts as the current one, so
                                // the shoulder press is judged against the destination.
                                goToState = _nextState;
                            }

                            // RB only moves from Paused to Inventory, and LB only from Inventory
                            // to Paused. Pressing toward the page already showing plays the cancel
                            // sound.
                            if ((goToState == States.Paused && controller.MenuActionRB.IsJustTriggered)
                                || (goToState == States.Inventory && controller.MenuActionLB.IsJustTriggered))
                            {
                                AudioManager.Singleton.PlaySound(MenuSounds.CHANGE_SCREEN_SOUND);
                                _nextState = goToState == States.Paused ? States.Inventory : States.Paused;

                                // Slide
                                if (_fsm.CurrentState == (byte)States.SlidePauseMenu)
                                {
                                    // A press mid-slide reverses the slide. The timer is mirrored
                                    // within PAUSEMENU_MOVE_DURATION: a duration of 0.3 and a
                                    // timer of 0.1 give 0.2. Start positions are taken from where
                                    // the menu and header are now, so the reversed slide begins
                                    // without a jump.
                                    _slideTimer = PAUSEMENU_MOVE_DURATION - _slideTimer;
                                    _slideMenuStartX = _pauseMenuGroup.Position.X;
                                    _slidePauseHeaderStartY = _pauseTitle.Position.Y;
                                }
                                else
                                {
                                    _fsm.ChangeState((byte)States.SlidePauseMenu);
                                }
                            }
                            else
                            {
                                AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
                            }
                        }
                    }
                    else if (controller.MenuCancel.IsJustTriggered)
                    {
                        // Cancel closes the menu from the main page or mid-slide, and returns from
                        // Popup and Options to the main page. In the inventory it closes the menu
                        // only when the equipped-weapons selection has focus.
                        bool doBack = false;

                        switch ((States)_fsm.CurrentState)
                        {
                            case States.Paused:
                            case States.SlidePauseMenu:
                                doBack = true;
                                break;
                            case States.Popup:
                                AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
                                _fsm.ChangeState((byte)States.Paused);
                                break;

                            case States.Options:
                                AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
                                _fsm.ChangeState((byte)States.Paused);
                                break;

                            case States.Inventory:
                                if (_inventoryEquippedSelection.IsMenuFocus)
                                {
                                    // Check if menu switched its focus at this frame
                                    if (!_pauseMenu.JustSwitchedFocus)
                                    {
                                        doBack = true;
                                    }
                                }
                                break;
                        }

                        if (doBack)
                        {
                            AudioManager.Singleton.PlaySound(MenuSounds.EXIT_SOUND);
                            Scene2d.Active.Paused = false;
                        }
                    }
                    else if (!_previouslyPressingPaused && controller.PressedPause())
                    {
                        AudioManager.Singleton.PlaySound(MenuSounds.EXIT_SOUND);
                        Scene2d.Active.Paused = false;
                    }
                    else
                    {
                        _previouslyPressingPaused = false;
                    }
                }
            }

            _fsmTutorial.Tick(deltaTime);

            // The popup's moving icon is ticked every frame, and the popup hides itself once its
            // animation finishes.
            _weaponAddedEquippedMoveIcon.Tick(deltaTime);
            if (_weaponAddedEquipped.Finished)
            {
                _weaponAddedEquipped.Visible = false;
            }

            // Every queued entry's timer advances each frame, not just the first one's. An entry
            // waiting behind a showing popup may therefore already be due when that popup
            // finishes.
            foreach (WeaponAddedEquippedData queueData in _weaponAddedEquippedQueue)
            {
                queueData.Timer += deltaTime;
            }

            // The first entry is shown once the popup is hidden and the entry has waited
            // WEAPON_ADDED_EQUIPPED_MOVE_DURATION, so at most one entry starts per frame. Its data
            // object moves to the free list for reuse.
            if (_weaponAddedEquippedQueue.Count > 0 && !_weaponAddedEquipped.Visible)
            {
                WeaponAddedEquippedData nextData = _weaponAddedEquippedQueue[0];

                if (nextData.Timer >= WEAPON_ADDED_EQUIPPED_MOVE_DURATION)
                {
                    _weaponAddedEquippedQueue.RemoveAt(0);
                    _weaponAddedEquippedDataFreeList.Add(nextData);

                    _weaponAddedEquipped.Position2D = nextData.EndHUDPosition;
                    _weaponAddedEquipped.Animator.Replay();
                    // Replay restarts the animation first, then it plays at half speed.
                    _weaponAddedEquipped.Animator.PlaySpeed = 0.5f;
                    _weaponAddedEquipped.Visible = true;

                    // The weapon info panel is refreshed and its intro started only when a weapon
                    // is equipped and the panel is not already in that intro.
                    if (!_fsmWeaponHUD.IsInState((byte)WeaponInfoState.AppearingIntro) && _inventory.CurrentEquippedWeapon != null)
                    {
                        SetWeaponInfo(_controllingSquire, _inventory);
                        _fsmWeaponHUD.ChangeState((byte)WeaponInfoState.AppearingIntro);
                    }
                }
            }

            // In editor mode these three state machines are not ticked, so their states stay
            // unchanged.
            if (!ContextManager.Singleton.EditorMode)
            {
                _fsmWeaponHUD.Tick(deltaTime);
                _fsmStatusEffectIcon.Tick(deltaTime);
                _fsmTournamentTally.Tick(deltaTime);
            }

            // Tournament values refresh every frame in tournament mode; challenge values refresh
            // only while their group is shown.
            if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
            {
                UpdateTournamentValues();
            }

            if (_challengeGroup.Visible)
            {
                UpdateChallengeValues();
            }
        }

        /// <summary>
        /// Handles named events from the weapon background animation. ResizeWeaponNameBar shows and
        /// sizes the top bar. ShowWeaponName sets the flag RenderWeaponSpell needs before it draws
        /// anything. Any other message is ignored.
        /// </summary>
        private void WeaponBackgroundAnimMessageTriggered(object sender, AnimMessageEventArgs e)
        {
            if (e.Message == "ResizeWeaponNameBar")
            {
                _weaponSpellTopBar.Visible = true;
                ResizeWeaponNameTopBar();
            }
            else if (e.Message == "ShowWeaponName")
            {
                _isWeaponNameVisible = true;
            }
        }

        private void WeaponOutroAnimMessageTriggered(object sender, AnimMessageEventArgs e)
        {
        }

        /// <summary>
        /// Called after the weapon outro to close out the fight, using the first player's save.
        /// Story mode, and any mode without a case of its own through default, records the stage
        /// completion. It then chooses a cutscene followed by level select, level select directly,
        /// or nothing. Tournament mode hands the save to TournamentManager.FinishFight.
        /// </summary>
        private void FinishWeaponOutro()
        {
            SaveGame save = (SaveGame)PlayerManager.Singleton.Players.FirstOrDefault().Save;
            GameMode currentGameMode = GameInfo.Singleton.CurrentGameMode;

            switch (currentGameMode)
            {
                case GameMode.Story:
                default:
                    {
                        Stage stage = ContextManager.Singleton.CurrentContext as Stage;
                        bool newClear = StageManager.Singleton.CompleteStage(stage, save);
                        // With a null stage the lifted comparison yields false, so insideTower is
                        // false.
                        bool insideTower = stage?.Info.InvertedTowerIndex >= 0;

                        StageInfo startInfo = StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart);
                        // The flag is set only when the cleared stage is the configured starting
                        // stage and this is a new clear.
                        if (stage != null && startInfo != null && stage.Info.ID == startInfo.ID && newClear)
                        {
                            GameInfo.Singleton.JustClearedFirstStageFirstTime = true;
                        }

                        int clearedWorldStagesCount = StageManager.Singleton.GetClearedWorldStagesCount(save);
                        bool allWorldStagesCleared = StageManager.Singleton.HasClearedAllWorldStages(save);

                        if (allWorldStagesCleared)
                        {
                            AchievementData.Unlock(AchievementID.WorldChampion);
                        }

                        // Inside the tower, once tower progression is done, the method returns
                        // without switching context.
                        if (insideTower && StageManager.Singleton.InvertedTowerProgressionDone(save, stage.Info.IsRemix))
                        {
                            return;
                        }
                        else if ((newClear || insideTower) && stage != null && !string.IsNullOrEmpty(stage.Info.EndOfStageCutscenePath))
                        {
                            GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = insideTower;
                            CutsceneContext.CutscenesToLoad = new string[1] { stage.Info.EndOfStageCutscenePath };
                            CutsceneContext.NextContext = GameSettings.Singleton.GameContextLevelSelect;
                            CutsceneContext.SwitchTo(1, true, true);
                        }
                        else if (!insideTower && newClear)
                        {
                            if (allWorldStagesCleared)
                            {
                                GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;
                                CutsceneContext.CutscenesToLoad = new string[1] { GameSettings.Singleton.InvertedTowerCutscenePath };
                                CutsceneContext.NextContext = GameSettings.Singleton.GameContextLevelSelect;
                                CutsceneContext.SwitchTo(1, true, true);
                            }
                            else if (clearedWorldStagesCount == GameSettings.Singleton.TutorialBreakWeaponStageClearRequirement)
                            {
                                GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;
                                CutsceneContext.CutscenesToLoad = new string[1] { GameSettings.Singleton.TutorialBreakWeaponsCutscenePath };
                                CutsceneContext.NextContext = GameSettings.Singleton.GameContextLevelSelect;
                                CutsceneContext.SwitchTo(1, true, true);
                            }
                            else if (clearedWorldStagesCount == GameSettings.Singleton.TutorialParryCutsceneStageClearRequirement)
                            {
                                GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;
                                CutsceneContext.CutscenesToLoad = new string[1] { GameSettings.Singleton.TutorialParryCutscenePath };
                                CutsceneContext.NextContext = GameSettings.Singleton.GameContextLevelSelect;
                                CutsceneContext.SwitchTo(1, true, true);
                            }
                            else if (clearedWorldStagesCount == GameSettings.Singleton.TutorialUltimateWeaponStageClearRequirement)
                            {
                                GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;
                                CutsceneContext.CutscenesToLoad = new string[1] { GameSettings.Singleton.TutorialUltimateWeaponCutscenePath };
                                CutsceneContext.NextContext = GameSettings.Singleton.GameContextLevelSelect;
                                CutsceneContext.SwitchTo(1, true, true);
                            }
                            else
                            {
                                GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = insideTower;
                                ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextLevelSelect);
                            }
                        }
                        else
                        {
                            // Reached by repeat clears outside the tower, and by tower clears
                            // without an end cutscene while progression is unfinished; both go
                            // straight to level select.
                            GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = insideTower;
                            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextLevelSelect);
                        }
                    }
                    break;

                case GameMode.Tournament:
                    {
                        TournamentManager.Singleton.FinishFight(save);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws one indicator per equipped weapon, only while the paladin is controlled.
        /// Indicators start at INVENTORY_WEAPON_INDICATOR_POS and step 5 units right, with the
        /// current weapon using the selected texture. With three weapons and index 1, they sit at
        /// X, X+5 and X+10, and the middle one is highlighted.
        /// </summary>
        private void RenderWeaponSelection()
        {
            if (_inventory != null && !_controllingSquire)
            {
                Renderer renderer = Renderer.Singleton;
                Vector2 curPos = INVENTORY_WEAPON_INDICATOR_POS;

                for (int i = 0; i < _inventory.GetEquippedWeaponCount(); ++i)
                {
                    renderer.DrawTexture(i == _inventory.CurrentEquippedWeaponIndex ? _weaponHUDSelected : _weaponHUDUnselected,
                                         Vector2.Zero,
                                         Vector2.Zero,
                                         curPos,
                                         Vector2.Zero,
                                         Color.White,
                                         0.0f);

                    curPos.X += 5;
                }
            }
        }

        /// <summary>
        /// Draws the weapon spell text and its title in upper case with the gradient font shader,
        /// each with its own shader data. It then restores the renderer's previous shader and data
        /// so later text drawing is unaffected. Nothing is drawn before ShowWeaponName has fired or
        /// while the gradient data is null.
        /// </summary>
        public void RenderWeaponSpell()
        {
            if (_gradientFontShaderData != null && _isWeaponNameVisible == true)
            {
                IFontShader oldFontShader = Renderer.Singleton.CurrentFontShader;
                IFontShaderData oldFontShaderData = Renderer.Singleton.CurrentFontShaderData;
                Renderer.Singleton.CurrentFontShader = Renderer.Singleton.GradientFontShader;
                Renderer.Singleton.CurrentFontShaderData = _gradientFontShaderData;
                Renderer.Singleton.DrawTextAligned(_weaponSpell.TextFont.GetFontIndex(), _weaponSpell.Position2D, _weaponSpell.DisplayedText.ToUpper(), _gradientFontShaderData.TextColor, Color.Black, _weaponSpell.TextAlignement);

                Renderer.Singleton.CurrentFontShaderData = _gradientFontShaderDataOrange;
                Renderer.Singleton.DrawTextAligned(_weaponSpellTitle.TextFont.GetFontIndex(), _weaponSpellTitle.Position2D, _weaponSpellTitle.DisplayedText.ToUpper(), _gradientFontShaderDataOrange.TextColor, Color.Black, _weaponSpellTitle.TextAlignement);


                Renderer.Singleton.CurrentFontShader = oldFontShader;
                Renderer.Singleton.CurrentFontShaderData = oldFontShaderData;

            }
        }
    }
}
