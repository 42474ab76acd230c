// Stand-in for the game's engine, which is not part of this code.
// Holds the input action sets loaded from the content and updates their actions every frame.
using System;
using System.Collections.Generic;
using Paris.Engine.Context;
using Paris.Engine.Data;

namespace Paris.System.Input
{
    public class InputActionManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private static InputActionManager _singleton;

        private readonly List<InputActionSet> _sets = new List<InputActionSet>();
        private bool _loaded;

        public static InputActionManager Singleton
        {
            get
            {
                if (_singleton == null)
                    _singleton = new InputActionManager();
                return _singleton;
            }
        }

        public List<InputActionSet> Sets
        {
            get { return _sets; }
        }

        /// <summary>Loads the list at path (EngineSettings.ActionSets when null) and every set it names.</summary>
        public void Load(string path = null)
        {
            path = path ?? EngineSettings.Singleton.ActionSets;
            _loaded = true;
            _sets.Clear();
            InputActionSetList list = ContextManager.Singleton.LoadContent<InputActionSetList>(path);
            foreach (InputActionSetListItem item in list.Items)
                Add(ContextManager.Singleton.LoadContent<InputActionSet>(item.Path));
            Log.Info("Input action sets loaded from {0}: {1}", path, _sets.Count);
        }

        public void Add(InputActionSet set)
        {
            foreach (InputAction action in set.JsonActions)
                action.Set = set;
            foreach (InputDirectionAction action in set.JsonDirectionActions)
                action.Set = set;
            _sets.Add(set);
        }

        public InputActionSet GetActionSet(string name)
        {
            foreach (InputActionSet set in _sets)
            {
                if (set.Name == name)
                    return set;
            }
            return null;
        }

        /// <summary>The action of that name in the first set holding one.</summary>
        public InputAction FindAction(string name)
        {
            foreach (InputActionSet set in _sets)
            {
                InputAction action = set.GetAction(name);
                if (action != null)
                    return action;
            }
            return null;
        }

        /// <summary>Updates every action; loads the sets of EngineSettings first if nothing loaded them yet.</summary>
        public InputDirectionAction FindDirectionAction(string name)
        {
            foreach (InputActionSet set in _sets)
            {
                InputDirectionAction action = set.GetDirectionAction(name);
                if (action != null)
                    return action;
            }
            return null;
        }

        public void Update(float deltaTime)
        {
            if (!_loaded && EngineSettings.Singleton != null && !string.IsNullOrEmpty(EngineSettings.Singleton.ActionSets))
                Load();
            foreach (InputActionSet set in _sets)
                set.Update(deltaTime);
        }

        /// <summary>Forgets every held press (see InputAction.Reset).</summary>
        public void Reset()
        {
            foreach (InputActionSet set in _sets)
                set.Reset();
        }
    }
}
