/*
 * Sets up a staggerable swordplay enemy that gets a shield on each reset and uses the
 * TryBothHeights squire attack style.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
	public class Wraith : EnemySwordplay
	{
		#region Class Stuff

		public override bool CanBeStaggered
		{
			get { return true; }
		}

		public override void Init()
		{
			base.Init();

			_aiStats.SquireTargetAttackStyle = SquireAttackStyle.TryBothHeights;
		}

		public override void Reset()
		{
			_hasShield = true;

			base.Reset();
		}

		#endregion
	}
}
