// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.System.Localisation;

namespace Paris.System.Input
{
    /// <summary>A named input of an action set (see InputActionSet).</summary>
    public class BaseInputAction
    {
        public ActionType ActionType;
        public string Name = "";

        /// <summary>The localised name shown in the controls menu; empty: the menu shows Name.</summary>
        public LocID NameLocID = new LocID();

        /// <summary>The set this action belongs to (set when the set is loaded).</summary>
        public InputActionSet Set { get; set; }

        public virtual void Update(float deltaTime)
        {
        }

        /// <summary>Forgets the current press: the action stays off until its inputs are released.</summary>
        public virtual void Reset()
        {
        }
    }
}
