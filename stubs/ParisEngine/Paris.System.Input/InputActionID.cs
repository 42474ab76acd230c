// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.System;

namespace Paris.System.Input
{
    /// <summary>Names an action of an input action set; the state of that action is read through it.</summary>
    public class InputActionID : CollectionID
    {
        public InputActionID()
        {
        }

        public InputActionID(string id)
            : base(id)
        {
        }

        public InputActionID(string id, InputActionSet set)
            : base(id)
        {
            Set = set;
        }

        /// <summary>The set the action is looked up in; null: every loaded set.</summary>
        public InputActionSet Set { get; set; }

        public InputAction Action
        {
            get
            {
                if (IsEmpty)
                    return null;
                if (Set != null)
                    return Set.GetAction(ID);
                return InputActionManager.Singleton.FindAction(ID);
            }
        }

        public bool IsValid
        {
            get { return Action != null; }
        }

        public bool IsTriggered
        {
            get { InputAction action = Action; return action != null && action.IsTriggered; }
        }

        public bool IsJustTriggered
        {
            get { InputAction action = Action; return action != null && action.IsJustTriggered; }
        }
    }
}
