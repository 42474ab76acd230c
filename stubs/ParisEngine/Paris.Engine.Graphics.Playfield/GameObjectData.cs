// Stand-in for the game's engine, which is not part of this code.
// One object placed in a scene: the object and the template it was made from.
using System;
using System.IO;
using Paris.Engine.Context;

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

        /// <summary>An object made from a template (a content path), read afresh from its file; none when there is no such file.</summary>
        public GameObjectData(string gameObjectTemplate)
        {
            GameObjectTemplate = gameObjectTemplate;
            string file = Path.Combine(ContextManager.ContentFolder, gameObjectTemplate.Replace('\\', '/'));
            if (File.Exists(file + ".pbn"))
                GameObject = ContextManager.ReadContent<GameObject2d>(file);
        }
    }
}
