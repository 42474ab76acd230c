// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.System.Input;

namespace Paris.Engine.Menu.Control
{
    /// <summary>
    /// A vertical list of items: up and down move the selection (skipping disabled items unless
    /// AllowSelectingDisabled), left and right go to the selected item, Accept selects it (its callback).
    /// </summary>
    public class SelectionMenuControl : MenuObject
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private int _selection = -1;
        private int _selectionForRefill = -1;
        private bool _hasChanged;
        private long _changeFrame = -1;

        public bool AllowSelectingDisabled;
        public Vector2 ArrowOffset;
        public TextCase Case;
        public bool Centered;
        public SoundID ConfirmSound;
        public string CursorAnim;
        public bool CursorDrawnOver;
        public bool CursorIsConfirmButton;
        public Vector2 CursorOffset;
        public bool DropdownMode;
        public int MaxShownItems;
        public SoundID MoveSound;
        /// <summary>The distance from one row to the next.</summary>
        public Vector2 Offset;
        public string ScrollArrowPath;
        public string ScrollThumbPath;
        public float ScrollThumbVerticalSizeOffset;

        public List<SelectionItem> Items { get; } = new List<SelectionItem>();

        /// <summary>Whether the scroll bar is shown.</summary>
        public bool ScrollVisible { get; set; }

        /// <summary>Index of the first row shown.</summary>
        public int BasePosition { get; private set; }

        /// <summary>The cursor animation (CursorAnim), or null when the list has none.</summary>
        public AnimatedObject2d Cursor { get; private set; }

        public int TotalVisibleItems
        {
            get
            {
                int count = 0;
                foreach (SelectionItem item in Items)
                {
                    if (!item.Hidden)
                        count++;
                }
                return count;
            }
        }

        /// <summary>Index of the selected item, -1 when there is none; set on a list that has items, it stays within the list.</summary>
        public int Selection
        {
            get { return _selection; }
            set
            {
                // A selection asked for while the list is empty is the row ResetSelection selects once it is refilled.
                if (Items.Count == 0)
                    _selectionForRefill = value;
                int selection = Items.Count == 0 ? -1 : Math.Max(0, Math.Min(value, Items.Count - 1));
                if (selection == _selection)
                    return;
                _selection = selection;
                _hasChanged = true;
                _changeFrame = InputManager.Singleton.FrameCount;
                ScrollToSelection();
                if (IsMenuFocus)
                    LogFocusedItem();
            }
        }

        public SelectionItem SelectedItem
        {
            get { return _selection >= 0 && _selection < Items.Count ? Items[_selection] : null; }
        }

        /// <summary>The selection changed since this list's tick of an earlier frame (states read it in the frame after the press).</summary>
        public bool HasChanged
        {
            get { return _hasChanged; }
        }

        public SelectionItem Add(SelectionItem item)
        {
            Items.Add(item);
            if (item is TextSelectionItem && Case != TextCase.Default && ((TextSelectionItem)item).Case == TextCase.Default)
                ((TextSelectionItem)item).Case = Case;
            if (_selection < 0 || Items.Count == 1)
            {
                _selection = -1;
                SelectFirst();
            }
            RefreshPositioning();
            return item;
        }

        public void Remove(SelectionItem item)
        {
            int index = Items.IndexOf(item);
            if (index < 0)
                return;
            Items.RemoveAt(index);
            if (Items.Count == 0)
                _selection = -1;
            else if (_selection >= Items.Count || index < _selection)
                Selection = Math.Max(0, _selection - 1);
            RefreshPositioning();
        }

        /// <summary>Empties the list; the selected index stays readable until the list is refilled.</summary>
        public void Clear()
        {
            Items.Clear();
            BasePosition = 0;
        }

        /// <summary>Selects the row asked for while the list was empty, if it can be selected; else the first item that can be.</summary>
        public void ResetSelection()
        {
            int asked = _selectionForRefill;
            _selectionForRefill = -1;
            if (asked >= 0 && asked < Items.Count && CanSelect(asked))
            {
                BasePosition = 0;
                Selection = asked;
            }
            else
                SelectFirst();
        }

        private void SelectFirst()
        {
            BasePosition = 0;
            int first = -1;
            for (int i = 0; i < Items.Count && first < 0; i++)
            {
                if (CanSelect(i))
                    first = i;
            }
            Selection = first < 0 && Items.Count > 0 ? 0 : first;
        }

        /// <summary>Lays the rows out: row i at Offset * (i - BasePosition).</summary>
        public void RefreshPositioning()
        {
            for (int i = 0; i < Items.Count; i++)
                Items[i].Position2D = Offset * (i - BasePosition);
        }

        public void Refresh()
        {
            foreach (SelectionItem item in Items)
                item.Refresh();
        }

        public override void PressedUp()
        {
            Move(-1);
        }

        public override void PressedDown()
        {
            Move(1);
        }

        public override void PressedLeft()
        {
            SelectedItem?.PressedLeft();
        }

        public override void PressedRight()
        {
            SelectedItem?.PressedRight();
        }

        public override void Accept()
        {
            SelectionItem item = SelectedItem;
            if (item == null || item.Disabled || !item.CanAccept)
                return;
            SoundID sound = item.SelectSound != null && !item.SelectSound.IsEmpty ? item.SelectSound : ConfirmSound;
            if (sound != null && !sound.IsEmpty)
                AudioManager.Singleton.PlaySound(sound);
            item.Select();
        }

        public void LogFocusedItem()
        {
            SelectionItem item = SelectedItem;
            if (item != null)
                Log.Info("Menu focus: {0}", item.FocusKey);
        }

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(CursorAnim))
            {
                Cursor = new AnimatedObject2d();
                Cursor.AnimationSetPath = CursorAnim;
                Cursor.Init();
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (Cursor != null)
                Cursor.Tick(deltaTime);
            if (_changeFrame != InputManager.Singleton.FrameCount)
                _hasChanged = false;
            for (int i = 0; i < Items.Count; i++)
                Items[i].Tick(i == _selection && IsMenuFocus, false, deltaTime);
        }

        public override void Render()
        {
            base.Render();
            Vector2 position = ScreenPosition;
            int last = MaxShownItems > 0 ? Math.Min(Items.Count, BasePosition + MaxShownItems) : Items.Count;
            for (int i = BasePosition; i < last; i++)
            {
                if (!Items[i].Hidden)
                    Items[i].Render(position, i == _selection, Centered, GetRenderPriority());
            }
            SelectionItem selected = SelectedItem;
            if (Cursor != null && Cursor.Visible && selected != null && IsMenuFocus)
            {
                Cursor.Position2D = position + selected.Position2D + CursorOffset;
                Cursor.Render(GetRenderPriority());
            }
        }

        private bool CanSelect(int index)
        {
            return !Items[index].Hidden && (AllowSelectingDisabled || !Items[index].Disabled);
        }

        private void Move(int step)
        {
            if (Items.Count == 0)
                return;
            int index = _selection;
            for (int tries = 0; tries < Items.Count; tries++)
            {
                index = (index + step + Items.Count) % Items.Count;
                if (CanSelect(index))
                {
                    if (index != _selection)
                    {
                        Selection = index;
                        if (MoveSound != null && !MoveSound.IsEmpty)
                            AudioManager.Singleton.PlaySound(MoveSound);
                    }
                    return;
                }
            }
        }

        private void ScrollToSelection()
        {
            if (MaxShownItems <= 0 || _selection < 0)
                return;
            int basePosition = BasePosition;
            if (_selection < basePosition)
                basePosition = _selection;
            else if (_selection >= basePosition + MaxShownItems)
                basePosition = _selection - MaxShownItems + 1;
            if (basePosition != BasePosition)
            {
                BasePosition = basePosition;
                RefreshPositioning();
            }
        }
    }
}
