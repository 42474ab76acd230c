/*
 * A Breakable whose only change is turning off ReplaceCollisionWithTiles when it is constructed.
 */
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Game.Actor.Breakables;
using Paris.Game.Combat;

namespace Paris.Game.Actor
{
    public class PaladinPetrifiedBreakable : Breakable
    {
        public PaladinPetrifiedBreakable()
        {
            this.ReplaceCollisionWithTiles = false;
        }
    }
}
