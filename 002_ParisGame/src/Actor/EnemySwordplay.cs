namespace Paris.Game.Actor
{
	using Paris;
	using Paris.Game;
	using Paris.Game.Combat;
	using Paris.Engine ;
	using Paris.Engine.Physic ;
	using Paris.Engine.Audio ;
	using Paris.Engine.Graphics ;
	using Paris.Engine.Graphics.Animations ;
	using Paris.Engine.Data ;
	using Paris.Engine.System ;
	using Paris.Engine.Scene ;
	using Microsoft.Xna.Framework ;
	using Microsoft.Xna.Framework.Graphics ;


	/// <summary>
	/// Base class for enemies fighting with sword and shield
	/// </summary>
	public abstract class EnemySwordplay : Enemy
	{
		public override void Init()
		{
			base.Init();
			// Thinking is skipped until a target has been detected, so a sword fighter stays
			// passive while nobody is in range.
			_thinkOnlyIfTargetDetected = true;
		}

		public override void Reset()
		{
			base.Reset();
			// Low and High are equally likely, since the draw from BehaviorRandomizer is split at
			// 0.5.
			_shieldHeight = ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? ShieldHeight.Low : ShieldHeight.High;
		}

		public override void SetNewRandomizersSeed(int seed)
		{
			base.SetNewRandomizersSeed(seed);
			// Do the random call even if we don't assign it right away.  Otherwise randomization
			// can become different from dummy run to setup run simply based on whether or not
			// an enemy is blocking or not.
			_shieldHeight = ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? ShieldHeight.Low : ShieldHeight.High;
		}

		public override string GetWalkAnimName(bool isForward = true)
		{
			if (isForward)
			{
				// The block variants are only chosen while the fighter holds a shield and may
				// change guard; otherwise the plain clip is used.
				if (_hasShield && _canChangeGuard)
				{
					// Any height other than High falls back to the low-block clip.
					return _shieldHeight != ShieldHeight.High ? "Walkforwardblocklow" : "Walkforwardblockhigh";
				}
				else
					return "Walkforward";
			}
			if (_hasShield && _canChangeGuard)
			{
				return _shieldHeight != ShieldHeight.High ? "Walkbackwardsblocklow" : "Walkbackwardsblockhigh";
			}
			else
				return "Walkbackwards";
		}

		public override string GetAttackAnim(ShieldHeight attackHeight)
		{
			if (attackHeight == ShieldHeight.High)
			{
				if (_hasShield && _canChangeGuard)
				{
					return _shieldHeight != ShieldHeight.High ? "Attackhighblocklow" : "Attackhighblockhigh";
				}
				else
					return "Attackhigh";

			}
			if (_hasShield && _canChangeGuard)
			{
				return _shieldHeight != ShieldHeight.High ? "Attacklowblocklow" : "Attacklowblockhigh";
			}
			else
				return "Attacklow";
		}

		public override string GetDeathAnimName()
		{
			// Death reuses the staggered clip's ID rather than a dedicated death animation.
			return GetStaggeredAnim ().ID;
		}
	}
}
