/*
 * A breakable that acts as solid foreground environment until it dies. On death it disables its
 * body and, when the recorder lacks authority, counts the wall on the scene player's save and
 * checks the Demolisher achievement.
 */
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Physic;
using Paris.Engine.Save;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.Recorder;
using Paris.System.FSM;
using System;

namespace Paris.Game.Actor.Breakables
{
    public class BreakableWall : Breakable
    {
        public override void Init()
        {
            base.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        public override void Reset()
        {
            base.Reset();
            // Skipped when collision is replaced with tiles. Otherwise the body checks against
            // nothing itself but is typed as environment and attackable, so others collide with it
            // and can hit it.
            if (BodyComponent != null && !ReplaceCollisionWithTiles)
            {
                BodyComponent.PlayfieldType = PlayfieldFlag.Foreground;
                BodyComponent.CollisionMask = CollisionFlag.None;
                BodyComponent.CollisionType = CollisionFlag.Environment | CollisionFlag.Attackables;
            }
        }

        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            // Base dying logic runs first on every step; this override only adds work on entry.
            base.StateDying(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    if (BodyComponent != null)
                        BodyComponent.Enabled = false;
                    if (!RecorderManager.Singleton.HasAuthority)
                    {
                        if (Player.GetScenePlayer() is Player player && player.CurrentSave != null)
                        {
                            // The running count is the value tested against the achievement
                            // requirement. A save is requested only when that call reports an
                            // unlock.
                            ++player.CurrentSave.WallsDestroyed;
                            if (AchievementData.UnlockOnRequirement(AchievementID.Demolisher, player.CurrentSave.WallsDestroyed))
                            {
                                player.CurrentSave.RequestSave = true;
                            }
                        }
                    }
                    break;
            }
        }
    }
}
