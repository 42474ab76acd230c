// Stand-in for the game's engine, which is not part of this code.
// One screen of the game (logo, menu, stage, scene...): the ContextManager inits, ticks, renders and uninits
// the current one (Init, Uninit and Reset come from ParisObject).
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Context
{
    public class Context : ParisObject
    {
        /// <summary>Colour the window is cleared to before the context renders.</summary>
        public virtual Color ClearColor
        {
            get { return Color.Black; }
        }

        /// <summary>Whether ContextManager.PauseCurrentContext may pause this context.</summary>
        public virtual bool IsPausable
        {
            get { return false; }
        }

        public virtual void Tick(float deltaTime)
        {
        }

        public virtual void PostTick(float deltaTime)
        {
        }

        public virtual void Render()
        {
        }

        public virtual void Pause()
        {
        }
    }
}
