/*
 * Points a crawler at a given player: Setup stores it as target, turns to face it, and sets the X
 * speed cap to WalkSpeed toward that facing, keeping Y.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Game.Data;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    public class LilithCrawler : Crawler
    {
        public LilithCrawler()
        {
        }

        public void Setup(Player target)
        {
            _target = target;
            FaceTarget();
            BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0.0f), IsFacingRight);
        }
    }
}
