using Microsoft.Xna.Framework;

using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;

using Paris.Game.Combat;


namespace Paris.Game.Actor.Obstacle
{
	public class FlatAnimatedExpandableObstacle : FlatExpandableObstacle
	{
		#region Constants

		/// <summary>
		/// Constant tile width.
		/// </summary>
		public const int WIDTH = 16;

		#endregion


		#region Rendering

		public override void Render()
		{
			base.Render ();

			// We must also render on top of first image (since spikes crossing a tile to reach the next one will have the same image).
			for (int i = 1; i < Size; ++i)
			{
				Animator.Render(
					Position2D + ParisMath.ToVector2(FlatOrientation2Normal()) * WIDTH * i, 
					GetRenderPriority(), 
					Animator.CurrentAnimationID,
					Animator.CurrentFrameID,
					Animator.CurrentAnimationTextureID,
					HorizontalFlipped, false, Animator.AnimColor);
			}
		}

		#endregion

		#region Process

		/// <summary>
		/// Computes the current attack zone in world space.
		/// </summary>
		protected override void ComputeAttackBox()
		{
			// Without a current frame there is no box to size; the previous box is kept.
			if (Animator == null || Animator.CurrentFrame == null)
			{
				return;
			}

			_resizedAttackBox = Animator.GetCurrentFrameRect();

			// The first attack box, when present, replaces the full frame rectangle.
			if (Animator.CurrentFrame.AttackBoxes.Count > 0)
			{
				// Take first attack box.
				_resizedAttackBox = Animator.CurrentFrame.AttackBoxes[0].Box;
			}

			// Computed expanded attack zone (shifted up to expansion size).
			int expansionLength =  WIDTH * (Size - 1);
			_resizedAttackBox.Width += expansionLength;

			// Since we're moving the zone, we need to recompute the attackbox BEFORE translating it (position component).
			RotateAndTranslateAttackBox();
        }

        #endregion
    }
}
