// Stand-in for the game's engine, which is not part of this code.
// A scene (a context of its own): its playfield, its objects (placed, spawned and pooled), cameras, HUD and collisions.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine.Data;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Physic;
using Paris.Engine.Scene.HUD;

namespace Paris.Engine.Scene
{
    public class Scene2d : Paris.Engine.Context.Context
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>Finds a scene's object by its Id.</summary>
        public class SceneRegistry
        {
            private readonly Scene2d _scene;

            public SceneRegistry(Scene2d scene)
            {
                _scene = scene;
            }

            public GameObject2d Resolve(Guid id)
            {
                return _scene._objects.FirstOrDefault(o => o.Id == id);
            }
        }

        private readonly List<GameObject2d> _objects = new List<GameObject2d>();
        private readonly List<GameObject2d> _toAdd = new List<GameObject2d>();
        private readonly List<GameObject2d> _toRemove = new List<GameObject2d>();
        private bool _ticking;

        public static Scene2d Active { get; set; }

        /// <summary>The height of one screen, in playfield pixels.</summary>
        public static int ScreenUnitVertical
        {
            get
            {
                Vector2 res = EngineSettings.Singleton != null ? EngineSettings.Singleton.GameResolution : Vector2.Zero;
                return res.Y > 0 ? (int)res.Y : 360;
            }
        }

        // Read and written by the scene's ReadWriter.
        public Color BackgroundColor { get; set; } = Color.Black;
        public string BaseScene { get; set; } = "";
        public GameCamera2d.CameraStyle CameraType { get; set; }
        public List<GameObjectData> GameObject2dList { get; set; } = new List<GameObjectData>();
        public List<GameObjectGroup> Groups { get; set; } = new List<GameObjectGroup>();
        public string HUDType { get; set; } = "";
        public Vector2 Offset { get; set; }
        public string PlayfieldPath { get; set; } = "";

        public Playfield Playfield { get; set; }
        public CollisionManager CollisionManager { get; private set; }
        public GameHUD HUD { get; set; }
        private GameHUD _ownHUD;
        public List<GameCamera2d> GameCameras { get; } = new List<GameCamera2d>();
        public GameCamera2d CurrentCamera => GameCameras.Count > 0 ? GameCameras[0] : null;
        public SceneRegistry Registry { get; }
        public bool Started { get; private set; }
        private bool _paused;

        /// <summary>The scene stops ticking while paused; its HUD is told, as it runs the pause menu.</summary>
        public bool Paused
        {
            get { return _paused; }
            set
            {
                if (_paused && !value)
                    Log.Info("Scene resumed");
                _paused = value;
                if (HUD != null)
                    HUD.Paused = value;
            }
        }
        public bool PauseDisabled { get; set; }
        public bool ShouldReset { get; set; }

        /// <summary>A short freeze of the whole scene (hit stop); counts down while nothing ticks.</summary>
        public float DramaticPauseDuration { get; set; }

        /// <summary>The objects living in the scene now.</summary>
        public IReadOnlyList<GameObject2d> GameObjects => _objects;

        public Vector2 PlayfieldSize
        {
            get
            {
                if (Playfield == null)
                    return Vector2.Zero;
                Rectangle r = Playfield.Bounds;
                return new Vector2(r.Width, r.Height);
            }
        }

        public Scene2d()
        {
            CollisionManager = new CollisionManager(this);
            Registry = new SceneRegistry(this);
        }

        /// <summary>Makes the scene active: its playfield, cameras, and the objects it places.</summary>
        public override void Init()
        {
            base.Init();
            Active = this;
            if (Playfield == null)
                Playfield = Playfield.Load(PlayfieldPath);
            // A scene played as a context of its own (a tournament fight) makes the HUD it names; a stage hands in its own.
            if (HUD == null && !string.IsNullOrEmpty(HUDType))
            {
                Type hudType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(HUDType, false)).FirstOrDefault(t => t != null);
                if (hudType != null)
                {
                    _ownHUD = HUD = (GameHUD)Activator.CreateInstance(hudType);
                    HUD.Init();
                }
            }
            if (GameCameras.Count == 0)
            {
                GameCamera2d camera = new GameCamera2d { Style = CameraType };
                camera.Scene = this;
                camera.HUD = HUD;
                Rectangle bounds = Playfield.Bounds;
                camera.Position2D = new Vector2(bounds.Left, bounds.Top) + camera.Size;
                GameCameras.Add(camera);
            }
            // Every placed object is in the scene before any is made ready, and all are made ready
            // before any resets, so that an object finds the others (a boss and its weapon) whatever
            // their order.
            List<GameObject2d> placed = GameObject2dList.Where(d => d.GameObject != null).Select(d => d.GameObject).ToList();
            foreach (GameObject2d obj in placed)
                AddObject(obj, false);
            foreach (GameObject2d obj in placed)
            {
                obj.Active = obj.StartActive;
                obj.Init();
            }
            foreach (GameObject2d obj in placed)
                obj.Reset();
            Log.Info("Scene loaded: playfield '{0}', {1} objects", PlayfieldPath, _objects.Count);
            // A scene played as a context of its own starts at once, with its HUD reset, as a stage starts its scenes.
            if (Paris.Engine.Context.ContextManager.Singleton.CurrentContext == this)
            {
                Start();
                _ownHUD?.Reset();
            }
        }

        public void Start()
        {
            Active = this;
            Started = true;
            foreach (GameObject2d obj in _objects.ToArray())
                obj.OnEnterScene();
        }

        public override void Reset()
        {
            base.Reset();
            ShouldReset = false;
            // Pooled objects go back to their pools first: an object's reset may take one out again (the Squire's whip).
            foreach (GameObject2d obj in _objects.Where(o => o.PoolObject).ToArray())
            {
                obj.Active = false;
            }
            foreach (GameObject2d obj in _objects.Where(o => !o.PoolObject).ToArray())
            {
                obj.Position = obj.InitialPosition;
                obj.Active = obj.StartActive;
                obj.Reset();
            }
        }

        public override void Uninit()
        {
            foreach (GameObject2d obj in _objects.ToArray())
            {
                obj.OnSuspendScene();
                obj.Uninit();
                obj.Scene = null;
            }
            _objects.Clear();
            GameObjectPoolManager.Singleton.Clear();
            Started = false;
            if (Active == this)
                Active = null;
            if (_ownHUD != null)
            {
                _ownHUD.Uninit();
                HUD = _ownHUD = null;
            }
            base.Uninit();
        }

        private void AddObject(GameObject2d obj, bool init, bool reset = true)
        {
            if (obj == null || _objects.Contains(obj) || _toAdd.Contains(obj))
                return;
            obj.Scene = this;
            if (init)
            {
                obj.Active = obj.StartActive;
                obj.Init();
                if (reset)
                    obj.Reset();
            }
            if (_ticking)
                _toAdd.Add(obj);
            else
                _objects.Add(obj);
            // A placed object's children live in the scene too (their parent inits them).
            foreach (GameObject2d child in obj.Children)
                AddObject(child, false);
            if (Started)
                obj.OnEnterScene();
        }

        /// <summary>Adds a placed object (its data joins the scene's list) and starts it.</summary>
        public void AddGameObject(GameObjectData data)
        {
            if (data == null)
                return;
            if (!GameObject2dList.Contains(data))
                GameObject2dList.Add(data);
            AddObject(data.GameObject, true);
        }

        /// <summary>Adds an object that is already initialised (a spawned or pooled one).</summary>
        public void AddGameObject(GameObject2d obj)
        {
            AddObject(obj, false);
        }

        public void RemoveGameObject(GameObject2d obj)
        {
            if (obj == null)
                return;
            Log.Debug("Removed {0}", obj);
            if (obj.PoolObject)
            {
                obj.Active = false;
                return;
            }
            CollisionManager.InvalidateGameObject(obj);
            if (_ticking)
            {
                _toRemove.Add(obj);
                return;
            }
            _objects.Remove(obj);
            _toAdd.Remove(obj);
            GameObject2dList.RemoveAll(d => d.GameObject == obj);
            obj.Scene = null;
        }

        public GameObject2d GetGameObject(GameObject2d obj)
        {
            return obj != null && (_objects.Contains(obj) || _toAdd.Contains(obj)) ? obj : null;
        }

        public GameObject2d GetGameObject(Guid id)
        {
            return Registry.Resolve(id);
        }

        public GameObject2d GetGameObject2dByName(string name)
        {
            return _objects.FirstOrDefault(o => o.Name == name) ?? _toAdd.FirstOrDefault(o => o.Name == name);
        }

        public GameObjectData GetGameObjectDataByID(Guid id)
        {
            return GameObject2dList.FirstOrDefault(d => d.GameObject != null && d.GameObject.Id == id);
        }

        /// <summary>The scene's objects of a type; a pooled object given back to its pool (inactive) is not among them.</summary>
        public List<T> GetGameObjectsOfType<T>() where T : class
        {
            List<T> result = new List<T>();
            foreach (GameObject2d obj in _objects)
            {
                if (obj is T t && (obj.Active || !obj.PoolObject))
                    result.Add(t);
            }
            foreach (GameObject2d obj in _toAdd)
            {
                if (obj is T t && (obj.Active || !obj.PoolObject))
                    result.Add(t);
            }
            return result;
        }

        public bool IsVisibleOnScreen(Rectangle rect)
        {
            foreach (GameCamera2d camera in GameCameras)
            {
                if (camera.InView(rect))
                    return true;
            }
            return false;
        }

        /// <summary>A scene run as a context of its own (a tournament fight) can be paused as a stage can.</summary>
        public override bool IsPausable
        {
            get { return true; }
        }

        public override void Pause()
        {
            if (!PauseDisabled)
                Paused = true;
        }

        public void ApplyGeneralCameraShake(Vector2 amplitude, float duration)
        {
            foreach (GameCamera2d camera in GameCameras)
                camera.ApplyCameraShake(amplitude, duration);
        }

        public void ApplyPlayfieldFlash(Playfield.FlashLayers layers, Color startColor, Color endColor, float startAlpha, float endAlpha, float duration)
        {
            if (Playfield != null)
                Playfield.StartFlash(layers, startColor, endColor, startAlpha, endAlpha, duration);
        }

        /// <summary>One step: objects, collisions and attacks, then post ticks, then cameras.</summary>
        public override void Tick(float deltaTime)
        {
            // The HUD it made ticks even while the scene is paused: its pause menu resumes it.
            if (_ownHUD != null)
                _ownHUD.Tick(deltaTime);
            if (Paused)
                return;
            if (DramaticPauseDuration > 0f)
            {
                DramaticPauseDuration = Math.Max(0f, DramaticPauseDuration - deltaTime);
                return;
            }
            _ticking = true;
            foreach (GameObject2d obj in _objects)
            {
                if (obj.Active)
                    obj.FollowLink();
            }
            foreach (GameObject2d obj in _objects)
            {
                if (obj.Active && obj.ShouldProcess && obj.ShouldTick)
                    obj.Tick(deltaTime);
            }
            CollisionManager.Tick(deltaTime);
            foreach (GameObject2d obj in _objects)
            {
                if (obj.Active && obj.ShouldProcess && obj.ShouldTick)
                    obj.PostTick(deltaTime);
            }
            _ticking = false;
            FlushPending();
            foreach (GameCamera2d camera in GameCameras)
                camera.Tick(deltaTime);
            UpdateVisibility();
            if (Playfield != null)
                Playfield.Tick(deltaTime);
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            if (_ownHUD != null)
                _ownHUD.PostTick(deltaTime);
        }

        private void FlushPending()
        {
            foreach (GameObject2d obj in _toRemove)
            {
                _objects.Remove(obj);
                _toAdd.Remove(obj);
                GameObject2dList.RemoveAll(d => d.GameObject == obj);
                obj.Scene = null;
            }
            _toRemove.Clear();
            _objects.AddRange(_toAdd);
            _toAdd.Clear();
        }

        private void UpdateVisibility()
        {
            if (GameCameras.Count == 0)
                return;
            Rectangle field = Playfield != null ? Playfield.Bounds : Rectangle.Empty;
            foreach (GameObject2d obj in _objects.ToArray())
            {
                if (!obj.Active)
                    continue;
                Rectangle zone = obj.GetVisibilityZone();
                obj.SetVisibleOnScreen(IsVisibleOnScreen(zone));
                if (!field.IsEmpty && !zone.IsEmpty && !field.Intersects(zone))
                    obj.OnMovedOutsideScene();
            }
        }

        /// <summary>Draws the objects, lowest render priority first.</summary>
        public override void Render()
        {
            GameObject2d[] shown = _objects.Where(o => o.Active).OrderBy(o => o.GetRenderPriority()).ToArray();
            if (Playfield != null)
                Playfield.Render();
            foreach (GameObject2d obj in shown)
                obj.Render();
            foreach (GameObject2d obj in shown)
                obj.RenderOverlay();
            if (_ownHUD != null)
                _ownHUD.Render();
        }

        public void LoseFocus()
        {
            foreach (GameObject2d obj in _objects.ToArray())
                obj.LoseFocus();
        }

        public void RegainFocus()
        {
            foreach (GameObject2d obj in _objects.ToArray())
                obj.RegainFocus();
        }
    }
}
