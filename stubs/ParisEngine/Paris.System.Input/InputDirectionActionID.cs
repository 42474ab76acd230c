// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.System;

namespace Paris.System.Input
{
    /// <summary>Names a direction action of an input action set.</summary>
    public class InputDirectionActionID : CollectionID
    {
        public InputDirectionActionID()
        {
        }

        public InputDirectionActionID(string id)
            : base(id)
        {
        }

        public InputDirectionActionID(string id, InputActionSet set)
            : base(id)
        {
            Set = set;
        }

        /// <summary>The set the action is looked up in; null: every loaded set.</summary>
        public InputActionSet Set { get; set; }

        public InputDirectionAction Action
        {
            get
            {
                if (IsEmpty)
                    return null;
                if (Set != null)
                    return Set.GetDirectionAction(ID);
                return InputActionManager.Singleton.FindDirectionAction(ID);
            }
        }

        public Vector2 Direction
        {
            get { InputDirectionAction action = Action; return action != null ? action.Direction : Vector2.Zero; }
        }
    }
}
