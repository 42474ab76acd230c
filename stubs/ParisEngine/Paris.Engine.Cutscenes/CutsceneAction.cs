// Stand-in for the game's engine, which is not part of this code.
// One step of a cutscene, done to one cast member. A blocking action holds back the actions after it
// until it has finished; the others run alongside the next ones.
using System;

namespace Paris.Engine.Cutscenes
{
    public class CutsceneAction
    {
        public Guid Cast;
        public bool IsBlocking;

        /// <summary>The cutscene playing the action (set by Start).</summary>
        protected Cutscene Cutscene { get; private set; }

        /// <summary>The cast member the action works on (null when none).</summary>
        protected CutsceneCast CastMember { get; private set; }

        /// <summary>Seconds since the action started.</summary>
        protected float Elapsed { get; private set; }

        public bool Finished { get; protected set; }

        /// <summary>Starts the action; an action that overrides it and is done at once sets Finished.</summary>
        public virtual void Start(Cutscene cutscene)
        {
            Cutscene = cutscene;
            CastMember = cutscene.GetCast(Cast);
            Elapsed = 0f;
            Finished = false;
        }

        public virtual void Tick(float deltaTime)
        {
            Elapsed += deltaTime;
        }

        /// <summary>0 to 1: how much of duration has passed; sets Finished at the end.</summary>
        protected float Progress(float duration)
        {
            if (Elapsed >= duration)
            {
                Finished = true;
                return 1f;
            }
            return duration > 0f ? Elapsed / duration : 1f;
        }
    }
}
