// Stand-in for the game's engine, which is not part of this code.
// A control of a menu (GameMenu): text, picture, list... It moves with input while it has the menu's focus.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Controller;

namespace Paris.Engine
{
    public class MenuObject : GameObject2d
    {
        /// <summary>The menu holding this control (set by GameMenu.Init).</summary>
        public GameMenu Menu { get; set; }

        /// <summary>The controller read by controls that take input themselves (canvas, text edit...).</summary>
        public MenuController Controller { get; set; }

        /// <summary>True while this control has its menu's focus.</summary>
        public virtual bool IsMenuFocus { get; set; }

        /// <summary>Text colour forced on this control and its children (see GroupControl.ForcedTextColor); ignored when set.</summary>
        public bool IgnoreParentForceTextColor { get; set; }

        /// <summary>The position relative to the parent (Position itself is that too; this name is kept for the callers).</summary>
        public Vector3 NonRecursivePosition
        {
            get { return Position; }
            set { Position = value; }
        }

        /// <summary>The position on screen: the parents' positions added up.</summary>
        public Vector2 ScreenPosition
        {
            get
            {
                Vector2 position = Position2D;
                for (GameObject2d parent = Parent; parent != null; parent = parent.Parent)
                    position += parent.Position2D;
                return position;
            }
        }

        /// <summary>The text colour a parent group forces, if any.</summary>
        public Color? InheritedTextColor
        {
            get
            {
                if (IgnoreParentForceTextColor)
                    return null;
                for (GameObject2d parent = Parent; parent != null; parent = parent.Parent)
                {
                    Menu.Control.GroupControl group = parent as Menu.Control.GroupControl;
                    if (group != null && group.ForcedTextColor.HasValue)
                        return group.ForcedTextColor;
                }
                return null;
            }
        }

        public virtual void PressedUp()
        {
        }

        public virtual void PressedDown()
        {
        }

        public virtual void PressedLeft()
        {
        }

        public virtual void PressedRight()
        {
        }

        /// <summary>Accept pressed while this control has the focus.</summary>
        public virtual void Accept()
        {
        }

        /// <summary>Cancel pressed while this control has the focus.</summary>
        public virtual void Cancel()
        {
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            foreach (GameObject2d child in Children)
                child.Tick(deltaTime);
        }

        /// <summary>Renders the visible children (the stand-in renderer draws nothing itself).</summary>
        public override void Render()
        {
            base.Render();
            foreach (GameObject2d child in Children)
            {
                if (child.Visible)
                    child.Render();
            }
        }
    }
}
