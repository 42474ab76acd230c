// Stand-in for the game's engine, which is not part of this code.
// Pools of objects made from content templates, handed out by SpawnObject and given back when
// they turn inactive or are removed.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;

namespace Paris.Engine.Scene
{
    public class GameObjectPoolManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static GameObjectPoolManager _singleton;

        private readonly Dictionary<string, List<GameObject2d>> _pools = new Dictionary<string, List<GameObject2d>>(StringComparer.OrdinalIgnoreCase);

        public static GameObjectPoolManager Singleton
        {
            get { return _singleton ?? (_singleton = new GameObjectPoolManager()); }
        }

        /// <summary>Makes sure the pool of a template holds at least count objects.</summary>
        public void AddPool(string templatePath, int count)
        {
            if (string.IsNullOrEmpty(templatePath))
                return;
            List<GameObject2d> pool = GetPool(templatePath);
            while (pool.Count < count)
            {
                GameObject2d obj = CreateFromTemplate(templatePath);
                if (obj == null)
                    return;
                pool.Add(obj);
            }
        }

        private List<GameObject2d> GetPool(string templatePath)
        {
            List<GameObject2d> pool;
            if (!_pools.TryGetValue(templatePath, out pool))
                _pools[templatePath] = pool = new List<GameObject2d>();
            return pool;
        }

        private static GameObject2d CreateFromTemplate(string templatePath)
        {
            // Each pooled object is its own copy, read afresh from the template's file.
            string file = Path.Combine(ContextManager.ContentFolder, "2d", "Actor2d", templatePath.Replace('\\', '/'));
            GameObject2d obj;
            try
            {
                obj = ContextManager.ReadContent<GameObject2d>(file);
            }
            catch (FileNotFoundException)
            {
                Log.Warn("No template '{0}' to spawn", templatePath);
                return null;
            }
            obj.PoolObject = true;
            obj.TemplatePath = templatePath;
            obj.Scene = Scene2d.Active;
            obj.Init();
            obj.Active = false;
            return obj;
        }

        /// <summary>
        /// Takes a free object of the template's pool, puts it at position, resets and activates it and
        /// adds it to the active scene. When all are in use the pool grows, or, with clampPool, the
        /// object spawned longest ago is taken back. The two flags are the engine's own and not modelled
        /// here: the game's callers use what they spawn as active and reset, whichever flags they pass.
        /// </summary>
        public GameObject2d SpawnObject(string templatePath, Vector3 position, bool flag1 = true, bool flag2 = true, bool clampPool = false)
        {
            if (string.IsNullOrEmpty(templatePath))
                return null;
            List<GameObject2d> pool = GetPool(templatePath);
            GameObject2d obj = pool.Find(o => !o.Active && (o.Scene == null || o.Scene == Scene2d.Active));
            if (obj == null && clampPool && pool.Count > 0)
                obj = pool[0];
            if (obj == null)
            {
                obj = CreateFromTemplate(templatePath);
                if (obj == null)
                    return null;
            }
            // The list keeps the spawn order: the last spawned is at the end.
            pool.Remove(obj);
            pool.Add(obj);
            obj.Position = position;
            obj.InitialPosition = position;
            // A step that moves nothing meets nothing: the body forgets the walls and floors of its last life.
            obj.BodyComponent?.Move(Vector3.Zero);
            obj.Reset();
            obj.Active = true;
            // What the cameras saw of its last life is forgotten: the scene only asks them about active objects.
            obj.UpdateScreenVisibility();
            if (Scene2d.Active != null)
                Scene2d.Active.AddGameObject(obj);
            Log.Debug("Spawned {0} at {1}", templatePath, position);
            return obj;
        }

        public T SpawnObject<T>(string templatePath, Vector3 position, bool flag1 = true, bool flag2 = true, bool clampPool = false) where T : GameObject2d
        {
            return SpawnObject(templatePath, position, flag1, flag2, clampPool) as T;
        }

        /// <summary>Forgets every pool (the scene that used them is gone).</summary>
        public void Clear()
        {
            _pools.Clear();
        }
    }
}
