// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine.System.Cheats
{
    /// <summary>The engine's debug cheats: IDs below 10 (the game's own cheats, GameCheats, start at 10).</summary>
    public enum CheatType
    {
        ByPassAllCutScenes = 0,
        BypassBossIntro = 1,
    }
}
