// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine.Save
{
    /// <summary>A slot among a player's saves.</summary>
    public enum SaveSlot
    {
        // The player's first slot, the one the story is played on when no slot was picked.
        Story = 0,
    }
}
