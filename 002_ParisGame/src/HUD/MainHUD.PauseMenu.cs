/*
 * Runs the pause screen and several HUD readouts through a finite state machine whose handlers
 * (idle, paused, popup, inventory, slide, options) each react to Open, Close, Update and Draw
 * steps. Pause-menu click callbacks either unpause, restart, or record a `_popupReason` and enter
 * the popup state. `Accept` and `Cancel` then act according to the current state: leaving the
 * stage after a confirmed popup, moving weapons between storage and equipment, or leaving after
 * game over. The `_shouldResetPauseMenuSelection` flag is shared between handlers so the cursor
 * survives a return from the popup or options. Challenge pickup counters use a dirty flag so the
 * progress text is rebuilt only after a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu.Control;
using Paris.Engine.Scene;
using Paris.Engine.Save;
using Paris.Engine.Scene.HUD;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.Menu.Control;
using Paris.Game.Progression;
using Paris.Game.Recorder;
using Paris.System.FSM;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Game.Actor.Pickups;
using Paris.Game.System;
using Paris.Engine.GameObject;
using Paris.System;
using Paris.System.Helper;
using Paris.Engine.Data;
using NLog;

namespace Paris.Game.HUD
{
	public partial class MainHUD : GameHUD
	{
		/// <summary>
		/// Returns true only when a status effect is active and its icon animation was found and
		/// made current; it returns false when there is no effect or the lookup fails, and a failed
		/// lookup is also logged.
		/// </summary>
		private bool PlayStatusEffectIconAnimation()
		{
			if(_statusEffectCurrent != null)
			{
				// Stays empty for any status value not listed in the switch below.
				string animationName = "";
				switch(_statusEffectCurrent.Value)
				{
					case PlayerStatus.StatusEffect.AttackDown:
						animationName = "Attackdown";
						break;
					case PlayerStatus.StatusEffect.AttackUp:
						animationName = "Attackup";
						break;
					case PlayerStatus.StatusEffect.Beam:
						animationName = "Beam";
						break;
					case PlayerStatus.StatusEffect.Blessing:
						animationName = "Blessing";
						break;
					case PlayerStatus.StatusEffect.Curse:
						animationName = "Curse";
						break;
					case PlayerStatus.StatusEffect.DefenseDown:
						animationName = "Defensedown";
						break;
					case PlayerStatus.StatusEffect.DefenseUp:
						animationName = "Defenseup";
						break;
					case PlayerStatus.StatusEffect.Deflect:
						animationName = "Deflect";
						break;
					case PlayerStatus.StatusEffect.DurabilityDown:
						animationName = "Durabilitydown";
						break;
					case PlayerStatus.StatusEffect.DurabilityUp:
						animationName = "Durabilityup";
						break;
					case PlayerStatus.StatusEffect.MindControl:
						animationName = "Mindcontrol";
						break;
					case PlayerStatus.StatusEffect.Slowdown:
						animationName = "Slowdown";
						break;
					case PlayerStatus.StatusEffect.SpeedUp:
						animationName = "Speedup";
						break;
					case PlayerStatus.StatusEffect.Wings:
						animationName = "Wings";
						break;
				}
				
				// The animation names are passed exactly as written above, so they must match the
				// names in the icon's animation set.
				if(_statusEffectIcon.Animator.TryGetAnimationByName(animationName, out int animationID))
				{
					_statusEffectIcon.Animator.CurrentAnimationID = animationID;
					return true;
				}
				else
				{
					log.Warn("StatusEffectIcon.Animator could not fin animation: " + animationName);
				}
			}
			return false;
		}


		/// <summary>
		/// Blinks the weapon name by flipping visibility every `WEAPON_NAME_FLASH_TIME` seconds
		/// until it has turned visible `WEAPON_NAME_FLASH_COUNT` times; because the count rises
		/// only on the visible edge, the name ends up shown. A null visibility means no flash is
		/// running.
		/// </summary>
		private void UpdateWeaponNameVisibility(float deltaTime)
		{
			if(_weaponNameFlashCount < WEAPON_NAME_FLASH_COUNT)
			{
				if(_isWeaponNameVisible != null)
				{
					_weaponNameFlashTimer += deltaTime;
					if(_weaponNameFlashTimer > WEAPON_NAME_FLASH_TIME)
					{
						// At most one toggle happens per call, even if `deltaTime` spans several
						// flash periods.
						_isWeaponNameVisible = !_isWeaponNameVisible;
						if(_isWeaponNameVisible.Value)
						{
							_weaponNameFlashCount += 1;
						}
						// Subtracting the period instead of zeroing keeps the leftover time, so
						// the blink rate does not drift; for example, with a 0.2 period and an
						// accumulated 0.25, the timer carries 0.05 into the next period.
						_weaponNameFlashTimer -= WEAPON_NAME_FLASH_TIME;
					}
				}
			}
		}

		/// <summary>
		/// Reads lives from the first player's save only, and does nothing until that save exists.
		/// </summary>
		private void UpdateLives()
		{
			if(Paris.Engine.System.PlayerManager.Singleton.Players[0].Save != null)
			{
				// The "D2" format pads the count to two digits, so 3 lives shows "x03"; both
				// character labels show the same shared value.
				_squireLives.StringValue = "x" + ((SaveGame) Paris.Engine.System.PlayerManager.Singleton.Players[0].Save).Status.LifeCount.ToString("D2");
				_paladinLives.StringValue = _squireLives.StringValue;
			}
		}

		private void UpdateTournamentValues()
		{
			// The timer is rounded up before being split into a tens digit and a ones digit; for
			// example, 12.3 becomes 13, which shows as "1" and "3".
			_tournamentTime0.OverrideString = ((int) Math.Ceiling(((float) TournamentManager.Singleton.CurrentTimer))/10).ToString();
			_tournamentTime1.OverrideString = ((int) Math.Ceiling(((float) TournamentManager.Singleton.CurrentTimer))%10).ToString();
			_tournamentScore.OverrideString = TournamentManager.ToScoreString(TournamentManager.Singleton.CurrentScore);
		}
		


		#region OnClickCallback

		private void OnPauseResume(SelectionItem selection)
		{
			Scene2d.Active.Paused = false;
		}

		private void OnPauseOptions(SelectionItem selection)
		{
			_fsm.ChangeState((byte)States.Options);
		}

		/// <summary>
		/// Restarting is offered only in Speedrun and Challenge modes; in any other mode this does
		/// nothing and the game stays paused.
		/// </summary>
		private void OnPauseRestart(SelectionItem selection)
		{
			if(Paris.Game.HUD.GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun || Paris.Game.HUD.GameInfo.Singleton.CurrentGameMode == GameMode.Challenge)
			{
				// Unpausing happens even if the current context turns out not to be a Stage.
				Scene2d.Active.Paused = false;

				if(GameContextManager.Singleton.CurrentContext is Stage stage)
				{
					stage.Reset();
					stage.PlayStageMusic(true);
					RecorderManager.Singleton.RestartSpeedrun();
				}
			}
		}

		/// <summary>
		/// Leaving is not done here: the reason is stored and the popup asks for confirmation,
		/// which `Accept` then handles in the Popup state.
		/// </summary>
		private void OnPauseBackWorldMapOrMenu(SelectionItem selection)
		{
			_popupReason = PauseMenuSelection.BackWorldMap;
			_fsm.ChangeState((byte)States.Popup);
		}

		private void OnPauseExit(SelectionItem selection)
		{
			_popupReason = PauseMenuSelection.Exit;
			_fsm.ChangeState((byte)States.Popup);
		}

		#endregion




		/// <summary>
		/// Confirmation input. Its meaning depends on the FSM state; states with no case here
		/// ignore it.
		/// </summary>
		public override void Accept()
		{
			switch(_fsm.CurrentState)
			{
				case (byte)States.Popup:
					
					// Before leaving, Tournament mode resets its run, Speedrun and Challenge skip
					// saving, and every other mode re-enables saving on the host player's save and
					// requests a save.
					switch(Paris.Game.HUD.GameInfo.Singleton.CurrentGameMode)
					{
						case GameMode.Tournament:
							TournamentManager.Singleton.Reset();
							break;
						case GameMode.Speedrun:
						case GameMode.Challenge:
							break;
						default:
							SaveGame save = (SaveGame) PlayerManager.Singleton.HostPlayer.Save;
							if(save != null)
							{
								save.SaveDisabled = false;
								save.RequestSave = true;
							}
							break;
					}

					AudioManager.Singleton.PlaySound(MenuSounds.CONFIRM_SOUND);
					
					switch(_popupReason)
					{
						case PauseMenuSelection.BackWorldMap:
							RecorderManager.Singleton.Reset();
							Paris.Game.HUD.GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;

							if(Paris.Game.HUD.GameInfo.Singleton.CurrentGameMode == GameMode.Story)
							{
								// Clearing the inverted tower progress to -1 (for the remixed or
								// normal story, whichever is active) and preselecting the last
								// chosen stage makes the level select reopen on that stage.
								SaveGame playerSaveGame = (SaveGame) PlayerManager.Singleton.Players.FirstOrDefault().Save;
								if (GameInfo.Singleton.IsStoryModeRemixed) {
									playerSaveGame.InvertedTowerProgressRemixed = -1;
								} else {
									playerSaveGame.InvertedTowerProgress = -1;
								}
								Paris.Game.HUD.GameInfo.Singleton.NextSelectedLevelSelectStage = Paris.Game.HUD.GameInfo.Singleton.IsStoryModeRemixed ? playerSaveGame.LastSelectedStageRemixed : playerSaveGame.LastSelectedStage;
							}

							// The destination depends on mode: Speedrun and Challenge return to
							// the menu context recorded in `SpeedrunReturnMenuContext` and clear
							// the finished flag, Tournament switches to an empty context name, and
							// all other modes go to the level select.
							if(Paris.Game.HUD.GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun || Paris.Game.HUD.GameInfo.Singleton.CurrentGameMode == GameMode.Challenge)
							{
								Paris.Game.HUD.GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun = false;
								ContextManager.Singleton.SwitchToContext(Paris.Game.HUD.GameInfo.Singleton.SpeedrunReturnMenuContext, 1f, Color.Black, false, true);
							}
							else if(Paris.Game.HUD.GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
							{
								ContextManager.Singleton.SwitchToContext("", 1f, Color.Black, false, true);
							}
							else
							{
								ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextLevelSelect, 1f, Color.Black, false, true);
							}
							break;
						case PauseMenuSelection.Exit:
							RecorderManager.Singleton.Reset();
							Paris.Game.HUD.GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;
							ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 1f, Color.Black, false, true);
							break;
					}
					
					break;
				case (byte)States.Inventory:
					// First confirm in the inventory: the focus moves from the equipped list to
					// the storage list.
					if(_inventoryEquippedSelection.IsMenuFocus)
					{
						AudioManager.Singleton.PlaySound(MenuSounds.CONFIRM_SOUND);
						_pauseMenu.Focus = _inventoryStorageSelection;
						// Storage row 0 holds no weapon and means "store the equipped weapon" (see
						// the null branch below), so when the chosen equipped slot is empty, the
						// cursor skips to row 1 if such a row exists.
						if(_inventoryEquippedSelection.SelectedItem != null && ((WeaponSelectionItem) _inventoryEquippedSelection.SelectedItem).Weapon == null)
						{
							if(_inventoryStorageSelection.Selection == 0)
							{
								if(_inventoryStorageSelection.Items.Count > 1)
								{
									_inventoryStorageSelection.Selection = 1;
								}
							}
						}
						SetupInventoryWeaponInfo();
					}
					else if(_inventoryStorageSelection.IsMenuFocus)
					{
						WeaponSelectionItem currentSelectedItem = (WeaponSelectionItem) _inventoryStorageSelection.SelectedItem;
						WeaponSelectionItem otherSelectedItem = (WeaponSelectionItem) _inventoryEquippedSelection.SelectedItem;

						PlayerInventory.MoveWeaponResult moveResult = PlayerInventory.MoveWeaponResult.BothUnchanged;
						// A stored weapon is chosen. Storage rows are offset by one because row 0
						// is the store entry, so the row index minus one is the storage index.
						if(currentSelectedItem.Weapon != null)
						{
							moveResult = _inventory.MoveWeaponToEquipment(_inventoryStorageSelection.Selection - 1, _inventoryEquippedSelection.Selection);
							if(moveResult != PlayerInventory.MoveWeaponResult.Denied)
							{
								// If the target slot held a weapon, the two weapons were swapped,
								// so this storage row now shows the weapon that was equipped;
								// otherwise the weapon left storage and its row is removed.
								if(otherSelectedItem.Weapon != null)
								{
									currentSelectedItem.Weapon = otherSelectedItem.Weapon;
								}
								else
								{
									_inventoryStorageSelection.Remove(currentSelectedItem);
								}
							}
						}
						else
						{
							// Row 0 was chosen: the equipped weapon goes to storage and gets a new
							// storage row, unless the inventory reports no change.
							moveResult = _inventory.MoveWeaponToStorage(_inventoryEquippedSelection.Selection);
							if(moveResult != PlayerInventory.MoveWeaponResult.BothUnchanged)
							{
								_inventoryStorageSelection.Add(new WeaponSelectionItem(otherSelectedItem.Weapon, new FontID(), WeaponSelectionItem.ValueColumnTypes.Durability, STORAGE_BURDEN_OFFSET));
							}
						}

						// A BothUnchanged result plays the cancel sound and returns the focus to
						// the equipped list, a Denied result keeps the storage focus, and any
						// other result refreshes the lists.
						switch(moveResult)
						{
							case PlayerInventory.MoveWeaponResult.BothUnchanged:
								AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
								_pauseMenu.Focus = _inventoryEquippedSelection;
								break;
							case PlayerInventory.MoveWeaponResult.Denied:
								AudioManager.Singleton.PlaySound(MenuSounds.DENIED_SOUND);
								break;
							default:
								if(moveResult == PlayerInventory.MoveWeaponResult.InventoryAndCurrentEquipmentChanged)
								{
									AudioManager.Singleton.PlaySound(MenuSounds.EQUIP_SOUND);
								}
								else
								{
									AudioManager.Singleton.PlaySound(MenuSounds.STORE_ITEM_SOUND);
								}
								// Every shown equipped row is refilled from the inventory, because
								// the move can shift which weapon sits in which slot.
								for(int i = 0; i < _inventoryEquippedSelection.MaxShownItems; i++)
								{
									((WeaponSelectionItem) _inventoryEquippedSelection.Items[i]).Weapon = _inventory.GetEquippedWeapon(i);
								}
								// Keeps the equipped cursor on an occupied slot; for example, with
								// 2 equipped weapons and the cursor on slot 3, it moves to slot 1.
								if(_inventory.GetEquippedWeaponCount() == 0)
								{
									_inventoryEquippedSelection.Selection = 0;
								}
								else if(_inventoryEquippedSelection.Selection > _inventory.GetEquippedWeaponCount() - 1)
								{
									_inventoryEquippedSelection.Selection = _inventory.GetEquippedWeaponCount() - 1;
								}
								// The active Paladin is notified only when the equipment currently
								// in use changed.
								if(moveResult == PlayerInventory.MoveWeaponResult.InventoryAndCurrentEquipmentChanged && Scene2d.Active != null)
								{
									Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
									if(paladin != null)
									{
										paladin.WeaponChanged(true);
									}
								}
								_pauseMenu.Focus = _inventoryEquippedSelection;
								break;
						}
						SetupInventoryWeaponInfo();
					}
					break;
				case (byte)States.GameOver:
					// Game over is confirmed here only in Speedrun, Challenge and Tournament
					// modes; other modes ignore it.
					if(GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun || GameInfo.Singleton.CurrentGameMode == GameMode.Challenge)
					{
						RecorderManager.Singleton.Reset();
						GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun = false;
						ContextManager.Singleton.SwitchToContext(GameInfo.Singleton.SpeedrunReturnMenuContext, 1f, Color.Black, false, true);
					}
					else if(GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
					{
						RecorderManager.Singleton.Reset();
						ContextManager.Singleton.SwitchToContext("", 1f, Color.Black, false, true);
					}
					break;
			}
		}

		/// <summary>
		/// Back input. It only has an effect in the inventory while the storage list has focus,
		/// where it returns to the equipped list without moving anything.
		/// </summary>
		public override void Cancel()
		{
			switch(_fsm.CurrentState)
			{
				case (byte)States.Inventory:
					if(_inventoryStorageSelection.IsMenuFocus)
					{
						_pauseMenu.Focus = _inventoryEquippedSelection;
						AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
						SetupInventoryWeaponInfo();
					}
					break;
			}
		}

		#region Challenge Menu

		/// <summary>
		/// Clears only the counters for the local scene and hides the challenge widget; the overall
		/// totals shown in the progress text are left as they are.
		/// </summary>
		private void ResetChallenge()
		{
			ChallengeLocalScenePickupsCollected = 0;
			ChallengeLocalScenePickupsRequired = 0;
			_challengeGroup.Visible = false;
			_challengeProgressNeedsRefresh = true;
		}

		/// <summary>
		/// Rebuilds the "collected / required" text from the overall totals only when something
		/// marked it dirty.
		/// </summary>
		private void UpdateChallengeValues()
		{
			if(_challengeProgressNeedsRefresh)
			{
				_challengeProgress.OverrideString = $"{ChallengeOverallPickupsCollected} / {ChallengeOverallPickupsRequired}";
				_challengeProgressNeedsRefresh = false;
			}
		}
		
		/// <summary>
		/// Each registered pickup raises the local requirement. Only the first one makes the widget
		/// visible and sets the icon, so later pickups never change the icon.
		/// </summary>
		public void AddChallengePickupRequirement(ChallengePickup pickup)
		{
			ChallengeLocalScenePickupsRequired++;
			if(!_challengeGroup.Visible)
			{
				_challengeGroup.Visible = true;
				_challengeIcon.AnimationPath = pickup.AnimationSet;
				// The icon is shown as a still frame rather than an animation.
				_challengeIcon.Animator.Paused = true;
			}
			_challengeProgressNeedsRefresh = true;
		}
		
		/// <summary>
		/// After counting locally, the stage is asked to recalculate progress, which is presumably
		/// what updates the overall totals shown in the text.
		/// </summary>
		public void CollectedChallengePickup(ChallengePickup pickup)
		{
			ChallengeLocalScenePickupsCollected++;
			_challengeProgressNeedsRefresh = true;
			if(ContextManager.Singleton.CurrentContext is Stage stage)
			{
				stage.RecalculateChallengeProgress();
			}
		}

		#endregion

		#region FSM

		public void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Open:
					// No menu buttons are active while idle.
					ActiveButtons = 0;
					break;
			}
		}
		
		public void StatePaused(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Open:
					SetSectionHighlighted(_pauseText,     true);
					SetSectionHighlighted(_inventoryText, false);
					_pauseMenu.Focus = _activePauseMenuSelection;
					// The flag is false when returning from the popup or the options, so the
					// cursor stays where it was; any other entry puts it back at the first choice.
					if(_shouldResetPauseMenuSelection)
					{
						_activePauseMenuSelection.ResetSelection();
					}
					ActiveButtons = MenuButtons.Confirm | MenuButtons.Cancel;
					break;

				case FSM.StateStep.Close:
					_pauseMenu.Focus = null;
					// Arms a selection reset for the next entry; the popup and options states
					// clear it again when they close.
					_shouldResetPauseMenuSelection = true;
					break;
			}
		}
		
		public void StatePopup(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Open:
					string text = LocManager.Singleton.GetString("mnuConfirmExit").ToUpper();
					// Jumping to the end of the text lays out every line immediately, so
					// `LineCount` is correct for the size below.
					_popupDialog.Dlg.Play(text);
					_popupDialog.Dlg.GoToEndOfBlock();

					int windowSizeX = (int) _popupDialog.BoxSize.X;
					// Height is the number of lines times the line spacing, plus the text margin
					// above and below; for example, 2 lines at 12 with an 8 margin give 40.
					int windowSizeY = _popupDialog.Dlg.LineCount * (int) _popupDialog.LineOffset.Y + (int) _popupDialog.TextOffset.Y * 2;
					
					// Centres the box on the game resolution; for example, a 200×40 box at 320×180
					// lands at (60, 70).
					_popup.Position = new Vector3((float) Math.Round((EngineSettings.Singleton.GameResolution.X - windowSizeX) * 0.5f), (float) Math.Round((EngineSettings.Singleton.GameResolution.Y - windowSizeY) * 0.5f), 0f);
					_popup.Size = new Rectangle(_popup.Size.X, _popup.Size.Y, windowSizeX, windowSizeY);
					_popupDialog.Position = new Vector3(
						_popup.Position.X + _popupDialogOffsetFromWindow.X,
						_popup.Position.Y + _popupDialogOffsetFromWindow.Y,
						0f
					);
					_popupDialog.BoxSize = new Vector2(windowSizeX, windowSizeY);

					_popup.Visible = true;
					_pauseMenu.Focus = null;
					// The pause choices are greyed out and lose focus while the popup is waiting
					// for an answer.
					_pauseMenuGroup.ForcedTextColor = PanzerPaladinColors.TextDisabled;
					ActiveButtons = MenuButtons.Confirm | MenuButtons.Cancel;
					break;
				case FSM.StateStep.Close:
					_popup.Visible = false;
					// Returning to the pause menu keeps its cursor on the choice that opened the
					// popup.
					_shouldResetPauseMenuSelection = false;
					_pauseMenuGroup.ForcedTextColor = null;
					break;
			}
		}

		public void StateInventory(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Open:
					// Moves the pause menu one full screen width to the left, out of view, while
					// the inventory is shown.
					_pauseMenuGroup.Position2D = new Vector2(-EngineSettings.Singleton.GameResolution.X, 0f);
					SetSectionHighlighted(_pauseText,     false);
					SetSectionHighlighted(_inventoryText, true);
					_pauseMenu.Focus = _inventoryEquippedSelection;
					// The cursor starts on the weapon that is currently equipped.
					_inventoryEquippedSelection.Selection = _inventory.CurrentEquippedWeaponIndex;
					SetupInventoryWeaponInfo();
					break;
				case FSM.StateStep.Close:
					// Puts back the default label for the confirm button.
					_buttonDisplay.SetLocID(MenuButtons.Confirm, LOC_ACTION_CONFIRM);
					_pauseMenu.Focus = null;
					WeaponSelectionItem got = (WeaponSelectionItem) _inventoryEquippedSelection.SelectedItem;
					// Leaving the inventory makes the weapon under the cursor the current weapon,
					// but only if that slot holds a weapon and differs from the current one; the
					// active Paladin is then notified.
					if(got != null && got.Weapon != null && _inventory.CurrentEquippedWeaponIndex != _inventoryEquippedSelection.Selection)
					{
						_inventory.CurrentEquippedWeaponIndex = _inventoryEquippedSelection.Selection;
						if(Scene2d.Active != null)
						{
							Paladin got2 = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
							if(got2 != null) {
								got2.WeaponChanged(true);
							}
						}
					}
					break;
				case FSM.StateStep.Update:
					if(_inventoryEquippedSelection.IsMenuFocus)
					{
						if(_inventoryEquippedSelection.HasChanged)
						{
							SetupInventoryWeaponInfo();
						}
						// The confirm sound changes with focus: plain confirm on the equipped
						// list, store sound on the storage list.
						_inventoryEquippedSelection.ConfirmSound = _inventoryStorageSelection.ConfirmSound = MenuSounds.CONFIRM_SOUND;
					}
					else if(_inventoryStorageSelection.IsMenuFocus)
					{
						_inventoryEquippedSelection.ConfirmSound = _inventoryStorageSelection.ConfirmSound = MenuSounds.STORE_ITEM_SOUND;
						if(_inventoryStorageSelection.HasChanged)
						{
							SetupInventoryWeaponInfo();
						}
					}
					break;
				case FSM.StateStep.Draw:
					if(_inventoryWeapon != null)
					{
						_inventoryWeaponRenderer.Render();
					}
					break;
			}
		}

		/// <summary>
		/// Slides the pause menu and its title toward the layout of `_nextState`, then enters that
		/// state once the timer runs out. No buttons are active during the slide.
		/// </summary>
		public void StateSlidePauseMenu(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Open:
					_slideTimer = PAUSEMENU_MOVE_DURATION;
					_slideMenuStartX = _pauseMenuGroup.Position.X;
					_slidePauseHeaderStartY = _pauseTitle.Position.Y;
					ActiveButtons = 0;
					break;
				case FSM.StateStep.Update:
					_slideTimer -= deltaTime;
					// Converts the time left into progress from 0 to 1; for example, with a 0.5
					// duration and 0.25 elapsed, progress is 0.5.
					float percentage = Math.Max(0, (PAUSEMENU_MOVE_DURATION - _slideTimer) / PAUSEMENU_MOVE_DURATION);
					// The target is the on-screen position for Paused; for any other next state it
					// is one screen width to the left.
					float menuX = _nextState == States.Paused ? 0f : -EngineSettings.Singleton.GameResolution.X;
					_pauseMenuGroup.Position2D = new Vector2(
						(float) Easing.EaseInOut(_slideMenuStartX, menuX, percentage, EasingType.Quadratic, EasingType.Quadratic),
						_pauseMenuGroup.Position.Y
					);
					// For any state other than Paused, the title rises half a screen height above
					// its initial position.
					float headerY = _nextState == States.Paused ? _pauseTitle.InitialPosition.Y : _pauseTitle.InitialPosition.Y - EngineSettings.Singleton.GameResolution.Y / 2f;
					_pauseTitle.Position2D = new Vector2(
						_pauseTitle.Position.X, 
						(float) Easing.EaseInOut(_slidePauseHeaderStartY, headerY, percentage, EasingType.Quadratic, EasingType.Quadratic)
					);
					if(_slideTimer <= 0f)
					{
						_fsm.ChangeState((byte) _nextState);
					}
					break;
			}
		}
		
		public void StateOptions(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Open:
					// Options replace the pause choices in place. Their change flag is cleared
					// here so that closing saves settings only when something was changed.
					_activePauseMenuChoices.Visible = false;
					_optionsMenu.Visible = true;
					_optionsMenuSelection.ResetSelection();
					_options.HaveChanged = false;
					_options.CurrentController = _controller;
					_pauseMenu.Focus = _optionsMenuSelection;
					ActiveButtons = MenuButtons.Cancel;
					break;
				case FSM.StateStep.Close:
					if(_options.HaveChanged)
					{
						// Only the settings save type is requested, not the game progress save.
						Paris.Engine.Save.SaveSystemBase.Singleton.RequestSave(typeof(SettingsSaveGame));
					}
					_optionsMenu.Visible = false;
					_activePauseMenuChoices.Visible = true;
					// The pause menu keeps its cursor on Options when it reopens.
					_shouldResetPauseMenuSelection = false;
					_pauseMenu.Focus = null;
					break;
				case FSM.StateStep.Update:
					_options.Tick(deltaTime);
					break;
			}
		}
		
		#endregion
		
	}
}
