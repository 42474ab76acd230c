// Stand-in for the game's engine, which is not part of this code.
// The save every player of this machine shares: achievement states and what the game adds.
using System.Collections.Generic;
using System.IO;
using Paris.Engine.System.Achievements;

namespace Paris.Engine.Save
{
    public class UserSave : PlayerSave
    {
        protected static UserSave _singleton;

        /// <summary>Lock state of each achievement by index; an index never set is Locked.</summary>
        public class LockStates
        {
            private readonly List<AchievementManager.LockState> _states = new List<AchievementManager.LockState>();

            public int Count
            {
                get { return _states.Count; }
            }

            public AchievementManager.LockState this[int index]
            {
                get { return index < _states.Count ? _states[index] : AchievementManager.LockState.Locked; }
                set
                {
                    while (_states.Count <= index)
                        _states.Add(AchievementManager.LockState.Locked);
                    _states[index] = value;
                }
            }

            public void Clear()
            {
                _states.Clear();
            }
        }

        public UserSave()
        {
            _singleton = this;
        }

        public static UserSave Singleton
        {
            get { return _singleton; }
        }

        public LockStates AchievementLockState { get; } = new LockStates();

        public override void Reset()
        {
            base.Reset();
            AchievementLockState.Clear();
        }

        public override bool Read(BinaryReader reader)
        {
            if (!base.Read(reader))
                return false;
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                AchievementLockState[i] = (AchievementManager.LockState)reader.ReadInt32();
            return true;
        }

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            writer.Write(AchievementLockState.Count);
            for (int i = 0; i < AchievementLockState.Count; i++)
                writer.Write((int)AchievementLockState[i]);
        }
    }
}
