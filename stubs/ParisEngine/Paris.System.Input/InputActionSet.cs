// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.System.Input
{
    /// <summary>A named group of input actions (e.g. "Player", "Menu") with their default bindings.</summary>
    public class InputActionSet
    {
        public List<InputAction> JsonActions = new List<InputAction>();
        public List<InputDirectionAction> JsonDirectionActions = new List<InputDirectionAction>();
        public string Name = "";

        public List<InputAction> Actions
        {
            get { return JsonActions; }
        }

        public InputAction GetAction(string name)
        {
            foreach (InputAction action in JsonActions)
            {
                if (action.Name == name)
                    return action;
            }
            return null;
        }

        public InputDirectionAction GetDirectionAction(string name)
        {
            foreach (InputDirectionAction action in JsonDirectionActions)
            {
                if (action.Name == name)
                    return action;
            }
            return null;
        }

        /// <summary>Back to the default bindings of every action.</summary>
        public void ClearAllCustomizations()
        {
            foreach (InputAction action in JsonActions)
                action.CustomInputs = null;
        }

        /// <summary>Updates the button actions, then the directions made of them.</summary>
        public void Update(float deltaTime)
        {
            foreach (InputAction action in JsonActions)
                action.Update(deltaTime);
            foreach (InputDirectionAction action in JsonDirectionActions)
                action.Update(deltaTime);
        }

        public void Reset()
        {
            foreach (InputAction action in JsonActions)
                action.Reset();
            foreach (InputDirectionAction action in JsonDirectionActions)
                action.Reset();
        }
    }
}
