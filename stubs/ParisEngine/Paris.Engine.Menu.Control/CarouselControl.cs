// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Menu.Control
{
    /// <summary>
    /// A row of parts, one per item: the directions select the previous or next item (round the
    /// ends when the items reach CarouselItemThreshold), and the row scrolls there at MovementSpeed.
    /// </summary>
    public class CarouselControl : MenuObject
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>What one item shows.</summary>
        public class CarouselItemInfo
        {
            public LocID Name = new LocID();
            public string SelectedAnim = "";
            public string UnselectedAnim = "";
            public string UnselectedFarAnim = "";
            public bool Disabled;
            public string OverlayOverride1 = "";
            public string DisabledOverlayOverride1 = "";
        }

        /// <summary>The part drawn for one item.</summary>
        public class CarouselPart : MenuObject
        {
            public Vector2 Size;
        }

        public string BackgroundAnimPath;
        public AnimationID BackgroundSelectedAnim;
        public AnimationID BackgroundUnselectedAnim;
        public Rectangle CarouselBounds;
        public int CarouselItemThreshold;
        public int CarouselPartsShownMinimum;
        public Vector2 DistanceBetweenParts;
        public bool HideOverlayBackground;
        public bool IsHorizontal;
        public float MovementSpeed;
        public SoundID MoveSound;
        public int NumberOfItemsToSimulate;
        public AnimationID OverlayAnim;
        public string OverlayAnimPath;
        public Vector2 OverlayOffset;
        public TextCase OverlayTextCase1;
        public TextCase OverlayTextCase2;
        public Color OverlayTextColor1;
        public Color OverlayTextColor2;
        public FontID OverlayTextFont1;
        public FontID OverlayTextFont2;
        public Vector2 OverlayTextOffset1;
        public Vector2 OverlayTextOffset2;
        public Color OverlayTextUnselectedColor1;
        public Color OverlayTextUnselectedColor2;
        public AnimationID OverlayUnselectedAnim;
        public bool OverlayUseAnchor;

        private int _selectedIndex;
        private float _scroll;

        public List<CarouselItemInfo> ItemsInfo { get; } = new List<CarouselItemInfo>();
        public List<CarouselPart> AnimatedElements { get; } = new List<CarouselPart>();

        /// <summary>Where each part sits when the row is still.</summary>
        public List<Vector2> DesiredPartPositions { get; } = new List<Vector2>();

        /// <summary>The row goes round (enough items for a carousel).</summary>
        public bool IsCarousel
        {
            get { return ItemsInfo.Count >= CarouselItemThreshold && ItemsInfo.Count > 1; }
        }

        public bool IsScrolling
        {
            get { return _scroll != 0f; }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                int index = ItemsInfo.Count == 0 ? 0 : Math.Max(0, Math.Min(value, ItemsInfo.Count - 1));
                if (index == _selectedIndex)
                    return;
                _selectedIndex = index;
                // A carousel that its menu drives itself (no control has the focus) shows its selection too.
                if ((IsMenuFocus || (Menu != null && Menu.Focus == null)) && SelectedInfo != null)
                    Log.Info("Menu focus: {0}", SelectedInfo.Name.IsEmpty ? SelectedInfo.SelectedAnim : SelectedInfo.Name.ID);
            }
        }

        public CarouselItemInfo SelectedInfo
        {
            get { return _selectedIndex < ItemsInfo.Count ? ItemsInfo[_selectedIndex] : null; }
        }

        public void Add(CarouselItemInfo info)
        {
            ItemsInfo.Add(info);
            CarouselPart part = new CarouselPart();
            part.Size = DistanceBetweenParts;
            part.Parent = this;
            part.Menu = Menu;
            AnimatedElements.Add(part);
            DesiredPartPositions.Add(DistanceBetweenParts * (AnimatedElements.Count - 1));
            part.Position2D = DesiredPartPositions[DesiredPartPositions.Count - 1];
        }

        public void SetItemDisabled(int index, bool disabled)
        {
            if (index >= 0 && index < ItemsInfo.Count)
                ItemsInfo[index].Disabled = disabled;
        }

        public override void PressedUp()
        {
            Move(-1);
        }

        public override void PressedLeft()
        {
            Move(-1);
        }

        public override void PressedDown()
        {
            Move(1);
        }

        public override void PressedRight()
        {
            Move(1);
        }

        private void Move(int step)
        {
            if (ItemsInfo.Count < 2)
                return;
            int index = _selectedIndex + step;
            if (IsCarousel)
                index = (index + ItemsInfo.Count) % ItemsInfo.Count;
            else if (index < 0 || index >= ItemsInfo.Count)
                return;
            SelectedIndex = index;
            _scroll = step;
            if (MoveSound != null && !MoveSound.IsEmpty)
                AudioManager.Singleton.PlaySound(MoveSound);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (_scroll != 0f)
            {
                float step = MovementSpeed > 0f ? MovementSpeed * deltaTime : 1f;
                _scroll = _scroll > 0f ? Math.Max(0f, _scroll - step) : Math.Min(0f, _scroll + step);
            }
            foreach (CarouselPart part in AnimatedElements)
                part.Tick(deltaTime);
        }
    }
}
