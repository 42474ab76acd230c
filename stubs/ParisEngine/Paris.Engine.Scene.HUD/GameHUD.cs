// Stand-in for the game's engine, which is not part of this code.
// The base of a scene's HUD: its state machine, the pause owner's menu input and the button hints (_buttonDisplay).
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Controller;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.System.FSM;

namespace Paris.Engine.Scene.HUD
{
    public class GameHUD : ParisObject
    {
        protected FSM _fsm = new FSM();
        protected MenuController _controller;
        protected ButtonDisplay _buttonDisplay = new ButtonDisplay(Vector2.Zero, TextCase.Default);

        public ButtonDisplay ButtonDisplay
        {
            get { return _buttonDisplay; }
        }

        /// <summary>The controller of the player who paused: its Accept and Cancel reach the HUD while paused.</summary>
        public virtual MenuController PauseOwner
        {
            get { return _controller; }
            set { _controller = value; }
        }

        public virtual bool Paused { get; set; }

        /// <summary>Whether the level's clock runs.</summary>
        public virtual bool ShouldUpdateGameTime
        {
            get { return !Paused; }
        }

        public override void Init()
        {
            base.Init();
            _fsm.Init();
            AddStates();
        }

        public override void Uninit()
        {
            _fsm.Uninit();
            base.Uninit();
        }

        protected virtual void AddStates()
        {
        }

        protected void SetupButtonDisplay(Vector2 origin, TextCase textCase)
        {
            _buttonDisplay.Origin = origin;
            _buttonDisplay.TextCase = textCase;
        }

        public virtual void Tick(float deltaTime)
        {
            _fsm.Tick(deltaTime);
            if (Paused && _controller != null)
            {
                if (_controller.MenuAccept.IsJustTriggered)
                    Accept();
                else if (_controller.MenuCancel.IsJustTriggered)
                    Cancel();
            }
        }

        public virtual void PostTick(float deltaTime)
        {
            _fsm.PostTick(deltaTime);
        }

        public virtual void Render()
        {
            _fsm.Render();
            if (_buttonDisplay.ActiveButtons != MenuButtons.None)
                _buttonDisplay.Render();
        }

        public virtual void Accept()
        {
        }

        public virtual void Cancel()
        {
        }

        public virtual void RegainFocus()
        {
        }

        public virtual void LoseFocus()
        {
        }

        public virtual void OnLanguageChanged()
        {
        }
    }
}
