// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace Paris.Engine.Menu.Control
{
    /// <summary>One entry of a SelectionMenuControl. Accept on it calls SelectCallback.</summary>
    public class SelectionItem
    {
        public delegate void SelectionCallback(SelectionItem item);

        private bool _canAccept = true;

        public SelectionCallback SelectCallback { get; set; }

        /// <summary>Played instead of the list's confirm sound when set.</summary>
        public SoundID SelectSound { get; set; } = new SoundID();

        public object Tag { get; set; }

        public bool Disabled { get; set; }

        /// <summary>Not shown and not selectable, but keeps its place (index) in the list.</summary>
        public bool Hidden { get; set; }

        /// <summary>Set when the player changed the item's value (left/right on an option).</summary>
        public bool Changed { get; set; }

        /// <summary>Offset from the row position the list gives the item.</summary>
        public Vector2 Position2D { get; set; }

        public virtual bool CanAccept
        {
            get { return _canAccept; }
            set { _canAccept = value; }
        }

        /// <summary>Accept on the item: calls SelectCallback.</summary>
        public virtual void Select()
        {
            if (SelectCallback != null)
                SelectCallback(this);
        }

        public virtual void PressedLeft()
        {
        }

        public virtual void PressedRight()
        {
        }

        /// <summary>Brings what the item shows up to date with what it stands for.</summary>
        public virtual void Refresh()
        {
        }

        public virtual void Tick(bool selected, bool hovered, float deltaTime)
        {
        }

        public virtual void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
        {
        }

        public virtual Rectangle GetSelectionZone(Vector2 pos, bool centered)
        {
            return new Rectangle((int)(pos.X + Position2D.X), (int)(pos.Y + Position2D.Y), 1, 1);
        }

        /// <summary>The stand-in's menus take no mouse input, so the pointer is never over an item.</summary>
        public bool IsMouseOver(Vector2 pos, bool centered)
        {
            return false;
        }

        public virtual void HandleMouseHover(Vector2 mousePos, bool mouseClick, Vector2 pos, bool centered)
        {
        }

        /// <summary>What the log shows when the item gets the focus.</summary>
        public virtual string FocusKey
        {
            get { return ToString(); }
        }
    }
}
