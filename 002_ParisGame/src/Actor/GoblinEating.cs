/*
 * GoblinEating is an enemy whose thinking is switched off before base initialization and whose
 * pushback mirroring is disabled. Its idle animation is "Eat" instead of the base one.
 */
namespace Paris.Game.Actor
{
	using Paris;
	using Paris.Game;
	using Paris.Engine ;
	using Paris.Engine.Graphics ;
	using Paris.Engine.Data ;
	using Paris.Engine.System ;
	using Paris.Engine.Scene ;
	using Microsoft.Xna.Framework;

	public class GoblinEating: Enemy
	{
		public override void Init()
		{
            _canThink = false;
			base.Init();
			_pushback.CanPushbackBeMirrored = false;
        }

        //========================================================================================================================
        public override string GetIdleAnimName()
        {
            return "Eat" ;
        }
    }
}
