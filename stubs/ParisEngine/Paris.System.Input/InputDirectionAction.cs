// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.System.Input
{
    /// <summary>A direction made of four actions of the same set: Actions = { up, down, left, right }. Y grows upwards, as a stick's does.</summary>
    public class InputDirectionAction : BaseInputAction
    {
        public string[] Actions = new string[0];

        private Vector2 _direction;

        protected bool _useRecordedData;
        protected RecordableInputDirectionActionData _recordedData = new RecordableInputDirectionActionData();

        public Vector2 Direction
        {
            get { return _useRecordedData ? _recordedData.Direction : _direction; }
        }

        public override void Update(float deltaTime)
        {
            Vector2 direction = Vector2.Zero;
            if (IsOn(0))
                direction.Y += 1f;
            if (IsOn(1))
                direction.Y -= 1f;
            if (IsOn(2))
                direction.X -= 1f;
            if (IsOn(3))
                direction.X += 1f;
            _direction = direction;
        }

        private bool IsOn(int index)
        {
            if (Set == null || Actions == null || index >= Actions.Length)
                return false;
            InputAction action = Set.GetAction(Actions[index]);
            return action != null && action.IsTriggered;
        }
    }
}
