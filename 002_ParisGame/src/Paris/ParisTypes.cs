/*
 * Top-level enums for cheats, game messages, packets, launch parameters and the spirit burden
 * cheat, plus a message contract carrying a PlayerType. ParamFlag and ParamOptions use
 * System.ComponentModel attributes so a property browser can show descriptions and hide members
 * marked Browsable(false).
 */
using System;
using System.ComponentModel;
using Paris.Game.Actor;

namespace Paris
{
    public enum GameCheats
    {
        /// <summary>
        /// Cheat values begin at 10 and run without gaps to 33; being explicit, they stay fixed
        /// whatever the member order.
        /// </summary>
        SkipIntro = 10,
        GiveWeapon = 11,
        GiveAllWeapons = 12,
        PlayerSpeedUp = 13,
        EnemyKillAll = 14,
        EnemyParryAll = 15,
        PlayerKill = 16,
        PlayerSpiritBurden = 17,
        DamageDebug = 18,
        ClearedWorldStages = 19,
        SkipToLastRoom = 20,
        TournamentMode = 21,
        RemixMode = 22,
        UnlockLockedStages = 23,
        UnlockAllSpeedruns = 24,
        HideActivationIndicator = 25,
        SpawnUltimateSword = 26,
        FlyMode = 27,
        EnemiesFreeze = 28,
        SetBreakWeaponsOn = 29,
        Invincible = 30,
        SuperJumpTest = 31,
        InvisibleMode = 32,
        NullifyDamage = 33,
    }

    public enum GameMessageType
    {
        /// <summary>
        /// Values start at 12, and Count is 59, one past HorsemanAppear (58), not the number of
        /// members.
        /// </summary>
        DidDamage = 12,
        StartingMission = 13,
        Pickup = 14,
        WeaponChanged = 15,
        WeaponUpdated = 16,
        WeaponAddedEquipped = 17,
        PlayerHealed = 18,
        LivesChanged = 19,
        TutorialStart = 20,
        TutorialComplete = 21,
        CutsceneStart = 22,
        CutsceneStop = 23,
        CameraOverride = 24,
        CameraSetMovementSettings = 25,
        CameraRestore = 26,
        StatusEffectAdded = 27,
        StatusEffectBlink = 28,
        StatusEffectRemoved = 29,
        ControllingPlayerChanged = 30,
        LevelCompleted = 31,
        GameRecorderSaved = 32,
        GameRecorderPlaybackCompleted = 33,
        LeaderboardUGCDownloaded = 34,
        PlayerCastSpell = 35,
        BossIntroStart = 36,
        BossIntroWarningDone = 37,
        BossIntroEnd = 38,
        BossDeath = 39,
        CutscenePlayerAnimationRequested = 40,
        CutscenePlayerSetFlipRequested = 41,
        CutsceneSetFacing = 42,
        WeaponOutroTransition = 43,
        AvalonShipEvent = 44,
        WendigoRoarTutorialEvent = 45,
        CheckpointActivate = 46,
        CheckpointDeactivate = 47,
        SpiritSpeaks = 48,
        SpiritDone = 49,
        EndgameHorsemanSpeaks = 50,
        EndgameHorsemanDone = 51,
        RecordedPaladinPetrified = 52,
        RecordedPaladinEjectSpell = 53,
        RecordedFurfurSecondForm = 54,
        CheatChanged = 55,
        PlayerDied = 56,
        PauseFromGameLostFocus = 57,
        HorsemanAppear = 58,
        Count = 59,
    }

    public enum GamePacketType
    {
        Count = 10,
    }

    public interface IPlayerTypeMessageInfo
    {
        PlayerType PlayerType { get; }
    }

    public enum OnOffParamValues
    {
        /// <summary>
        /// Default is 0, so an unset value reads as Default rather than Off.
        /// </summary>
        Default = 0,
        Off = 1,
        On = 2,
    }

    /// <summary>
    /// Members are distinct powers of two, so they combine with bitwise OR and are tested by mask
    /// or HasFlag; 1 is not used, so Windowed starts at 2.
    /// </summary>
    [Flags]
    public enum ParamFlag
    {
        [Browsable(false)]
        None = 0,
        [Description("Force windowed start")]
        Windowed = 2,
        [Description("Always render 1 frame for 1 update. Recommended for PCs that don't have any issues running at 60.")]
        ForceDraw = 4,
        [Description("Try to render as fast as possible.")]
        DisableVSync = 8,
        [Description("Singlethread loading. Can improve load times.")]
        SingleThread = 16,
        [Description("Will sleep instead of looping to run at 60. Less accurate.")]
        PowerSave = 32,
        [Description("Allows main game thread to run on a multiple threads.")]
        MultiThreadGame = 64,
        [Description("Mute all sounds.")]
        NoSound = 128,
        [Description("Disable threads inside SaveSystem.")]
        SingleThreadSaving = 256,
    }

    public enum ParamOptions
    {
        /// <summary>
        /// Ties the Discord option to OnOffParamValues as its value set.
        /// </summary>
        [ParamOptionsAttribute(typeof(OnOffParamValues))]
        Discord = 0,
        /// <summary>
        /// Browsable(false) hides None from property browsers.
        /// </summary>
        [Browsable(false)]
        None = 1,
    }

    public enum PlayerSpiritBurdenCheatValues
    {
        /// <summary>
        /// Off is 0; the other values each name one fixed burden level.
        /// </summary>
        Off = 0,
        ForceLow = 1,
        ForceNeutral = 2,
        ForceHigh = 3,
    }
}
