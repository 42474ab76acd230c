/*
 * Contracts for objects a player can act on: an activation target supplies its prompt text, prompt
 * position and flip, says whether a player may activate it, and performs the activation; a whip
 * target gives an attach point, attach and swing permissions and an Activate call returning a
 * float.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Actor.Objects
{
    public interface IPlayerActivationTarget : IGameObject
    {
        LocID GetActionText(Player player);
        Vector2 GetActionPosition(Player player, bool flippedToLeft);
        bool IsActionIndicatorFlippedToLeft(Player player);
        bool CanActivate(Player player);
        void Activate(Player player);
    }

    public interface IWhipTarget : IGameObject
    {
        Vector3 WhipAttachPoint { get; }
        bool CanAttach { get; }
        bool CanSwing { get; }
        float Activate();
    }
}
