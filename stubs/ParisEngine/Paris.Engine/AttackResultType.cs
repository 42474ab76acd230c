// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine
{
    /// <summary>Another name the files use for AttackResult.Outcome's values.</summary>
    public static class AttackResultType
    {
        public const AttackResult.Outcome Hit = AttackResult.Outcome.Hit;
    }
}
