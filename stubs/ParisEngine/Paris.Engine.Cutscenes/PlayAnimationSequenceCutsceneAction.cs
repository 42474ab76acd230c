// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Plays animations of the cast one after the other (names separated by commas or semicolons).</summary>
    public class PlayAnimationSequenceCutsceneAction : CutsceneAction
    {
        private string[] _names = new string[0];
        private int _index;

        public string Animations;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            _names = (Animations ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            _index = -1;
            if (CastMember == null || CastMember.Animator == null)
            {
                Finished = true;
                return;
            }
            PlayNext();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            AnimatedObject2d animator = CastMember.Animator;
            if (animator.Finished)
            {
                PlayNext();
            }
        }

        private void PlayNext()
        {
            AnimatedObject2d animator = CastMember.Animator;
            while (++_index < _names.Length)
            {
                string name = _names[_index].Trim();
                if (animator.HasAnimationByName(name))
                {
                    animator.CurrentAnimationName = name;
                    animator.Replay();
                    return;
                }
            }
            Finished = true;
        }
    }
}
