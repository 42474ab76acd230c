// Stand-in for the game's engine, which is not part of this code.
// One object placed in a scene: the object and the template it was made from.
using System;

namespace Paris.Engine.Graphics.Playfield
{
    public class GameObjectData : ParisObject
    {
        public GameObject2d GameObject;
        public string GameObjectTemplate;

        public GameObjectData()
        {
        }

        /// <summary>An object already made, to be added as it is.</summary>
        public GameObjectData(GameObject2d gameObject)
        {
            GameObject = gameObject;
        }

        /// <summary>An object to be made from a template.</summary>
        public GameObjectData(string gameObjectTemplate)
        {
            GameObjectTemplate = gameObjectTemplate;
        }
    }
}
