/*
 * Shows pages of leaderboard high scores and lets the player move between leaderboards, switch the
 * score filter and scroll through ranks, fetching earlier or later pages as the cursor passes
 * either end. Control runs through a state machine: Reset enters Init, Init picks the starting
 * leaderboard and moves to TurnPage, and TurnPage starts a refresh or page fetch and then waits.
 * When the fetch finishes or times out, TurnPage hands over to Idle, which builds up to ten rows
 * and turns input on. The states and button handlers share the current and next leaderboard
 * indices, the requested base rank and the filter-changed and moved-up flags. Subclasses decide
 * which leaderboards are valid, which one comes first and how a score becomes a row.
 */
using System;

using Microsoft.Xna.Framework;

using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using static Paris.Engine.Graphics.Renderer;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.Engine.System.Leaderboards;
using Paris.Engine.System.Localisation;
using Paris.Engine.System.RichPrescence;
using Paris.Game.Recorder;
using Paris.System;
using Paris.System.FSM;

namespace Paris.Game.Menu
{
	/// <summary>
	/// Subclasses must supply IsLeaderboardValid, SelectInitialLeaderboard, CreateSelectionFromInfo
	/// and GetLeaderboard.
	/// </summary>
	public abstract class LeaderboardMenu : MenuBase
	{
		private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

		#region Constants

		/// <summary>
		/// Number of seconds StateTurnPage waits for a fetch before going to Idle anyway.
		/// UpdateSelectionBox also multiplies the selection index by this value to place the
		/// highlight box.
		/// </summary>
		private const float TURN_PAGE_TIMEOUT = 10f;

		/// <summary>
		/// Horizontal offsets, relative to a row's position, for the online ID column and the data
		/// column drawn by LeaderboardSelectionItem.
		/// </summary>
		private static readonly float LEADERBOARD_DATA_ENTRY_ONLINEID_OFFSET_X;
		private static readonly float LEADERBOARD_DATA_ENTRY_DATA_OFFSET_X;

		/// <summary>
		/// Passed to ButtonDisplay.OverrideMenuButtonOrder in Init.
		/// </summary>
		private static readonly MenuButtons[] LEADERBOARD_MENU_BUTTONS_ORDER;

		#endregion

		#region Properties

		/// <summary>
		/// LB/RB skip any leaderboard for which this returns false.
		/// </summary>
		protected abstract bool IsLeaderboardValid(LeaderboardBase leaderboard);
		
		public SaveGame CurrentSave
		{
			// Null until StateInit has stored the first player's info, and also null when that
			// player's save is not a SaveGame.
			get { return _playerInfo == null ? null : _playerInfo.Save as SaveGame; }
		}

		#endregion

		#region Fields

		private PlayerInfo _playerInfo;

		/// <summary>
		/// Index of the leaderboard on screen. StateInit sets it to -1, and it takes the value of
		/// _nextLeaderboard only at the end of a TurnPage.
		/// </summary>
		protected int _currentLeaderboard;
		/// <summary>
		/// Target index chosen by LB/RB. It differs from _currentLeaderboard only until the
		/// TurnPage that loads it ends.
		/// </summary>
		protected int _nextLeaderboard;
		/// <summary>
		/// True only between Idle's INIT and END steps. It gates every player action.
		/// </summary>
		protected bool _isInputActive;
		
		/// <summary>
		/// Index of the first fetched score shown as a row. Idle displays at most ten scores
		/// starting here.
		/// </summary>
		protected int _selectionIndexOffset;

		/// <summary>
		/// Makes the next TurnPage do a full Refresh, and is cleared when that TurnPage ends.
		/// </summary>
		protected bool _bChangedFilter;
		/// <summary>
		/// Compared with FetchedBaseRank in StateTurnPage: a lower value fetches the previous page
		/// and any other value fetches the next.
		/// </summary>
		protected int _requestedBaseRank;

		/// <summary>
		/// Set when a previous page is fetched, so TurnPage END can put the cursor back on the rank
		/// held in _iPreviousRankSelection.
		/// </summary>
		protected bool _bMovedUp;
		protected int _iPreviousRankSelection;

		protected RecorderManager.GhostInteractionType _ghostType;

		protected float _popupTick;
		protected float _turnPageTimer;

		#endregion

		#region MenuObjects

		protected SelectionMenuControl _selectionControl;
		
		protected MenuTextControl _leaderboardName;
		
		protected ButtonControl _leaderboardSelectionButtonLeft;
		protected ButtonControl _leaderboardSelectionButtonRight;

		protected MenuTextControl _dataHeader;

		protected ColoredBoxControl _selectionBox;

		protected MenuTextControl _pleaseWaitMessage;

		protected GroupControl _popupGroup;
		protected MenuTextControl _popupMessage;

		#endregion

		#region Leaderboards

		protected abstract void SelectInitialLeaderboard();

		#endregion

		/// <summary>
		/// The base text draws the rank right-aligned, and Render adds the online ID and data at
		/// fixed x offsets.
		/// </summary>
		protected class LeaderboardSelectionItem : TextSelectionItem
		{
			public int Rank
			{
				get; private set;
			}
			public string OnlineID
			{
				get; private set;
			}
			public string Data
			{
				get; private set;
			}

			private float _offsetXOnlineID;
			private float _offsetXTime;

			/// <summary>
			/// The rank string becomes the base item's text, so base.Render draws the rank column.
			/// </summary>
			public LeaderboardSelectionItem(int rank, string onlineID, string data)
				: base(rank.ToString(), new FontID(), PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled)
			{
				OnlineID = onlineID;
				Data = data;
				Alignement = Alignment.RIGHT;

				_offsetXOnlineID = LEADERBOARD_DATA_ENTRY_ONLINEID_OFFSET_X;
				_offsetXTime = LEADERBOARD_DATA_ENTRY_DATA_OFFSET_X;
			}

			public override void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
			{
				base.Render(pos, selected, centered, renderPriority);
				// Both extra columns use the same selected or deselected colour as the rank, so a
				// row highlights as one unit.
				var color = GetCurrentColor(selected);

				Renderer.Singleton.DrawText(TextFont.GetFontIndex(), pos + Position2D + new Vector2(_offsetXOnlineID, 0), OnlineID, color, Color.Transparent, renderPriority: renderPriority); // online id name
				Renderer.Singleton.DrawText(TextFont.GetFontIndex(), pos + Position2D + new Vector2(_offsetXTime, 0), Data, color, Color.Transparent, renderPriority: renderPriority); // data
			}
		}

		/// <summary>
		/// Called by Idle's INIT once per visible score, in rank order. The implementation is
		/// expected to add a row through AddSelection.
		/// </summary>
		protected abstract void CreateSelectionFromInfo(int rank, string onlineID, int score);

		#region FSM

		protected abstract Engine.Leaderboard GetLeaderboard(out string name);

		public LeaderboardMenu()
			: base(default(MenuButtons), "Menu\\Project\\Leaderboards")
		{

		}

		/// <summary>
		/// Finds the named controls in the menu layout. Every state and handler dereferences these
		/// fields, so this must run first, and a missing or differently typed control leaves its
		/// field null.
		/// </summary>
		public override void Init()
		{
			base.Init();
			
			_isInputActive = false;
			_bChangedFilter = false;
			_bMovedUp = false;

			_currentLeaderboard = 0;
			_nextLeaderboard = _currentLeaderboard;

			_selectionControl = this._menu.GetGameObjectByName("SelectionControl") as SelectionMenuControl;
			
			_leaderboardName = this._menu.GetGameObjectByName("LeaderboardName") as MenuTextControl;
			
			_leaderboardSelectionButtonLeft = this._menu.GetGameObjectByName("ButtonLeft") as ButtonControl;
			_leaderboardSelectionButtonRight = this._menu.GetGameObjectByName("ButtonRight") as ButtonControl;
			
			_dataHeader = this._menu.GetGameObjectByName("DataHeader") as MenuTextControl;;
			
			_selectionBox = this._menu.GetGameObjectByName("SelectionBox") as ColoredBoxControl;

			_pleaseWaitMessage = this._menu.GetGameObjectByName("PleaseWaitMessage") as MenuTextControl;

			_popupGroup = _menu.GetGameObjectByName("PopupGroup") as GroupControl;
			_popupMessage = _menu.GetGameObjectByName("PopupText") as MenuTextControl;
			// The popup stays hidden until StatePopup shows it.
			_popupGroup.Visible = false;
			
			var buttonBg = _menu.GetGameObjectByName("ButtonDisplayBackground") as NinePatchControl;
			
			this.ButtonDisplay.Background = buttonBg;
			this.ButtonDisplay.BackgroundPositionOffset = new Point(0, 2);
			this.ButtonDisplay.BackgroundSizeOffset = new Point(0, -1);
			
			this.ButtonDisplay.TextColor = PanzerPaladinColors.TextDeselected;
			this.ButtonDisplay.OverrideMenuButtonOrder = LEADERBOARD_MENU_BUTTONS_ORDER;
			
			this.ButtonDisplay.TextCase = Engine.Menu.TextCase.UPPER;
			
			this.ButtonDisplay.SetLocID(MenuButtons.X, new LocID("mnuStart"));
			this.ButtonDisplay.SetLocID(MenuButtons.B, new LocID("mnuReplay"));
			this.ButtonDisplay.SetLocID(MenuButtons.Y, new LocID("mnuFilter"));
			
			// The labels are ordered MYSCORE, FRIENDS, GLOBAL to match the indices 0, 1 and 2 used
			// by UpdateFilter.
			this.ButtonDisplay.SetSecondaryLocIDs(MenuButtons.Y, new[] {
				new LocID("mnuFilterMyScore"),
				new LocID("mnuFilterFriends"),
				new LocID("mnuFilterGlobal")
			});
		}

		public override void Reset()
		{
			base.Reset();
			
			// Each reset re-enables the four action buttons, clears the page timer and restarts
			// the state machine at Init.
			ActiveButtons = MenuButtons.X | MenuButtons.B | MenuButtons.Y | MenuButtons.LB_RB;
			
			_turnPageTimer = 0f;
			
			RichPresenceManager.Singleton.SetStatus(new LocID("rpMainMenu"));

			_fsm.SetState((byte)States.Init);
		}

		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);
		}

		protected enum States
		{
			Idle,
			Init,
			TurnPage,
			Waiting,
			Popup,
			Launching
		}

		protected override void AddStates()
		{
			base.AddStates();

			_fsm.AddState(new FSM.State(StateIdle));
			_fsm.AddState(new FSM.State(StateInit));
			_fsm.AddState(new FSM.State(StateTurnPage));
			_fsm.AddState(new FSM.State(StateWaiting));
			_fsm.AddState(new FSM.State(StatePopup));
			_fsm.AddState(new FSM.State(StateLaunching));
		}

		public override void Uninit()
		{
			base.Uninit();
		}

		protected void ClearSelection()
		{
			_selectionControl.Clear();
		}

		protected void AddSelection(LeaderboardSelectionItem item)
		{
			_selectionControl.Add(item);
		}
		#endregion

		#region Menu Buttons
		public override bool Accept(bool mouseClick)
		{
			// Returns true only for a non-mouse accept while input is active; nothing else happens
			// here.
			if(!_isInputActive | mouseClick)
				return false;
			
			return true;
		}

		public override bool Cancel()
		{
			// Cancel is also accepted during TurnPage, so the player can leave while a fetch is
			// pending.
			if(!_isInputActive && !_fsm.IsInState((byte)States.TurnPage))
				return false;
			
			AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
			return true;
		}

		public override void MenuActionY()
		{
			if(_isInputActive)
			{
				AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);
				
				var leaderboardManager = LeaderboardManagerBase.Singleton;
				LeaderboardManagerBase.FilterType currentFilter = leaderboardManager.CurrentFilter;
				// Steps the filter to the next enum value. _bChangedFilter then makes TurnPage
				// refresh the same leaderboard with the new filter.
				leaderboardManager.CurrentFilter = (LeaderboardManagerBase.FilterType)(currentFilter + 1);
				
				_bChangedFilter = true;
				
				UpdateFilter();
				
				// Reget scores for current leaderboards
				_fsm.ChangeState((byte)States.TurnPage);
			}
		}

		public override void MenuActionLB()
		{
			if(!_isInputActive)
				return;
			
			LeaderboardBase leaderboard;
			// Walks backwards with wrap-around until it reaches a valid leaderboard or comes back
			// to the current one. Example with three leaderboards, current 0 and no other valid:
			// the walk visits 2, 1, 0 and stops, so nothing changes.
			do
			{
				_nextLeaderboard--;
				if(_nextLeaderboard < 0)
					_nextLeaderboard = LeaderboardManagerBase.Singleton.Leaderboards.Count - 1;
				
				leaderboard = LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard];
			} while(!IsLeaderboardValid(leaderboard) && _nextLeaderboard != _currentLeaderboard);

			// Only a real change plays the sound and starts a TurnPage.
			if(_currentLeaderboard != _nextLeaderboard)
			{
				AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);
				
				_fsm.ChangeState((byte)States.TurnPage);
			}
		}
		
		public override void MenuActionRB()
		{
			if(!_isInputActive)
				return;
			
			LeaderboardBase leaderboard;
			// Same walk as MenuActionLB, but forwards, wrapping from the last index to 0.
			do
			{
				_nextLeaderboard++;
				if(_nextLeaderboard >= LeaderboardManagerBase.Singleton.Leaderboards.Count)
					_nextLeaderboard = 0;
				
				leaderboard = LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard];
			} while(!IsLeaderboardValid(leaderboard) && _nextLeaderboard != _currentLeaderboard);

			 if(_currentLeaderboard != _nextLeaderboard)
			{
				AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);
				_fsm.ChangeState((byte)States.TurnPage);
			}
		}
		#endregion

		public override void PressedDown()
		{
			base.PressedDown();
			
			if(_isInputActive)
				MoveDownInRanks();
		}

		/// <summary>
		/// At the last fetched score, requests the next page if the leaderboard has one. Otherwise
		/// it moves the cursor down and scrolls the ten-row window to keep it visible, for example
		/// offset 0 with the selection reaching 10 gives offset 1.
		/// </summary>
		private void MoveDownInRanks()
		{
			LeaderboardManagerBase leaderboardManager = LeaderboardManagerBase.Singleton;
			int currentFilter = (int)LeaderboardManagerBase.Singleton.CurrentFilter;

			if(_selectionControl.Selection + 1 >= leaderboardManager.Leaderboards[this._currentLeaderboard].HighScores[currentFilter].Count)
			{
				if(leaderboardManager.Leaderboards[this._currentLeaderboard].HasNextPage)
				{
					// One page of ten ranks past FetchedBaseRank. StateTurnPage sees a value that
					// is not lower than FetchedBaseRank and calls GetNextPage.
					_requestedBaseRank = leaderboardManager.Leaderboards[this._currentLeaderboard].FetchedBaseRank+10;
					
					// Update leaderboards
					_fsm.ChangeState((byte)States.TurnPage);
				}
			}
			else
			{	
				_selectionControl.PressedDown();
				if(_selectionControl.Selection - _selectionIndexOffset >= 10)
				{
					_selectionIndexOffset = _selectionControl.Selection - 9;
				}
			}
			
			UpdateSelectionBox();
		}

		public override void PressedUp()
		{
			base.PressedUp();
			
			if(_isInputActive)
				MoveUpInRanks();
		}

		/// <summary>
		/// At the top row, requests the previous page if there is one. Otherwise it moves the
		/// cursor up and pulls the window's first row up to the cursor.
		/// </summary>
		private void MoveUpInRanks()
		{
			LeaderboardManagerBase leaderboardManager = LeaderboardManagerBase.Singleton;
			
			if(_selectionControl.Selection <= 0)
			{
				if(leaderboardManager.Leaderboards[this._currentLeaderboard].HasPreviousPage)
				{
					// A value below FetchedBaseRank makes StateTurnPage save the selected rank and
					// call GetPreviousPage.
					_requestedBaseRank = leaderboardManager.Leaderboards[this._currentLeaderboard].FetchedBaseRank-10;
					
					// Update leaderboards
					_fsm.ChangeState((byte)States.TurnPage);
				}
			}
			else
			{
				_selectionControl.PressedUp();
				if(_selectionIndexOffset > _selectionControl.Selection)
					_selectionIndexOffset = _selectionControl.Selection;
			}
			UpdateSelectionBox();
		}

		private void UpdateSelectionBox()
		{
			// The box sits below its initial position by selection times TURN_PAGE_TIMEOUT; for
			// example, selection 3 puts it 30 units lower. It is hidden when there are no rows.
			_selectionBox.Position = _selectionBox.Position.WithY(_selectionBox.InitialPosition.Y + (_selectionControl.Selection * TURN_PAGE_TIMEOUT));
			_selectionBox.Visible = _selectionControl.Items.Count > 0;
		}

		/// <summary>
		/// Highlights the filter label that matches CurrentFilter. Any other filter value leaves
		/// the display unchanged.
		/// </summary>
		private void UpdateFilter()
		{
			switch(LeaderboardManagerBase.Singleton.CurrentFilter)
			{
			case LeaderboardManagerBase.FilterType.MYSCORE:
				this.ButtonDisplay.SetSecondaryLocIDIndex(MenuButtons.Y, 0, PanzerPaladinColors.TextSelected);
				break;
			case LeaderboardManagerBase.FilterType.FRIENDS:
				this.ButtonDisplay.SetSecondaryLocIDIndex(MenuButtons.Y, 1, PanzerPaladinColors.TextSelected);
				break;
			case LeaderboardManagerBase.FilterType.GLOBAL:
				this.ButtonDisplay.SetSecondaryLocIDIndex(MenuButtons.Y, 2, PanzerPaladinColors.TextSelected);
				break;
			}
		}

		/// <summary>
		/// Sets selection and pagination to the right value according to player.
		/// </summary>
		private void SelectUserSelection()
		{
			// Applies only when the fetch type is MYSCORE. The cursor goes to the top unless the
			// user's position lies inside the fetched window. Example: base 40, count 10 and user
			// position 46 give selection 6 and offset 1, about five rows down.
			LeaderboardBase currentLeaderboard = LeaderboardManagerBase.Singleton.Leaderboards[_currentLeaderboard];
			int currentFilter = (int)LeaderboardManagerBase.Singleton.CurrentFilter;

			if(currentLeaderboard.FetchType == LeaderboardManagerBase.FilterType.MYSCORE)
			{
				_selectionControl.Selection = 0;
				_selectionIndexOffset = 0;
				
				// User is in this leaderboard.
				if(currentLeaderboard.UserPositions[currentFilter] >= currentLeaderboard.FetchedBaseRank &&
						currentLeaderboard.UserPositions[currentFilter] < currentLeaderboard.FetchedBaseRank + currentLeaderboard.HighScores[currentFilter].Count)
				{
					_selectionControl.Selection = currentLeaderboard.UserPositions[currentFilter] - currentLeaderboard.FetchedBaseRank;
					_selectionIndexOffset = Math.Max(0, _selectionControl.Selection - 5);
				}
			
				UpdateSelectionBox();
			}
		}

		#region State Idle/Init/TurnPage/Launching

		public virtual void StateInit(FSM.StateStep i_stateStep, float i_fDeltaTime)
		{
			switch(i_stateStep)
			{
			case FSM.StateStep.INIT:
				// -1 matches no index, so the first TurnPage treats the leaderboard as changed,
				// calls Refresh and then SelectUserSelection.
				_currentLeaderboard = -1;
				SelectInitialLeaderboard();
				LeaderboardManagerBase.Singleton.CurrentFilter = LeaderboardManagerBase.FilterType.GLOBAL;
				UpdateFilter();
				
				// The first player's info backs CurrentSave.
				_playerInfo = PlayerManager.Singleton.Players[0];
				break;
			case FSM.StateStep.RUNNING:
				// Leaves on the first running tick, so loading the first page begins at once.
				_fsm.ChangeState((byte)States.TurnPage);
				break;
			}
		}

		public void StateIdle(FSM.StateStep i_stateStep, float i_fDeltaTime)
		{
			switch (i_stateStep)
			{
			case FSM.StateStep.INIT:
				// Idle's INIT rebuilds the rows from the data fetched during TurnPage, starting at
				// the offset TurnPage END left behind.
				_isInputActive = true;
				_selectionControl.Visible = true;
				_pleaseWaitMessage.Visible = false;

				LeaderboardManagerBase leaderboardManager = LeaderboardManagerBase.Singleton;
				
				var lb = leaderboardManager.Leaderboards[_currentLeaderboard];

				ClearSelection();

				int currentFilter = (int)leaderboardManager.CurrentFilter;
				_log.Info("Leaderboard {0} ({1}): {2} scores from rank {3}", lb.Name, leaderboardManager.CurrentFilter, lb.HighScores[currentFilter].Count, lb.FetchedBaseRank + 1);

				// Shows at most ten rows; for example, seven scores at offset 0 produce rows 0 to
				// 6.
				var _end_ = Math.Min(lb.HighScores[currentFilter].Count, _selectionIndexOffset + 10);
				for (int i = _selectionIndexOffset; i < _end_; ++i)
				{
					int rank = 0;
					// A negative rank means the entry carries none, so one is derived from the
					// page base. FetchedBaseRank is zero-based, which is why the log adds one:
					// base 20 and i 3 give rank 24.
					if(lb.HighScores[currentFilter][i].rank >= 0)
					{
						rank = lb.HighScores[currentFilter][i].rank;
					}
					else
					{
						rank = lb.FetchedBaseRank+i+1;
					}

					string onlineID = lb.HighScores[currentFilter][i].name;
					CreateSelectionFromInfo(rank, onlineID, lb.HighScores[currentFilter][i].value);
				}
				_selectionControl.ResetSelection();
				
				UpdateSelectionBox();
				break;
			case FSM.StateStep.END:
				// While any other state runs, the list is hidden, the wait message is shown and
				// input is off.
				_selectionControl.Visible = false;
				_pleaseWaitMessage.Visible = true;
				
				_isInputActive = false;
				break;
			}
		}

		public void StateTurnPage(FSM.StateStep i_stateStep, float i_fDeltaTime)
		{
			switch(i_stateStep)
			{
			case FSM.StateStep.INIT:
				// Clears the rows and shows the target's name. It then chooses a full Refresh
				// after a filter or leaderboard change, the previous page when the requested base
				// is lower, and otherwise the next page.
				_turnPageTimer = 0f;

				ClearSelection();

				LeaderboardBase leaderboard = LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard];
				_leaderboardName.OverrideString = leaderboard.Name;

				var _currentFilter = (int)LeaderboardManagerBase.Singleton.CurrentFilter;
				_bMovedUp = false;
				if(_bChangedFilter || _currentLeaderboard != _nextLeaderboard)
				{
					// No moving up, since the leaderboards changed
					LeaderboardManagerBase.Singleton.Refresh(_nextLeaderboard);
				}
				else if(_requestedBaseRank < LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].FetchedBaseRank)
				{
					_bMovedUp = true;
					// Records the rank under the cursor before the page is replaced, so END can
					// find it again.
					_iPreviousRankSelection = LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].HighScores[_currentFilter][_selectionControl.Selection].rank;
					// Moving up on the same leaderboard
					LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].GetPreviousPage();
				}
				else
				{
					LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].GetNextPage();
				}

				// The cursor is reset to the top while the fetch is pending.
				_selectionControl.Selection = 0;
				_selectionIndexOffset = 0;
				UpdateSelectionBox();
				
				break;
			case FSM.StateStep.RUNNING:
				_turnPageTimer += i_fDeltaTime;
				// && binds tighter than ||, so the state leaves once the leaderboard is neither
				// waiting for nor doing a refresh, or once the timeout passes.
				if(!LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].NeedsRefresh &&
					!LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].Refreshing ||
					_turnPageTimer >= TURN_PAGE_TIMEOUT)
				{
					// We can transition
					_fsm.ChangeState((byte)States.Idle);
				}

				break;
			case FSM.StateStep.END:
				// After a previous-page fetch, searches from the bottom for the last entry ranked
				// at or above the remembered rank. Fetched ranks 11 to 20 with a remembered rank
				// of 21 select index 9, and the offset then puts that entry on the bottom row.
				if(_bMovedUp)
				{
					int newIndex = 0;
					int filter = (int)LeaderboardManagerBase.Singleton.CurrentFilter;
					if(_iPreviousRankSelection >= 0)
					{
						for(newIndex = LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].HighScores[filter].Count - 1; newIndex >= 0; newIndex--)
						{
							int rank = LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].HighScores[filter][newIndex].rank;
							if(rank <= _iPreviousRankSelection)
								break;
						}
					}
					else
					{
						// Without a usable remembered rank, the cursor lands on the last fetched
						// entry.
						newIndex = LeaderboardManagerBase.Singleton.Leaderboards[_nextLeaderboard].HighScores[filter].Count - 1;
					}
					_selectionControl.Selection = newIndex;
					_selectionIndexOffset = Math.Max(0, _selectionControl.Selection - 9);
					_bMovedUp = false;
				}

				// Commits the new leaderboard here, before Idle's INIT reads _currentLeaderboard
				// to build the rows. Only then does it place the cursor on the user's own entry.
				if(_bChangedFilter || _currentLeaderboard != _nextLeaderboard)
				{
					_currentLeaderboard = _nextLeaderboard;
					SelectUserSelection();
					_bChangedFilter = false;
				}
				break;
			}
		}

		/// <summary>
		/// Shows the popup group for two seconds and then returns to Idle, hiding the popup again
		/// in END.
		/// </summary>
		public void StatePopup(FSM.StateStep stateStep, float deltaTime)
		{
 			switch(stateStep)
			{
			case FSM.StateStep.INIT:
				_popupTick = 0f;
				_popupGroup.Visible = true;
				break;
			case FSM.StateStep.RUNNING:
				_popupTick += deltaTime;
				if(_popupTick >= 2f)
				{
					_fsm.ChangeState((byte)States.Idle);
					break;
				}
				break;
			case FSM.StateStep.END:
				_popupGroup.Visible = false;
				break;
			}
		}

		/// <summary>
		/// Every step is empty here; the method is virtual so subclasses can give the Waiting state
		/// behaviour.
		/// </summary>
		public virtual void StateWaiting(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
			case FSM.StateStep.INIT:
				break;
			case FSM.StateStep.RUNNING:
				break;
			case FSM.StateStep.EXIT:
				break;
			case FSM.StateStep.END:
				break;
			}
		}

		/// <summary>
		/// Every step of the Launching state is empty.
		/// </summary>
		public void StateLaunching(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
			case FSM.StateStep.INIT:
				break;
			case FSM.StateStep.RUNNING:
				break;
			case FSM.StateStep.EXIT:
				break;
			case FSM.StateStep.END:
				break;
			}
		}
		#endregion
	}
}
