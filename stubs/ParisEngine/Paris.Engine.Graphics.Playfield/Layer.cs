// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine.Graphics.Playfield
{
    /// <summary>One layer of a playfield (tiles, objects...).</summary>
    public class Layer
    {
        public string Name { get; set; } = "";
        public bool Hidden { get; set; }

        public virtual void Tick(float deltaTime)
        {
        }

        public virtual void Render()
        {
        }
    }
}
