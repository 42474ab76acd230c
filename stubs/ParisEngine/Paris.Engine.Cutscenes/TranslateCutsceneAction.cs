// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Moves the cast in a straight line to Target over Duration seconds.</summary>
    public class TranslateCutsceneAction : CutsceneAction
    {
        protected Vector2 _start;

        public float Duration;
        public Vector2 Target;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember == null)
            {
                Finished = true;
                return;
            }
            _start = CastMember.Position;
            Move();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Move();
        }

        protected virtual void Move()
        {
            CastMember.Position = Vector2.Lerp(_start, Target, Progress(Duration));
        }
    }
}
