namespace Paris.Game.Actor
{
    /// <summary>
    /// A boss with nothing of its own: the EnemyBoss base and its fields, as its ReadWriter reads it.
    /// </summary>
    public class DummyBoss : EnemyBoss
    {
    }
}
