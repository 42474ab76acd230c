// Stand-in for the game's engine, which is not part of this code.
// A cutscene: its cast and its chapters of actions. Start, then Tick: the chapters play one after the
// other, each chapter's actions in order over time, until all are done.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;

namespace Paris.Engine.Cutscenes
{
    public class Cutscene
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static readonly Random Rand = new Random();

        private readonly List<CutsceneAction> _running = new List<CutsceneAction>();
        private int _chapter;
        private int _nextAction;
        private bool _castReady;
        private float _shakeTime;
        private float _shakeInterval;
        private Vector2 _shakeMin;
        private Vector2 _shakeMax;
        private float _shakeTimer;
        private CutsceneCast[] _shaken = new CutsceneCast[0];
        private Vector2[] _shakenOffsets = new Vector2[0];

        public string Name;
        public List<CutsceneCast> Casting = new List<CutsceneCast>();
        public List<CutsceneChapter> Chapters = new List<CutsceneChapter>();

        /// <summary>Seconds since Start.</summary>
        public float Time { get; private set; }
        public bool Started { get; private set; }
        public bool Finished { get; private set; }

        /// <summary>Where the cutscene's camera looks (top left of the picture).</summary>
        public Vector2 CameraPosition;
        /// <summary>The cast the camera keeps centred (null: none).</summary>
        public CutsceneCast FollowCast;
        public Vector2 ShakeOffset { get; private set; }
        public Color BackgroundColor = Color.Black;
        /// <summary>Fade of the whole picture to a colour.</summary>
        public FadeFX Fader { get; } = new FadeFX();

        public CutsceneCast GetCast(Guid id)
        {
            foreach (CutsceneCast cast in Casting)
            {
                if (cast.Id == id)
                {
                    return cast;
                }
            }
            return null;
        }

        public void Start()
        {
            if (!_castReady)
            {
                foreach (CutsceneCast cast in Casting)
                {
                    cast.Init();
                }
                _castReady = true;
            }
            foreach (CutsceneCast cast in Casting)
            {
                cast.Reset();
            }
            _running.Clear();
            _chapter = 0;
            _nextAction = 0;
            Time = 0f;
            CameraPosition = Vector2.Zero;
            FollowCast = null;
            StopShake();
            Fader.Reset();
            Started = true;
            Finished = false;
            Log.Info("Cutscene started: {0}", Name);
            StartActions();
        }

        /// <summary>Ends the cutscene at once.</summary>
        public void Skip()
        {
            if (Started && !Finished)
            {
                Log.Info("Cutscene skipped: {0}", Name);
                End();
            }
        }

        private void End()
        {
            _running.Clear();
            Finished = true;
            Log.Info("Cutscene ended: {0}", Name);
        }

        public void Tick(float deltaTime)
        {
            if (!Started || Finished)
            {
                return;
            }
            Time += deltaTime;
            for (int i = 0; i < _running.Count; i++)
            {
                _running[i].Tick(deltaTime);
            }
            _running.RemoveAll(a => a.Finished);
            StartActions();
            TickShake(deltaTime);
            Fader.Tick(deltaTime);
            if (FollowCast != null)
            {
                Vector2 screen = Renderer.Singleton != null ? Renderer.Singleton.ScreenSize : Vector2.Zero;
                CameraPosition = FollowCast.Position - screen / 2f;
            }
            foreach (CutsceneCast cast in Casting)
            {
                cast.Tick(deltaTime);
            }
        }

        /// <summary>Starts the next actions of the chapter until a blocking one is running; moves on to the next chapter when this one is over.</summary>
        private void StartActions()
        {
            while (!Finished)
            {
                if (_chapter >= Chapters.Count)
                {
                    End();
                    return;
                }
                List<CutsceneAction> actions = Chapters[_chapter].Actions;
                foreach (CutsceneAction running in _running)
                {
                    if (running.IsBlocking)
                    {
                        return;
                    }
                }
                if (_nextAction < actions.Count)
                {
                    CutsceneAction action = actions[_nextAction++];
                    action.Start(this);
                    if (!action.Finished)
                    {
                        _running.Add(action);
                    }
                }
                else if (_running.Count == 0)
                {
                    _chapter++;
                    _nextAction = 0;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>Shakes the camera, or the given casts, by a random offset between min and max, changed every interval seconds.</summary>
        public void Shake(float duration, Vector2 min, Vector2 max, float interval, params CutsceneCast[] casts)
        {
            StopShake();
            _shakeTime = duration;
            _shakeMin = min;
            _shakeMax = max;
            _shakeInterval = interval;
            _shakeTimer = 0f;
            _shaken = casts;
            _shakenOffsets = new Vector2[casts.Length];
        }

        private void StopShake()
        {
            for (int i = 0; i < _shaken.Length; i++)
            {
                if (_shaken[i] != null)
                {
                    _shaken[i].Position -= _shakenOffsets[i];
                }
            }
            _shaken = new CutsceneCast[0];
            _shakenOffsets = new Vector2[0];
            _shakeTime = 0f;
            ShakeOffset = Vector2.Zero;
        }

        private void TickShake(float deltaTime)
        {
            if (_shakeTime <= 0f)
            {
                return;
            }
            _shakeTime -= deltaTime;
            if (_shakeTime <= 0f)
            {
                StopShake();
                return;
            }
            _shakeTimer -= deltaTime;
            if (_shakeTimer > 0f)
            {
                return;
            }
            _shakeTimer = _shakeInterval;
            Vector2 offset = new Vector2(RandomShake(_shakeMin.X, _shakeMax.X), RandomShake(_shakeMin.Y, _shakeMax.Y));
            if (_shaken.Length == 0)
            {
                ShakeOffset = offset;
                return;
            }
            for (int i = 0; i < _shaken.Length; i++)
            {
                if (_shaken[i] != null)
                {
                    _shaken[i].Position += offset - _shakenOffsets[i];
                    _shakenOffsets[i] = offset;
                }
            }
        }

        private static float RandomShake(float min, float max)
        {
            float size = min + (float)Rand.NextDouble() * (max - min);
            return Rand.Next(2) == 0 ? -size : size;
        }

        /// <summary>Draws the cast; the stand-in renderer draws nothing.</summary>
        public void Render()
        {
            foreach (CutsceneCast cast in Casting)
            {
                cast.Render(CameraPosition + ShakeOffset);
            }
        }
    }
}
