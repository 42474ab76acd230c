// Stand-in for the game's engine, which is not part of this code.
// The playfield layer of the objects; objects added to it directly tick with it.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Playfield
{
    public class GameObjectLayer : Layer
    {
        /// <summary>The area objects move in, in pixels (empty: the collision layer's extent).</summary>
        public Rectangle CollisionLayerBounds;

        /// <summary>Bounds used instead of CollisionLayerBounds while set.</summary>
        public Rectangle? OverrideCollisionBounds;

        public List<GameObject2d> GameObjects { get; } = new List<GameObject2d>();

        public void AddGameObject(GameObject2d gameObject)
        {
            if (!GameObjects.Contains(gameObject))
            {
                GameObjects.Add(gameObject);
            }
        }

        public override void Tick(float deltaTime)
        {
            for (int i = 0; i < GameObjects.Count; i++)
            {
                if (GameObjects[i].ShouldTick)
                {
                    GameObjects[i].Tick(deltaTime);
                }
            }
        }

        public override void Render()
        {
            foreach (GameObject2d gameObject in GameObjects)
            {
                if (gameObject.Visible)
                {
                    gameObject.Render();
                }
            }
        }
    }
}
