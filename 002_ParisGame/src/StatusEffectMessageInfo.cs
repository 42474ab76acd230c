/*
 * Carries the status effect that PlayerStatus sends with its added and removed messages.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Progression;

namespace Paris.Game
{
    public class StatusEffectMessageInfo : MessageExtraInfo
    {
        public PlayerStatus.StatusEffect Effect { get; private set; }

        public StatusEffectMessageInfo(PlayerStatus.StatusEffect effect)
        {
            Effect = effect;
        }
    }
}
