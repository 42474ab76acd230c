/*
 * Runs the gameplay HUD's lifecycle: it subscribes to game messages, registers the main state
 * machine's states, rebuilds every HUD element on reset or regained focus, and turns Game Over
 * menu choices into context switches. Reset returns each subsystem (layers, lives, tournament,
 * challenge, boss banner, tutorial, status effects, weapon-added queue) to a starting state and
 * then sets the Idle state. RegainFocus redraws weapon, energy and player displays from the
 * current _inventory and _status but leaves the main state machine alone. StartLevel marks the
 * level as begun and shows the "to arms" element. The energy gauges are resized for health
 * upgrades and animated toward the current HP ratios.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Game.Data;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.Scene;
using Paris.Engine.Scene.HUD;
using Paris.Engine.System;
using Paris.Engine.System.RichPrescence;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.Progression;
using Paris.Game.System;
using Paris.System;
using Paris.System.FSM;
using System;
using System.Collections.Generic;
using Paris.Game.Triggers;

namespace Paris.Game.HUD
{
   // Main HUD used during gameplay
   public partial class MainHUD: GameHUD
   {
      /// <summary>
      /// Calls the base first so its links stay in place, then adds the game-specific message types
      /// this HUD reacts to.
      /// </summary>
      protected override void AddMessageLinks()
      {
         base.AddMessageLinks();

         LinkMessage((int)GameMessageType.WeaponChanged);
         LinkMessage((int)GameMessageType.CheckpointActivate);
         LinkMessage((int)GameMessageType.CheckpointDeactivate);
         LinkMessage((int)GameMessageType.SpiritSpeaks);
         LinkMessage((int)GameMessageType.SpiritDone);
         LinkMessage((int)GameMessageType.EndgameHorsemanSpeaks);
         LinkMessage((int)GameMessageType.EndgameHorsemanDone);
         LinkMessage((int)GameMessageType.ControllingPlayerChanged);
         LinkMessage((int)GameMessageType.LivesChanged);
         LinkMessage((int)GameMessageType.WeaponUpdated);
         LinkMessage((int)GameMessageType.WeaponAddedEquipped);
         LinkMessage((int)GameMessageType.TutorialStart);
         LinkMessage((int)GameMessageType.TutorialComplete);
         LinkMessage((int)GameMessageType.StatusEffectAdded);
         LinkMessage((int)GameMessageType.StatusEffectRemoved);
         LinkMessage((int)GameMessageType.StatusEffectBlink);
         LinkMessage((int)GameMessageType.WeaponOutroTransition);
      }

      /// <summary>
      /// Tears down the base HUD and the four sub state machines, then drops the tutorial
      /// references so the HUD no longer holds them.
      /// </summary>
      public override void Uninit()
      {
         base.Uninit();
         _fsmTutorial.Uninit();
         _fsmWeaponHUD.Uninit();
         _fsmStatusEffectIcon.Uninit();
         _fsmTournamentTally.Uninit();
         CurrentTutorial = null;
         CurrentTutorialInstigator = null;
      }

      /// <summary>
      /// Adds this HUD's nine states after the base ones; Reset later puts the machine in Idle.
      /// </summary>
      protected override void AddStates()
      {
         base.AddStates();
         _fsm.AddState(new FSM.State(StateIdle));
         _fsm.AddState(new FSM.State(StatePaused));
         _fsm.AddState(new FSM.State(StateInventory));
         _fsm.AddState(new FSM.State(StateSlidePauseMenu));
         _fsm.AddState(new FSM.State(StateGameOver));
         _fsm.AddState(new FSM.State(StateOptions));
         _fsm.AddState(new FSM.State(StatePopup));
         _fsm.AddState(new FSM.State(StateWeaponOutro));
         _fsm.AddState(new FSM.State(StateTournamentTally));
      }

      protected MenuButtons ActiveButtons
      {
         get { return _buttonDisplay.ActiveButtons; }
         set { _buttonDisplay.ActiveButtons = value; }
      }

      public void ShowGameOver()
      {
         _fsm.ChangeState((Byte)States.GameOver);
      }

      /// <summary>
      /// Speedrun and Challenge offer no Game Over selection, so reaching them here is an
      /// assertion. Tournament tells the tournament manager and then switches context. Story
      /// reloads the current context path after recording a stage start in the first player's save.
      /// </summary>
      private void GameOverContinueSelected(SelectionItem selection)
      {
         switch (GameInfo.Singleton.CurrentGameMode)
         {
            case GameMode.Speedrun:
               Assert.Throw(false, "Should not reach this; no selection in Game Over for Speedrun.");
               break;
            case GameMode.Challenge:
               Assert.Throw(false, "Should not reach this; no selection in Game Over for Challenge.");
               break;
            case GameMode.Tournament:
               TournamentManager.Singleton.OnGameOverContinue();
               // The tournament manager is notified before the context switch starts.
               ContextManager.Singleton.SwitchToContext("", 1.0f, Color.Black, false, true);
               break;
            case GameMode.Story:
            default:
               {
                  // Application tracking, update stage resume only when the user enters the context
                  if (ContextManager.Singleton.CurrentContext is Stage)
                  {
                     var stage = (Stage)ContextManager.Singleton.CurrentContext;
                     RichPresenceManager.Singleton.SetStatus(stage.Info.RichPresence);
                  }

                  // Save we're starting a level
                  SaveGame savedata = (SaveGame)PlayerManager.Singleton.Players.FirstOrDefault().Save;
                  // The first player's save records the stage start with the current mode and
                  // difficulty before the stage reloads.
                  savedata.StartStage(GameInfo.Singleton.CurrentGameMode, GameInfo.Singleton.DifficultySetting);

                  // Restart the stage from the latest checkpoint
                  ContextManager.Singleton.SwitchToContext(ContextManager.Singleton.CurrentContextPath, 1.0f, Color.Black, false, true);
                  break;
               }
         }
      }

      /// <summary>
      /// menuPath starts as the main menu, so any mode not matched below keeps that destination.
      /// Tournament resets its manager and uses an empty path. Story goes to level select with the
      /// last chosen stage preselected.
      /// </summary>
      private void GameOverReturnToTitle(SelectionItem selection)
      {
         string menuPath = GameSettings.Singleton.GameContextMainMenu;
         switch (GameInfo.Singleton.CurrentGameMode)
         {
            case GameMode.Speedrun:
               Assert.Throw(false, "Should not reach this; no selection in Game Over for Speedrun.");
               break;
            case GameMode.Challenge:
               Assert.Throw(false, "Should not reach this; no selection in Game Over for Challenge.");
               break;
            case GameMode.Tournament:
               TournamentManager.Singleton.Reset();
               menuPath = "";
               break;
            case GameMode.Story:
               {
                  menuPath = GameSettings.Singleton.GameContextLevelSelect;

                  // No need to write save files, user might be quitting the game
                  SaveGame savedata = (SaveGame)PlayerManager.Singleton.Players.FirstOrDefault().Save;
                  // Remixed story mode keeps its own last-selected stage in the save, so the
                  // matching field is chosen here.
                  GameInfo.Singleton.NextSelectedLevelSelectStage = GameInfo.Singleton.IsStoryModeRemixed ?
                      savedata.LastSelectedStageRemixed : savedata.LastSelectedStage;
                  break;
               }
         }

         ContextManager.Singleton.SwitchToContext(menuPath, 1.0f, Color.Black, false, true);
      }

      /// <summary>
      /// A delay of zero or less is clamped to zero, and "to arms" is shown with its animation
      /// restarted. For example, StartLevel(-1) sets the timer to 0 and shows it now.
      /// StartLevel(2.5) only stores 2.5, and the element is not made visible here.
      /// </summary>
      public void StartLevel(Single toArmsDelay = 0.0f)
      {
         LevelStarted = true;
         _log.Info("Level started: HUD shown, \"to arms\"");
         _toArmsDelayTimer = toArmsDelay;
         if (_toArmsDelayTimer <= 0.0f)
         {
            _toArmsDelayTimer = 0.0f;
            _toArms.Visible = true;
            _toArms.Animator.Reset();
         }

         // Application tracking, update stage resume only when the user enters the context
         if (ContextManager.Singleton.CurrentContext is Stage)
         {
            var stage = (Stage)ContextManager.Singleton.CurrentContext;
            RichPresenceManager.Singleton.SetStatus(stage.Info.RichPresence);
         }

         // The weapon HUD plays its intro only when it is currently hidden and an equipped weapon
         // exists.
         if (IsWeaponHUDHidden && _inventory != null && _inventory.CurrentEquippedWeapon != null)
         {
            _fsmWeaponHUD.ChangeState((Byte)WeaponInfoState.AppearingIntro);
         }
      }

      /// <summary>
      /// Hides the tutorial and clears both references. Reset and RegainFocus call this so that no
      /// tutorial carries over.
      /// </summary>
      public void CancelTutorial()
      {
         _fsmTutorial.ChangeState((Byte)TutorialStates.Hidden);
         CurrentTutorial = null;
         CurrentTutorialInstigator = null;
      }

      /// <summary>
      /// A layer counts as difficulty-specific if its name contains the name of any Difficulty
      /// value. The check is a case-sensitive substring match, so the name can appear anywhere
      /// inside the layer name.
      /// </summary>
      private Boolean LayerHasDifficultySetting(Layer layer)
      {
         foreach(var diff in Enum.GetValues(typeof(Difficulty)))
         {
            if (layer.Name.Contains(diff.ToString()))
            {
               return(true);
            }
         }
         return(false);
      }

      /// <summary>
      /// Layers tagged with a difficulty are hidden unless their name contains the current setting.
      /// Layers with no difficulty in their name keep their visibility.
      /// </summary>
      private void UpdateLayerVisibility()
      {
         Playfield playfield = Scene2d.Active.Playfield;
         Difficulty difficulty = GameInfo.Singleton.DifficultySetting;

         foreach (Layer layer in playfield.LayerList)
         {
            if (LayerHasDifficultySetting(layer))
            {
               layer.Hidden = !layer.Name.Contains(difficulty.ToString());
            }
         }
      }

      /// <summary>
      /// Reset runs layer visibility first, then the base reset, and sets the Idle state last,
      /// after every sub-element has been reset.
      /// </summary>
      public override void Reset()
      {
         // In the editor the playfield is left untouched, so the layer visibility pass is skipped.
         if (!ContextManager.Singleton.EditorMode)
         {
            UpdateLayerVisibility();
         }

         base.Reset();
         LevelStarted = false;
         _hud.Reset();
         if (!ContextManager.Singleton.EditorMode)
         {
            // Lives are not refreshed in editor mode, matching the layer pass above.
            this.UpdateLives();
         }
         _challengeGroup.Visible = false;
         _tournamentGroup.Visible = false;
         // Both groups are hidden first, and only Tournament mode shows its group and refreshes
         // its values.
         if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
         {
            _tournamentGroup.Visible = true;
            this.UpdateTournamentValues();
         }
         _fsmTournamentTally.SetState((Byte) TournamentTallyState.Hidden);
         this.ResetChallenge();
         _gameGoblinIcon.Visible = GameGoblin.Singleton.IsActive;

         _pauseMenu.Reset();
         _gameOverMenu.Reset();
         _weaponOutroAnim.Reset();

         _bossGroup.Visible = false;
         _bossHUDState = BossHUDStates.Hidden;
         _bossHUDTimer = 0.0f;
         _bossWarning.Visible = false;

         HUDVisible = true;

         _controllingPlayerState = ControllingPlayerState.NoChange;
         _bracketMovementTimer = 0.0f;

         CancelTutorial();

         UpdateStatusEffects();

         _weaponAddedEquipped.Visible = false;
         // Queued weapon-added entries go back to the free list before the queue is cleared, so
         // they can be reused instead of discarded.
         _weaponAddedEquippedDataFreeList.AddRange(_weaponAddedEquippedQueue);
         _weaponAddedEquippedQueue.Clear();
         _weaponAddedEquippedMoveIcon.Reset();
         // After the reset, the move icon's animation is set back to the weapon-added move
         // animation.
         _weaponAddedEquippedMoveIcon.CurrentAnimationName = WEAPON_ADDED_EQUIPPED_MOVE_ANIMATION_ID;

         IsPauseFromGameLostFocus = false;

         _fsm.SetState((Byte)States.Idle);
      }

      /// <summary>
      /// Rebuilds the displays from current data. Energy is set instantly, and only when _status
      /// exists, because UpdatePlayerEnergy reads it without a check.
      /// </summary>
      public override void RegainFocus()
      {
         base.RegainFocus();

         SetWeaponInfo(_controllingSquire, _inventory);
         if (_status != null)
         {
            UpdatePlayerEnergy(true);
         }

         UpdatePlayerHUD(true);
         CancelTutorial();
         UpdateStatusEffects();

         _weaponAddedEquipped.Visible = false;
         _weaponAddedEquippedDataFreeList.AddRange(_weaponAddedEquippedQueue);
         _weaponAddedEquippedQueue.Clear();

         Stage stage = ContextManager.Singleton.CurrentContext as Stage;
         // The checkpoint messages are reset only in a Stage whose checkpoint did not just change,
         // so a fresh activation or deactivation keeps its message. Outside a Stage they are left
         // untouched.
         if (stage != null && !stage.CheckpointJustChanged)
         {
            _checkPointActivateMessage.Reset();
            _checkPointDeactivateMessage.Reset();
         }
         _spiritMessage.Reset();
         _endgameChoiceMessage.Reset();

         // The weapon HUD is hidden while the squire is in control. Otherwise it is shown only
         // when a weapon is equipped.
         if (_controllingSquire)
         {
            _fsmWeaponHUD.ChangeState((Byte)WeaponInfoState.Hidden);
         }
         else if (_inventory != null && _inventory.CurrentEquippedWeapon != null)
         {
            _fsmWeaponHUD.ChangeState((Byte)WeaponInfoState.Shown);
         }
         else
         {
            _fsmWeaponHUD.ChangeState((Byte)WeaponInfoState.Hidden);
         }
      }

      /// <summary>
      /// The body is empty, so the base LoseFocus does not run for this HUD.
      /// </summary>
      public override void LoseFocus()
      {
      }

      /// <summary>
      /// A new language can change the weapon name text, so the top bar is resized after the base
      /// handling.
      /// </summary>
      public override void OnLanguageChanged()
      {
         base.OnLanguageChanged();
         this.ResizeWeaponNameTopBar();
      }

      /// <summary>
      /// Only the two Warning variants enable the boss warning; any other value, including unlisted
      /// ones, returns false.
      /// </summary>
      private Boolean IsBossIntroWarningEnabled(BossIntroTypes introType)
      {
         switch (introType)
         {
            case BossIntroTypes.Warning:
            case BossIntroTypes.WarningManualEnd:
               return true;

            case BossIntroTypes.NoWarning:
            case BossIntroTypes.NoWarningManualEnd:
            case BossIntroTypes.NoWarningPlayerFree:
            default:
               return false;
         }
      }

      /// <summary>
      /// True only for the two ManualEnd variants.
      /// </summary>
      private Boolean IsBossIntroManualEnd(BossIntroTypes introType)
      {
         switch (introType)
         {
            case BossIntroTypes.WarningManualEnd:
            case BossIntroTypes.NoWarningManualEnd:
               return true;

            case BossIntroTypes.Warning:
            case BossIntroTypes.NoWarning:
            case BossIntroTypes.NoWarningPlayerFree:
            default:
               return false;
         }
      }

      /// <summary>
      /// Only NoWarningPlayerFree is excluded; every other value, including unlisted ones, counts
      /// as a player cutscene.
      /// </summary>
      private Boolean IsBossIntroPlayerCutscene(BossIntroTypes introType)
      {
         switch (introType)
         {
            case BossIntroTypes.NoWarningPlayerFree:
               return false;

            default:
               return true;
         }
      }

      /// <summary>
      /// The width and bracket layout are recomputed when immediate is true or when they have not
      /// been computed yet; later non-immediate calls only animate the ratios. Health upgrades
      /// widen the bar only in Story mode.
      /// </summary>
      public void UpdatePlayerEnergy(Boolean immediate)
      {
         if (immediate || !_paladinEnergyUpdated)
         {
            Int32 healthUpgradeCount = 0;
            if (GameInfo.Singleton.CurrentGameMode == GameMode.Story)
            {
               healthUpgradeCount = _status.PaladinHealthUpgradeCount;
            }

            // Width grows by the fraction of base HP the upgrades add. For example, initial width
            // 100, 2 upgrades, a bonus of 10 per rank and PaladinHP 100 give 100 * (1 + 20/100) =
            // 120. The Single cast keeps the division fractional.
            _paladinEnergy.Width = (Int32)(_paladinEnergyInitialWidth *
                (1.0f + healthUpgradeCount * (Single)GameSettings.Singleton.WorkshopUpgradePaladinMaxHPBonusPerRank / GameSettings.Singleton.PaladinHP));

            // The right bracket keeps its original offset from the gauge and shifts right by the
            // extra width: 20 pixels in the example above.
            Vector2 offsetFromGaugeBar = this._paladinHealthBarBracketsInitialPosition[1] - ParisMath.ToVector2(_paladinEnergy.InitialPosition);
            Int32 extraWidth = _paladinEnergy.Width - _paladinEnergyInitialWidth;
            _paladinHealthBarBracketsUpgradedPosition[1] = _paladinEnergy.Position2D + offsetFromGaugeBar + extraWidth * Vector2.UnitX;

            // The goblin icon follows the bracket's new position but keeps its own vertical offset
            // from the bracket's initial position.
            _gameGoblinIcon.Position2D = _paladinHealthBarBracketsUpgradedPosition[1] + (_gameGoblinIcon.InitialPosition.Y - _paladinHealthBarBracketsInitialPosition[1].Y) * Vector2.UnitY;
            // The bracket is moved only when the paladin is in control; the squire-controlled
            // layout is left alone.
            if (!this._controllingSquire)
            {
               this._paladinHealthBarBrackets[1].Position2D = this._paladinHealthBarBracketsUpgradedPosition[1];
            }
            _paladinEnergyUpdated = true;
         }

         // Ratios are current HP over max HP, for example 30/120 = 0.25. Immediate calls use a
         // zero duration; others animate over HEALTH_GAUGE_UPDATE_ANIMATION_DURATION.
         if (immediate)
         {
            _squireEnergy.SetRatio((Single)_status.SquireHP / _status.SquireMaxHP, 0.0f, AnimatedGaugeBar.AnimationMethod.ChangeInRealTime);
            _paladinEnergy.SetRatio((Single)_status.PaladinHP / _status.PaladinMaxHP, 0.0f, AnimatedGaugeBar.AnimationMethod.ChangeInRealTime);
         }
         else
         {
            _squireEnergy.SetRatio((Single)_status.SquireHP / _status.SquireMaxHP, HEALTH_GAUGE_UPDATE_ANIMATION_DURATION, AnimatedGaugeBar.AnimationMethod.ChangeInRealTime);
            _paladinEnergy.SetRatio((Single)_status.PaladinHP / _status.PaladinMaxHP, HEALTH_GAUGE_UPDATE_ANIMATION_DURATION, AnimatedGaugeBar.AnimationMethod.ChangeInRealTime);
         }
      }

      /// <summary>
      /// Fills the paladin gauge to a ratio of 1.0 with the particle-trail animation over the given
      /// duration, whatever the current HP is.
      /// </summary>
      public void RefillAndAnimatePaladinEnergy(Single animDuration)
      {
         _paladinEnergy.SetRatio(1.0f, animDuration, AnimatedGaugeBar.AnimationMethod.ParticleTrail);
      }
   }
}
