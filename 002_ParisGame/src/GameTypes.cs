/*
 * Game-wide enums for loading cutscenes, game modes, stage intros and blacksmith weapon settings,
 * plus the contract for objects that reset with checkpoints and are told when one is activated or
 * deactivated.
 */
using Paris.Engine;
using Paris.Game.Actor.Objects;

namespace Paris.Game
{
    public enum GameLoadingCutscene
    {
        None = 0,
        Standard = 1,
        NoTip = 2,
        SaveWarning = 3,
        LevelIntro = 4,
        LevelIntroNoCutscene = 5,
    }

    public enum GameMode
    {
        None = 0,
        Story = 1,
        Speedrun = 2,
        Tournament = 3,
        Challenge = 4,
    }

    public interface ICheckpointedObject : IGameObject
    {
        void ResetCheckpoint();
        void ActivatedCheckpoint(Checkpoint checkpoint);
        void DeactivatedCheckpoint(Checkpoint checkpoint);
    }

    public enum StageIntroTypes
    {
        Default = 0,
        NoIntro = 1,
    }

    public enum WeaponBlacksmithSetting
    {
        Personal = 0,
        TributeApproved = 1,
        Everything = 2,
    }
}
