// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Draws the cast's animation with another of its textures.</summary>
    public class SetAnimationTextureCutsceneAction : CutsceneAction
    {
        public AnimationTextureID TextureID = new AnimationTextureID();

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null && CastMember.Animator != null && TextureID != null)
            {
                TextureID.Source = CastMember.Animator;
                CastMember.Animator.CurrentAnimationTextureID = TextureID.GetTextureID();
            }
            Finished = true;
        }
    }
}
