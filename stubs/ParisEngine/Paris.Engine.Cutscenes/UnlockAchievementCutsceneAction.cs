// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.System.Achievements;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Unlocks an achievement.</summary>
    public class UnlockAchievementCutsceneAction : CutsceneAction
    {
        public int AchievementID;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (AchievementManager.Singleton != null)
            {
                AchievementManager.Singleton.UnlockAchievementAll(AchievementID);
            }
            Finished = true;
        }
    }
}
