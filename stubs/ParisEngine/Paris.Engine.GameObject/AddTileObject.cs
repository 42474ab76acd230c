// Stand-in for the game's engine, which is not part of this code.
// Puts tiles of one type over a zone of the playfield when its scene starts.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.GameObject
{
    public class AddTileObject : GameObject2d
    {
        public TileIds TileType { get; set; }
        public Rectangle Zone { get; set; }

        public override void OnEnterScene()
        {
            base.OnEnterScene();
            if (Scene != null && Scene.Playfield != null)
                Scene.Playfield.SetTiles(Zone, TileType);
        }
    }
}
