/*
 * A message payload that carries the Paladin who cast a spell; it is set once in the constructor
 * and read-only afterwards.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Actor;

namespace Paris.Game
{
    public class PaladinCastSpellMessageInfo : MessageExtraInfo
    {
        public Paladin Paladin { get; private set; }

        public PaladinCastSpellMessageInfo(Paladin paladin)
        {
            Paladin = paladin;
        }
    }
}
