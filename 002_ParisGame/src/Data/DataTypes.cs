/*
 * Plain enums for achievements, release type, tracked stats, languages and tutorial prompts; every
 * value is explicit, so stored or indexed numbers keep their meaning if members are reordered.
 */
namespace Paris.Game.Data
{
    public enum AchievementID
    {
        ParamountPaladin = 0,
        IntoShatters = 1,
        StickAround = 2,
        SwordMaster = 3,
        BulletSlicer = 4,
        Wizard = 5,
        DemonSlayer = 6,
        Demolisher = 7,
        WorthyOpponent = 8,
        Kinship = 9,
        Pugilist = 10,
        BlinkOfAnEye = 11,
        WorldChampion = 12,
        RescueAndroid = 13,
        AcePilot = 14,
        RescueRedux = 15,
        Gauntlet = 16,
        MoralCode = 17,
        MeanMachine = 18,
        InTheZone = 19,
        PathToKnighthood = 20,
        TreasureHunter = 21,
        PowerArmor = 22,
        ForgedInFire = 23,
        TurboPanzer = 24,
        Titleholder = 25,
        EntryLevelCPU = 26,
        MidRangeCPU = 27,
        CuttingEdgeCPU = 28,
        Mischief = 29,
        /// <summary>
        /// Count is 30, one past the last achievement.
        /// </summary>
        Count = 30,
    }

    public enum GameReleaseType
    {
        Demo = 0,
        FullGame = 1,
    }

    public enum GameStatsID
    {
        /// <summary>
        /// Numbering starts at 1, so Count (2) is one past the only stat rather than the number of
        /// stats.
        /// </summary>
        PlayerDeaths = 1,
        Count = 2,
    }

    public enum Languages
    {
        English = 0,
        French = 1,
        Japanese = 2,
        German = 3,
        Chinese = 4,
        Spanish = 5,
        Italian = 6,
        /// <summary>
        /// Count is 7, the number of languages listed.
        /// </summary>
        Count = 7,
    }

    public enum TutorialType
    {
        Attack = 0,
        Jump = 1,
        CrouchAttack = 2,
        UpAttack = 3,
        AirUpAttack = 4,
        DownAttack = 5,
        BreakableWall = 6,
        CycleWeapon = 7,
        ThrowWeapon = 8,
        Eject = 9,
        HookToRing = 10,
        ChargeStation = 11,
        LaunchPad = 12,
        Checkpoint = 13,
        BreakWeapon = 14,
        Shield = 15,
        /// <summary>
        /// TutorialType has no Count member; BackStep at 16 is its highest value.
        /// </summary>
        BackStep = 16,
    }
}
