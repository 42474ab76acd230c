using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Controller;
using Paris.System.Input;

namespace Paris.Game.Controller
{
    /// <summary>
    /// The game's bindings for a player, by the action names of the "Player" input action set.
    /// The recorder records and replays exactly these actions.
    /// </summary>
    public class GamePlayerController : PlayerController
    {
        public InputDirectionActionID Movement { get; private set; }
        public InputActionID JumpAction { get; private set; }
        public InputActionID AttackAction { get; private set; }
        public InputActionID ThrowAction { get; private set; }
        public InputActionID BackstepAction { get; private set; }
        public InputActionID WeaponPrevAction { get; private set; }
        public InputActionID WeaponNextAction { get; private set; }
        public InputActionID EjectAction { get; private set; }
        public InputActionID BreakWeaponAction { get; private set; }

        public GamePlayerController()
        {
            Movement = new InputDirectionActionID("Movement");
            JumpAction = AddAction("Jump");
            AttackAction = AddAction("Attack");
            ThrowAction = AddAction("Throw");
            BackstepAction = AddAction("Backstep");
            WeaponPrevAction = AddAction("WeaponPrev");
            WeaponNextAction = AddAction("WeaponNext");
            EjectAction = AddAction("Eject");
            BreakWeaponAction = AddAction("BreakWeapon");
        }

        /// <summary>The movement stick or keys, each axis in -1..1.</summary>
        public Vector2 GetDirection()
        {
            return Movement.Direction;
        }
    }
}
