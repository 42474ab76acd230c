/*
 * Records a play session and plays it back. Each frame it captures the player's input, the state
 * of recordable scene objects and changes to the equipped weapon, and it also writes a separate
 * raw stream of Paladin and Squire state. The input, object and weapon data are stored as change
 * lists, where an entry is added only when something differs from earlier frames. SaveBin packs
 * the sections into one length-prefixed buffer, compresses it and writes recording.dat. LoadBin
 * reads the sections back in the same order and expands the input changes into one RecordingFrame
 * per game frame. Init must run before AddFrame, Write or LoadBin. During playback,
 * CreateNextFrameGameGameObject rebuilds object lists one frame at a time, and
 * ApplyGameObjectProperties pushes them into the active scene.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Engine.System.Helper;
using Paris.Game.Actor;
using Paris.Game.Combat;
using Paris.Game.Controller;
using Paris.Game.Levels;
using Paris.System.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using NLog;
using Paris.Engine.Context;
using Paris.Game.Data;
using System.IO.Compression;

namespace Paris.Game.Recorder
{
  public class GameRecording : IDisposable
  {
    /// <summary>
    /// New headers are stamped with CURRENT_VERSION. Later code branches on the stored version:
    /// version 7 and up have a messages section in the player list, and version 6 and up skip pool
    /// objects when applying state.
    /// </summary>
    public static readonly int CURRENT_VERSION = 7;
    /// <summary>
    /// LoadBin rejects any file whose header version is below this value, before it reads any later
    /// section.
    /// </summary>
    public static readonly int LAST_SUPPORTED_VERSION = 4;

    private static NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

    #region Recording Info: version, dateime, duration, ...

    /// <summary>
    /// Header of a recording. Its constructor reads RecorderManager.Singleton, so building one,
    /// including through the field initializer and inside LoadRecorderInfo, needs that manager in
    /// place. In Speedrun mode the current context must also be a Stage, or the cast throws.
    /// </summary>
    public class GameRecorderInfo
    {
      public int Version { get; set; }
      public string RecordTime { get; set; }
      public int RandomSeed { get; set; }
      public int FrameCount { get; set; }
      public float Duration { get; set; }
      public string ContextName { get; set; }

      public GameRecorderInfo()
      {
        Version = CURRENT_VERSION;
        // The seed is captured when the header is constructed. On load, LoadRecorderInfo
        // overwrites it with the seed stored in the file.
        RandomSeed = RecorderManager.Singleton.RandomSeed;

        // Recorder modes other than Speedrun and Tournament leave ContextName null.
        switch (RecorderManager.Singleton.RecorderMode)
        {
          case RecorderManager.RecorderModeType.Speedrun:
            var stage = ((Stage)ContextManager.Singleton.CurrentContext);
            ContextName = stage.Info.ID;
            break;

          case RecorderManager.RecorderModeType.Tournament:
            ContextName = "Tournament";
            break;
        }

        // Stored as text in the current culture's default date format, not as a DateTime value.
        RecordTime = DateTime.Now.ToString();
      }
    }

    /// <summary>
    /// Built when the GameRecording is constructed, so the recorder mode and context at that moment
    /// decide ContextName and RandomSeed.
    /// </summary>
    private GameRecorderInfo _recordInfo = new GameRecorderInfo();

    #endregion

    #region Player Save Data List

    /// <summary>
    /// Holds the host player's equipped weapon, keyed by frame index, with an entry only when the
    /// weapon differs from the last stored one. It also holds integer messages keyed by frame
    /// index.
    /// </summary>
    public class PlayerSaveList
    {
      private Dictionary<int, WeaponRec> _infos = new Dictionary<int, WeaponRec>();
      /// <summary>
      /// Key of the most recently stored WeaponRec. Each new frame is compared against that entry,
      /// not against the previous frame.
      /// </summary>
      private int _lastFrameIndex;

      public Dictionary<int, WeaponRec> InfoFrames
      {
        get { return _infos; }
      }

      // messages from Player to the Ghost (on the same frame as the weapon records)
      private Dictionary<int, int> _messages = new Dictionary<int, int>();

      public Dictionary<int, int> Messages
      {
        get { return _messages; }
      }

      /// <summary>
      /// Uses Dictionary.Add, so adding a frame index that is already present throws.
      /// </summary>
      public void AddWeaponRec(int frameIndex, WeaponRec weaponRec)
      {
        _infos.Add(frameIndex, weaponRec);
      }

      /// <summary>
      /// A null weapon gives a default WeaponRec. The static Weapon.LastWeaponEvent is reset on
      /// every call, even when the weapon is null, so each weapon event is taken into at most one
      /// record.
      /// </summary>
      public WeaponRec ConvertToWeaponRec(Weapon weapon)
      {
        var weaponRec = new WeaponRec();
        if (weapon != null)
        {
          weaponRec.Name = weapon.Info.Name;
          weaponRec.Durability = weapon.Durability;
          weaponRec.WeaponEvent = Weapon.LastWeaponEvent;
        }
        Weapon.LastWeaponEvent = Weapon.WeaponEventType.None;

        return weaponRec;
      }

      public void AddMessage(int frameIndex, int messageType)
      {
        _messages.Add(frameIndex, messageType);
      }

      /// <summary>
      /// Frame 0 is always stored and resets the baseline. Later frames are stored only when IsSame
      /// fails. Example: weapons A, A, B on frames 0, 1, 2 give entries at keys 0 and 2. The first
      /// call should use index 0, since any other index looks up key 0, and that key must already
      /// exist.
      /// </summary>
      public void GetDiffListStep(int frameIndex)
      {
        var saveGame = (SaveGame)PlayerManager.Singleton.HostPlayer.Save;
        var weapon = saveGame.Inventory.CurrentEquippedWeapon;
        var weaponRec = ConvertToWeaponRec(weapon);

        if (frameIndex == 0)
        {
          _lastFrameIndex = 0;
          AddWeaponRec(frameIndex, weaponRec);
          return;
        }

        var lastWeaponRec = _infos[_lastFrameIndex];

        // There was some changes.
        if (!weaponRec.IsSame(lastWeaponRec))
        {
          AddWeaponRec(frameIndex, weaponRec);
          _lastFrameIndex = frameIndex;
        }
      }

      /// <summary>
      /// Format: an int entry count, then (int frame, WeaponRec) pairs, then an int message count,
      /// then (int frame, int message) pairs. The returned stream is left at its end, and callers
      /// take its bytes with ToArray.
      /// </summary>
      public MemoryStream SaveDiffList()
      {
        var memoryStream = new MemoryStream();
        var writer = new BinaryWriter(memoryStream);

        writer.Write(_infos.Count);
        foreach (var item in _infos)
        {
          writer.Write(item.Key);
          item.Value.Write(writer);
        }

        writer.Write(_messages.Count);
        foreach (var msg in _messages)
        {
          writer.Write(msg.Key);
          writer.Write(msg.Value);
        }

        return memoryStream;
      }

      /// <summary>
      /// The stream is required, and reading starts from position 0. Entries are added to whatever
      /// the dictionaries already hold, so an index repeated from an earlier load throws.
      /// </summary>
      public void LoadDiffList(int version, MemoryStream memoryStream = null)
      {
        var reader = new BinaryReader(memoryStream);

        memoryStream.Position = 0;
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
          int index = reader.ReadInt32();
          var weaponRec = new WeaponRec();
          weaponRec.Read(reader);
          AddWeaponRec(index, weaponRec);
        }

        // Files below version 7 end after the weapon records, so their messages dictionary stays
        // empty.
        if (version >= 7)
        {
          int msgCount = reader.ReadInt32();
          for (int i = 0; i < msgCount; i++)
          {
            int frameIndex = reader.ReadInt32();
            int msg = reader.ReadInt32();

            AddMessage(frameIndex, msg);
          }
        }
      }
    }

    private PlayerSaveList _playerSaveListDiff = new PlayerSaveList();

    public PlayerSaveList PlayerSaveListDiff
    {
      get { return _playerSaveListDiff; }
    }

    #endregion

    #region Game Object List
    /// <summary>
    /// Snapshot of one scene object: identity, position, active flag and HP.
    /// </summary>
    public class GameObjectInfo
    {
      public Guid Id { get; set; }
      public Vector2 Position { get; set; }
      public bool Active { get; set; }
      public int HP { get; set; }

      public GameObjectInfo() { }

      public GameObjectInfo(GameObject2d go)
      {
        Id = go.Id;
        Active = go.Active;
        Position = go.Position2D;

        // HP is read through reflection from any public property named HP, and the value is cast
        // to int. Objects without such a property keep HP at 0.
        var hpProperty = go.GetType().GetProperty("HP");
        if (hpProperty != null)
          HP = (int)hpProperty.GetValue(go, null);
      }

      /// <summary>
      /// Copy constructor. CreateNextFrameGameGameObject uses it so that changing a rebuilt entry
      /// does not change the list of an earlier frame.
      /// </summary>
      public GameObjectInfo(GameObjectInfo other)
      {
        Id = other.Id;
        Position = other.Position;
        Active = other.Active;
        HP = other.HP;
      }

      /// <summary>
      /// Field order is Guid as text, position, active, HP. ReadOjbectInfo must read them in the
      /// same order.
      /// </summary>
      public void WriteObjectInfo(BinaryWriter writer)
      {
        writer.Write(Id.ToString());
        Helpers.Write(writer, Position);
        writer.Write(Active);
        writer.Write(HP);
      }

      public void ReadOjbectInfo(BinaryReader reader)
      {
        Id = Guid.Parse(reader.ReadString());
        Position = Helpers.ReadVector2(reader);
        Active = reader.ReadBoolean();
        HP = reader.ReadInt32();
      }
    }

    /// <summary>
    /// One entry per recorded frame. An entry is either a full object list, only the objects that
    /// are new or changed since the previous frame, or null when nothing changed.
    /// </summary>
    public class GameObjectList
    {
      private List<List<GameObjectInfo>> _infos = new List<List<GameObjectInfo>>();

      internal List<List<GameObjectInfo>> InfoFrames
      {
        get { return _infos; }
      }

      public void AddGameObject(List<GameObjectInfo> list)
      {
        _infos.Add(list);
      }

      /// <summary>
      /// Format: an int frame count, then for each frame an int object count followed by the
      /// objects. A null entry and an empty list are both written as 0.
      /// </summary>
      public MemoryStream SaveDiffList()
      {
        var memoryStream = new MemoryStream();
        var writer = new BinaryWriter(memoryStream);

        writer.Write(_infos.Count);

        foreach (var item in _infos)
        {
          if (item == null)
          {
            writer.Write(0);
          }
          else
          {
            writer.Write(item.Count);
            foreach (var obj in item)
            {
              obj.WriteObjectInfo(writer);
            }
          }
        }

        return memoryStream;
      }

      public void LoadDiffList(MemoryStream memoryStream = null)
      {
        var reader = new BinaryReader(memoryStream);
        memoryStream.Position = 0;
        int outerCount = reader.ReadInt32();
        for (int i = 0; i < outerCount; i++)
        {
          int innerCount = reader.ReadInt32();
          // A count of 0 is loaded as null, so an empty list that was saved comes back as "no
          // change".
          if (innerCount == 0)
          {
            _infos.Add(null);
          }
          else
          {
            var go = new List<GameObjectInfo>();
            for (int k = 0; k < innerCount; k++)
            {
              GameObjectInfo obj = new GameObjectInfo();
              obj.ReadOjbectInfo(reader);
              go.Add(obj);
            }

            _infos.Add(go);
          }

        }
      }

      /// <summary>
      /// MyComparer compares all four fields, so Intersect yields the current objects that are
      /// unchanged, and Except removes them, leaving the new or changed ones. Example: last {A at
      /// (0,0), B at (5,5)} and current {A at (0,0), B at (6,5)} give intersect {A} and difference
      /// {B at (6,5)}. Objects that were in the last list but are missing from the current one
      /// leave no entry.
      /// </summary>
      public void GetDiffListStep(List<GameObjectInfo> lastList, List<GameObjectInfo> curList)
      {
        if (lastList == null)
        {
          AddGameObject(curList);
          return;
        }

        var intersectedList = curList.Intersect(lastList, new MyComparer());
        // With no overlap the whole current list is stored. That is the same set that Except would
        // produce.
        if (intersectedList.ToList().Count == 0) // no intersection means must be added in.
        {
          AddGameObject(curList);
          return;
        }

        var differenceQuery = curList.Except(intersectedList, new MyComparer());
        if (differenceQuery.ToList().Count > 0)
        {
          AddGameObject(differenceQuery.ToList());
          return;
        }

        // Every current object matched the last frame, so null is stored for this frame.
        AddGameObject(null);
      }

      /// <summary>
      /// Treats this list's own entries as full lists. It adds the difference between its last two
      /// entries to golist, or copies the only entry when there is one, and does nothing when
      /// empty. Like the overload above, it adds null when nothing changed.
      /// </summary>
      public void GetDiffListStep(GameObjectList golist)
      {
        int nCount = _infos.Count;

        if (nCount == 0)
        {
          return;
        }
        else
        {
          if (nCount == 1)
          {
            golist.AddGameObject(_infos[0]);
            return;
          }
          else
          {
            // nCount now indexes the last entry, and nCount - 1 indexes the one before it.
            nCount--;
            var lastGo = _infos[nCount - 1];
            var go = _infos[nCount];

            var intersectedList = go.Intersect(lastGo, new MyComparer());
            var differenceQuery = go.Except(intersectedList, new MyComparer());
            if (differenceQuery.ToList().Count > 0)
            {
              golist.AddGameObject(differenceQuery.ToList());
              return;
            }
          }
        }

        golist.AddGameObject(null);
      }

      /// <summary>
      /// Equality needs all four fields to match, while the hash uses only Id. Equal objects
      /// therefore always share a hash. Objects with the same Id but a different state share a
      /// bucket and are told apart by Equals.
      /// </summary>
      public class MyComparer : IEqualityComparer<GameObjectInfo>
      {
        public bool Equals(GameObjectInfo x, GameObjectInfo y)
        {
          if (ReferenceEquals(x, y))
            return true;
          else if (x == null || y == null)
            return false;
          else if (x.Id == y.Id && x.Position == y.Position && x.Active == y.Active && x.HP == y.HP)
            return true;
          else
            return false;
        }

        public int GetHashCode(GameObjectInfo obj)
        {
          return obj.Id.GetHashCode();
        }
      }
    }
    #endregion

    #region Record Input

    /// <summary>
    /// The nine recordable input actions of player 0's GamePlayerController. Each action must be a
    /// recordable type, because later calls use every property without null checks.
    /// </summary>
    public class RecordableInputActions
    {
      public RecordableInputDirectionAction Movement
      {
        get;
        private set;
      }

      public RecordableInputAction JumpAction
      {
        get;
        private set;
      }

      public RecordableInputAction AttackAction
      {
        get;
        private set;
      }

      public RecordableInputAction ThrowAction
      {
        get;
        private set;
      }

      public RecordableInputAction BackstepAction
      {
        get;
        private set;
      }

      public RecordableInputAction WeaponPrevAction
      {
        get;
        private set;
      }

      public RecordableInputAction WeaponNextAction
      {
        get;
        private set;
      }

      public RecordableInputAction EjectAction
      {
        get;
        private set;
      }

      public RecordableInputAction BreakWeaponAction
      {
        get;
        private set;
      }

      public RecordableInputActions()
      {
        var player = PlayerManager.Singleton.Players[0];

        Assert.Throw(player != null && player.Controller != null && player.Controller is GamePlayerController, "Bad controller setup in GameRecording.InputFrame.WriteInput");

        var controller = (GamePlayerController)player.Controller;
        Movement = controller.Movement.Action as RecordableInputDirectionAction;
        JumpAction = controller.JumpAction.Action as RecordableInputAction;
        AttackAction = controller.AttackAction.Action as RecordableInputAction;
        ThrowAction = controller.ThrowAction.Action as RecordableInputAction;
        BackstepAction = controller.BackstepAction.Action as RecordableInputAction;
        WeaponPrevAction = controller.WeaponPrevAction.Action as RecordableInputAction;
        WeaponNextAction = controller.WeaponNextAction.Action as RecordableInputAction;
        EjectAction = controller.EjectAction.Action as RecordableInputAction;
        BreakWeaponAction = controller.BreakWeaponAction.Action as RecordableInputAction;
      }

      /// <summary>
      /// In playback, UseRecordedData makes each action take its values from played-back data
      /// instead of live input.
      /// </summary>
      public void Init(bool isPlayback)
      {
        SetInputActionsRecorded(isPlayback);
      }

      /// <summary>
      /// Always returns the actions to live input, whatever mode Init used.
      /// </summary>
      public void Uninit()
      {
        SetInputActionsRecorded(false);
      }

      private void SetInputActionsRecorded(bool isPlayback)
      {
        Movement.UseRecordedData = isPlayback;
        JumpAction.UseRecordedData = isPlayback;
        AttackAction.UseRecordedData = isPlayback;
        ThrowAction.UseRecordedData = isPlayback;
        BackstepAction.UseRecordedData = isPlayback;
        WeaponPrevAction.UseRecordedData = isPlayback;
        WeaponNextAction.UseRecordedData = isPlayback;
        EjectAction.UseRecordedData = isPlayback;
        BreakWeaponAction.UseRecordedData = isPlayback;
      }
    }

    /// <summary>
    /// Snapshot of all nine actions for one game frame, plus the frame index, the time and the
    /// frame delta.
    /// </summary>
    public class InputFrame
    {
      public int Index { get; private set; }
      public float Time { get; private set; }
      public float Duration { get; private set; }
      public RecordableInputDirectionActionData MovementData { get; private set; }
      public RecordableInputActionData JumpData { get; private set; }
      public RecordableInputActionData AttackData { get; private set; }
      public RecordableInputActionData ThrowData { get; private set; }
      public RecordableInputActionData BackstepData { get; private set; }
      public RecordableInputActionData WeaponPrevData { get; private set; }
      public RecordableInputActionData WeaponNextData { get; private set; }
      public RecordableInputActionData EjectData { get; private set; }
      public RecordableInputActionData BreakWeaponData { get; private set; }

      /// <summary>
      /// Each button data object takes the Type of the matching action's current RecordedData. This
      /// is why reading frames back needs a RecordableInputActions, so Init must run before
      /// LoadBin.
      /// </summary>
      public InputFrame(GameRecording.RecordableInputActions actions)
      {
        MovementData = new RecordableInputDirectionActionData();
        JumpData = new RecordableInputActionData(actions.JumpAction.RecordedData.Type);
        AttackData = new RecordableInputActionData(actions.AttackAction.RecordedData.Type);
        ThrowData = new RecordableInputActionData(actions.ThrowAction.RecordedData.Type);
        BackstepData = new RecordableInputActionData(actions.BackstepAction.RecordedData.Type);
        WeaponPrevData = new RecordableInputActionData(actions.WeaponPrevAction.RecordedData.Type);
        WeaponNextData = new RecordableInputActionData(actions.WeaponNextAction.RecordedData.Type);
        EjectData = new RecordableInputActionData(actions.EjectAction.RecordedData.Type);
        BreakWeaponData = new RecordableInputActionData(actions.BreakWeaponAction.RecordedData.Type);
      }

      /// <summary>
      /// Index, time and delta come from AddFrame. Each action then copies its current state into
      /// this frame's data objects.
      /// </summary>
      public void Record(RecordableInputActions actions, int index, float time, float duration)
      {
        Index = index;
        Time = time;
        Duration = duration;
        actions.Movement.Record(MovementData);
        actions.JumpAction.Record(JumpData);
        actions.AttackAction.Record(AttackData);
        actions.ThrowAction.Record(ThrowData);
        actions.BackstepAction.Record(BackstepData);
        actions.WeaponPrevAction.Record(WeaponPrevData);
        actions.WeaponNextAction.Record(WeaponNextData);
        actions.EjectAction.Record(EjectData);
        actions.BreakWeaponAction.Record(BreakWeaponData);
      }

      public void Playback(RecordableInputActions action)
      {
        action.Movement.Playback(MovementData);
        action.JumpAction.Playback(JumpData);
        action.AttackAction.Playback(AttackData);
        action.ThrowAction.Playback(ThrowData);
        action.BackstepAction.Playback(BackstepData);
        action.WeaponPrevAction.Playback(WeaponPrevData);
        action.WeaponNextAction.Playback(WeaponNextData);
        action.EjectAction.Playback(EjectData);
        action.BreakWeaponAction.Playback(BreakWeaponData);
      }

      /// <summary>
      /// Only the nine data members are compared. Index, Time and Duration are not, so frames that
      /// differ only in timing count as the same.
      /// </summary>
      public bool IsSame(RecordableInputActions action, InputFrame frame)
      {
        return this.MovementData == frame.MovementData &&
            this.JumpData == frame.JumpData &&
            this.AttackData == frame.AttackData &&
            this.ThrowData == frame.ThrowData &&
            this.BackstepData == frame.BackstepData &&
            this.WeaponPrevData == frame.WeaponPrevData &&
            this.WeaponNextData == frame.WeaponNextData &&
            this.EjectData == frame.EjectData &&
            this.BreakWeaponData == frame.BreakWeaponData;
      }

      /// <summary>
      /// MemberwiseClone is shallow, so the copy shares the same data objects as the original.
      /// </summary>
      public InputFrame Copy()
      {
        return (InputFrame)this.MemberwiseClone();
      }

      /// <summary>
      /// The index is written first, then the nine data blocks in a fixed order that ReadInput
      /// mirrors. Time and Duration are not written, so frames read back keep the default of 0.
      /// </summary>
      public void WriteInput(int index, BinaryWriter writer)
      {
        writer.Write(index);
        MovementData.Write(writer);
        JumpData.Write(writer);
        AttackData.Write(writer);
        ThrowData.Write(writer);
        BackstepData.Write(writer);
        WeaponPrevData.Write(writer);
        WeaponNextData.Write(writer);
        EjectData.Write(writer);
        BreakWeaponData.Write(writer);
      }

      public void ReadInput(BinaryReader reader)
      {
        Index = reader.ReadInt32();
        MovementData.Read(reader);
        JumpData.Read(reader);
        AttackData.Read(reader);
        ThrowData.Read(reader);
        BackstepData.Read(reader);
        WeaponPrevData.Read(reader);
        WeaponNextData.Read(reader);
        EjectData.Read(reader);
        BreakWeaponData.Read(reader);
      }
    }

    /// <summary>
    /// Holds only the frames whose input changed. FrameCount and Duration travel in the header so
    /// the loader can fill the gaps.
    /// </summary>
    public class InputFrameList
    {
      private List<InputFrame> _infos = new List<InputFrame>();

      public int FrameCount { get; set; }
      public float Duration { get; set; }

      public List<InputFrame> InfoFrames
      {
        get { return _infos; }
      }

      public void AddInputFrame(InputFrame frame)
      {
        _infos.Add(frame);
      }

      /// <summary>
      /// The first frame is always stored. Example: inputs X, X, Y on frames 0, 1, 2 give stored
      /// frames 0 and 2.
      /// </summary>
      public void GetDiffListStep(RecordableInputActions actions, InputFrame lastFrame, InputFrame newFrame)
      {
        if (lastFrame == null)
        {
          AddInputFrame(newFrame);
          return;
        }

        if (!lastFrame.IsSame(actions, newFrame))
        {
          AddInputFrame(newFrame);
        }
      }

      /// <summary>
      /// Format: FrameCount as int, Duration as float, the stored frame count, then each frame
      /// written with its own Index.
      /// </summary>
      public MemoryStream SaveDiffList(RecordableInputActions actions)
      {
        var memoryStream = new MemoryStream();
        var writer = new BinaryWriter(memoryStream);

        writer.Write(FrameCount);
        writer.Write(Duration);
        writer.Write(_infos.Count);

        foreach (var item in _infos)
        {
          item.WriteInput(item.Index, writer);
        }

        return memoryStream;
      }

      /// <summary>
      /// The stream is required, and reading starts from position 0. Frames are appended to any
      /// already held.
      /// </summary>
      public void LoadDiffList(RecordableInputActions actions, MemoryStream memoryStream = null)
      {
        var reader = new BinaryReader(memoryStream);

        memoryStream.Position = 0;
        FrameCount = reader.ReadInt32();
        Duration = reader.ReadSingle();

        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
          var frame = new InputFrame(actions);
          frame.ReadInput(reader);

          _infos.Add(frame);
        }
      }
    }
    #endregion

    /// <summary>
    /// One entry per game frame. While recording, GameObjectInfos holds the full filtered object
    /// list. After LoadBin, only frame 0 has a list until CreateNextFrameGameGameObject fills the
    /// later ones.
    /// </summary>
    internal class RecordingFrame
    {
      public InputFrame InputInfo { get; set; }
      public List<GameObjectInfo> GameObjectInfos { get; set; } = new List<GameObjectInfo>();

      // expose the index and time accessors. They come from the InputInfo.
      public int Index { get { return InputInfo.Index; } }
      public float Time { get { return InputInfo.Time; } }
      public float Duration { get { return InputInfo.Duration; } }

      public RecordingFrame(RecordableInputActions actions)
      {
        InputInfo = new InputFrame(actions);
      }

      /// <summary>
      /// Each expanded frame gets its own InputFrame object, though data objects stay shared
      /// because Copy is shallow.
      /// </summary>
      public RecordingFrame(InputFrame inputFrame)
      {
        this.InputInfo = inputFrame.Copy();
      }
      /// <summary>
      /// Shallow copy, so the InputInfo and GameObjectInfos references are shared with the
      /// original.
      /// </summary>
      public RecordingFrame Copy()
      {
        return (RecordingFrame)this.MemberwiseClone();
      }
    }

    public RecordableInputActions Actions { get { return _inputActions; } }


    public GameRecorderInfo RecordInfo { get { return _recordInfo; } }

    public MemoryStream MemoryStream { get { return _memoryStream; } }
    public BinaryReader BinaryReader { get { return _binaryReader; } }

    private GameRecording.RecordableInputActions _inputActions;
    private List<RecordingFrame> _frames = new List<RecordingFrame>();

    private List<GameObjectInfo> _startingInfos = new List<GameObjectInfo>();
    private GameObjectList _gameObjectListDiff = new GameObjectList();
    private InputFrameList _inputFrameListDiff = new InputFrameList();

    /// <summary>
    /// Cached sum of the frame durations. AddFrame clears it, and the next read of Duration sums
    /// the frames again.
    /// </summary>
    private float? _duration;
    public float Duration
    {
      get
      {
        if (!_duration.HasValue)
        {
          _duration = 0;
          foreach (var f in _frames)
          {
            _duration += f.Duration;
          }
        }
        return _duration.Value;
      }
    }

    [XmlIgnore]
    public int FrameCount { get { return _frames.Count; } }

    private MemoryStream _memoryStream;
    private BinaryWriter _binaryWriter;
    private BinaryReader _binaryReader;

    /// <summary>
    /// Becomes false once AddFrame has been called with an index past the mode's frame cap.
    /// </summary>
    [XmlIgnore]
    public bool IsValid
    {
      get { return !_hasReachedMaxFrames; }
    }

    public int RandomSeed
    {
      get { return _recordInfo.RandomSeed; }
    }

    public string ContextName
    {
      get { return _recordInfo.ContextName; }
    }

    private bool _hasReachedMaxFrames = false;

    public GameRecording() { }

    /// <summary>
    /// Snapshots every GameObject2d in the active scene for RestoreStartingInfo, without the
    /// ShouldRecord or pool filters used per frame. It also opens a fresh stream for Write. A
    /// second call adds to the existing snapshot.
    /// </summary>
    public void Init(bool isPlayback)
    {
      _inputActions = new RecordableInputActions();
      _inputActions.Init(isPlayback);

      var scene = Scene2d.Active;
      var listGO = scene.GetGameObjectsOfType<GameObject2d>();
      foreach (var go in listGO)
      {
        var goi = new GameObjectInfo(go);
        _startingInfos.Add(goi);
      }

      _memoryStream = new MemoryStream();
      _binaryWriter = new BinaryWriter(_memoryStream);

    }

    public void Uninit()
    {
      if (_inputActions != null)
      {
        _inputActions.Uninit();
      }
    }

    /// <summary>
    /// Objects that can no longer be resolved are skipped. HP is set only on types that have an HP
    /// property.
    /// </summary>
    public void RestoreStartingInfo()
    {
      foreach (GameObjectInfo goi in _startingInfos)
      {
        //---- Sometimes an object to be recorded can be destroyed beforehand, such as Key, Breakable, EnemyAirblade, ...
        var go = Scene2d.Active.Registry.Resolve(goi.Id);
        if (go != null)
        {
          //---- restore to starting information, such as: Active state, position and HP
          go.Active = goi.Active;
          go.Position2D = goi.Position;

          //---- specific for the character that has HP saved
          var hpProperty = go.GetType().GetProperty("HP");
          if (hpProperty != null)
            hpProperty.SetValue(go, goi.HP);
        }
      }
    }

    /// <summary>
    /// Only objects with ShouldRecord set and PoolObject cleared are captured. This list is what
    /// the object change list compares across frames.
    /// </summary>
    private void SaveGameObjFrame(RecordingFrame frame)
    {
      var scene = Scene2d.Active;
      var listGO = scene.GetGameObjectsOfType<GameObject2d>();
      foreach (var go in listGO)
      {
        if (go.ShouldRecord && !go.PoolObject) // an object to be saved
        {
          var goi = new GameObjectInfo(go);
          frame.GameObjectInfos.Add(goi);
        }
      }
    }


    /// <summary>
    /// The cap check uses &gt;. With a cap of 100, indices 0 through 100 are recorded, and index
    /// 101 sets the flag and returns without adding a frame. Modes other than Speedrun and
    /// Tournament have no cap.
    /// </summary>
    public void AddFrame(int index, float timer, float deltaTime)
    {
      switch (RecorderManager.Singleton.RecorderMode)
      {
        case RecorderManager.RecorderModeType.Speedrun:
          if (index > GameSettings.Singleton.SpeedrunRecordingMaxFrames)
          {
            // The recording has reached the maximum allowed frames. Leave it as it was.
            _hasReachedMaxFrames = true;
            _log.Warn("_hasReachedMaxFrames=true");
            return;
          }
          break;

        case RecorderManager.RecorderModeType.Tournament:
          if (index > GameSettings.Singleton.TournamentRecordingMaxFrames)
          {
            // The recording has reached the maximum allowed frames. Leave it as it was.
            _hasReachedMaxFrames = true;
            _log.Warn("_hasReachedMaxFrames=true");
            return;
          }
          break;
      }

      // The previous frame is read before the new one is added, so each change list compares this
      // frame against the one before it.
      var lastFrame = _frames.LastOrDefault();
      var newFrame = new RecordingFrame(_inputActions);
      newFrame.InputInfo.Record(_inputActions, index, timer, deltaTime);
      _frames.Add(newFrame);
      _duration = null;
      SaveGameObjFrame(newFrame);

      _inputFrameListDiff.GetDiffListStep(_inputActions, lastFrame?.InputInfo, newFrame.InputInfo);
      _gameObjectListDiff.GetDiffListStep(lastFrame?.GameObjectInfos, newFrame.GameObjectInfos);
      // Weapon changes are keyed by the same game frame index passed into AddFrame.
      _playerSaveListDiff.GetDiffListStep(newFrame.Index);
    }

    /// <summary>
    /// Appends one record to the raw stream. It holds the frame index, then a presence flag and
    /// payload for the first Paladin, then the same for the first Squire. A reader must take these
    /// in the same order. The payload layout comes from WriteRecorder.
    /// </summary>
    public void Write(int frameIndex)
    {
      /// 1. Write the game frame index
      _binaryWriter.Write(frameIndex);

      var character = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
      if (character == null)
      {
        /// 2.1 -- No Paladin on the screen, write false
        _binaryWriter.Write(false);
      }
      else
      {
        /// 2.2 -- Paladin on the screen, write true
        _binaryWriter.Write(true);
        character.WriteRecorder(_binaryWriter);
      }

      var squire = Scene2d.Active.GetGameObjectsOfType<Squire>().FirstOrDefault();
      if (squire != null)
      {
        _binaryWriter.Write(true); // Squire is in the stage.
        squire.WriteRecorder(_binaryWriter);
      }
      else
      {
        _binaryWriter.Write(false); // Squire is not in the stage.
      }
    }

    // FrameAt
    // idx represents game frame
    internal RecordingFrame FrameAt(int idx)
    {
      // Indices outside the expanded frame list return null rather than throwing.
      if ((idx < _frames.Count) && (idx >= 0))
        return _frames[idx];
      else
        return null;
    }

    /// <summary>
    /// Rebuilds the full object list for frame index. It starts from frame index - 1, drops entries
    /// whose Id no longer has scene data, overlays changed entries by Id and appends new ones.
    /// Example: previous {A hp 10, B hp 5} and change {B hp 3, C} give {A hp 10, B hp 3, C}. The
    /// previous frame's list is then cleared, so calls must go in order 1, 2, 3 and so on after
    /// LoadBin.
    /// </summary>
    public void CreateNextFrameGameGameObject(int index)
    {
      int nCount = _gameObjectListDiff.InfoFrames.Count;

      // Index 0 keeps the list set by LoadBin. Indices past the loaded change list leave the frame
      // unchanged.
      if ((index <= 0) || (index >= nCount))
      {
        return;
      }

      var lastList = this.FrameAt(index - 1).GameObjectInfos;

      List<GameObjectInfo> curList = _gameObjectListDiff.InfoFrames[index];

      var newList = new List<GameObjectInfo>();

      foreach (var item in lastList)
      {
        GameObjectData objData = Scene2d.Active.GetGameObjectDataByID(item.Id);
        if (objData != null)
        {
          var item2 = new GameObjectInfo(item);
          newList.Add(item2);
        }
      }

      // A null change entry means nothing differed, so the carried-over copies are used as they
      // are.
      if (curList != null)
      {
        foreach (var goInfo in curList)
        {
          // Linear search by Id. The cost grows with the number of entries in the list times the
          // number of changes.
          var item = newList.Where(x => x.Id == goInfo.Id).FirstOrDefault();
          if (item != null)
          {
            item.Position = goInfo.Position;
            item.Active = goInfo.Active;
            item.HP = goInfo.HP;
          }
          else
          {
            var item2 = new GameObjectInfo(goInfo);
            newList.Add(item2);
          }
        }
      }

      // Frees the earlier frame's list once the next one is built, so only the newest rebuilt list
      // is kept.
      this.FrameAt(index - 1).GameObjectInfos = null;
      this.FrameAt(index).GameObjectInfos = newList;
    }

    /// <summary>
    /// Pushes a recorded list into the live scene. Objects without scene data, and objects with
    /// ShouldRecord cleared, are left alone.
    /// </summary>
    public void ApplyGameObjectProperties(List<GameObjectInfo> GameObjectInfos)
    {
      // Apply recorded game object Active, Position, HP
      if (GameObjectInfos == null)
        return;

      foreach (GameObjectInfo obj in GameObjectInfos)
      {
        GameObjectData objData = Scene2d.Active.GetGameObjectDataByID(obj.Id);
        if (objData != null)
        {
          var gameObject = objData.GameObject;

          if (!gameObject.ShouldRecord)  // should not effect this game object
            continue;

          // Recordings below version 6 still apply state to pool objects.
          if ((_recordInfo.Version >= 6) && (gameObject.PoolObject)) // should not effect the game object in the pool
            continue;

          // Active is assigned only when it differs from the recorded value.
          if (gameObject.Active != obj.Active)
            gameObject.Active = obj.Active;
          gameObject.Position2D = obj.Position;
          var hpProperty = gameObject.GetType().GetProperty("HP");
          if (hpProperty != null)
          {
            // Characters take HP through SetHPAuthorative. Other types with an HP property get it
            // set through reflection.
            Character character = gameObject as Character;
            if (character != null)
              character.SetHPAuthorative(obj.HP);
            else
              hpProperty.SetValue(gameObject, obj.HP);
          }
        }
      }
    }

    public static byte[] CompressData(byte[] data)
    {
      // SaveBin calls this on the whole container before writing, and DecompressData reverses it
      // in LoadBin.
      return ZlibData.GetStream(data, true).ToArray();
    }

    private static MemoryStream DecompressData(byte[] input)
    {
      return ZlibData.GetStream(input, false);
    }

    // Load recorder info from the input memory stream
    private bool LoadRecorderInfo(out GameRecorderInfo info, MemoryStream stream)
    {
      var reader = new BinaryReader(stream);
      info = new GameRecorderInfo();

      info.Version = reader.ReadInt32();
      info.RecordTime = reader.ReadString();
      info.RandomSeed = reader.ReadInt32();
      info.FrameCount = reader.ReadInt32();
      info.Duration = reader.ReadSingle();
      info.ContextName = reader.ReadString();

      return true;
    }

    // Save recorder info to the input memory stream
    private bool WriteRecorderInfo(MemoryStream stream)
    {
      var writer = new BinaryWriter(stream);

      writer.Write(_recordInfo.Version);
      writer.Write(_recordInfo.RecordTime);
      writer.Write(_recordInfo.RandomSeed);
      writer.Write(_recordInfo.FrameCount);
      writer.Write(_recordInfo.Duration);
      writer.Write(_recordInfo.ContextName);

      return true;
    }

    /// <summary>
    /// Builds a container of six sections, each with an int length prefix: header, player
    /// scene-entry timestamps, weapon changes, input changes, object changes and the raw stream.
    /// The container is compressed, written to Recordings/&lt;dirName&gt;/recording.dat under the
    /// current directory and also returned in buffer.
    /// </summary>
    public bool SaveBin(out string dirName, out string contextName, out byte[] buffer)
    {
      string recordings = Path.Combine(
        Environment.CurrentDirectory,
        "Recordings");

      if (!Directory.Exists(recordings))
      {
        Directory.CreateDirectory(recordings);
      }

      buffer = null;
      dirName = "";
      contextName = "";

      if (_recordInfo == null || _inputFrameListDiff == null || _gameObjectListDiff == null)
      {
        _log.Warn("Aborting: _recordInfo null={0}  _inputFrameListDiff null={1}  _gameObjectListDiff null={2}",
          _recordInfo == null,
          _inputFrameListDiff == null,
          _gameObjectListDiff == null
          );
        return false;
      }

      contextName = ContextName;
      // Duration is formatted with three decimals. For example, 12.5 seconds appears as 12.500
      // between the timestamp and the context name.
      dirName = string.Format("{0:yyyy-MM-dd_HH-mm-ss}_{1:F3}_{2}", DateTime.Now, Duration, ContextName);

      string path = Path.Combine(
        Environment.CurrentDirectory,
        "Recordings",
        dirName);

      {
        if (!Directory.Exists(path))
        {
          Directory.CreateDirectory(path);
        }

        var writeMemoryStream = new MemoryStream();
        var writeBinaryWriter = new BinaryWriter(writeMemoryStream);

        // Save: Recorder info
        MemoryStream localStream = new MemoryStream();
        // FrameCount and Duration are refreshed just before writing, so the header matches every
        // frame added so far.
        _recordInfo.FrameCount = _frames.Count;
        _recordInfo.Duration = Duration;
        if (!WriteRecorderInfo(localStream))
        {
          _log.Warn("Aborting: WriteRecorderInfo failed");
          return false;
        }
        var buff = localStream.ToArray();
        writeBinaryWriter.Write(buff.Length);
        writeBinaryWriter.Write(buff, 0, buff.Length);

        // Save: Timestamps for Player
        localStream = new MemoryStream();
        buff = RecorderManager.Singleton.Recorder.SaveTimestampsPlayerEnterNewScene(localStream);
        writeBinaryWriter.Write(buff.Length);
        writeBinaryWriter.Write(buff, 0, buff.Length);

        // Save: Player diff info
        localStream = _playerSaveListDiff.SaveDiffList();
        buff = localStream.ToArray();
        writeBinaryWriter.Write(buff.Length);
        writeBinaryWriter.Write(buff, 0, buff.Length);

        // The input header gets the full frame count, which lets LoadBin pad the frames after the
        // last stored input change.
        _inputFrameListDiff.FrameCount = FrameCount;
        _inputFrameListDiff.Duration = Duration;
        localStream = _inputFrameListDiff.SaveDiffList(_inputActions);
        buff = localStream.ToArray();
        writeBinaryWriter.Write(buff.Length);
        writeBinaryWriter.Write(buff, 0, buff.Length);

        localStream = _gameObjectListDiff.SaveDiffList();
        buff = localStream.ToArray();
        writeBinaryWriter.Write(buff.Length);
        writeBinaryWriter.Write(buff, 0, buff.Length);

        buff = _memoryStream.ToArray();
        writeBinaryWriter.Write(buff.Length);
        writeBinaryWriter.Write(buff, 0, buff.Length);

        buffer = CompressData(writeMemoryStream.ToArray());
        var writeStream = new MemoryStream(buffer);
        using (var fileStream = new FileStream(
          Path.Combine(recordings, dirName, "recording.dat"),
          global::System.IO.FileMode.Create))
        {
          writeStream.WriteTo(fileStream);
        }
      }
      return true;
    }

    /// <summary>
    /// Reads the whole file into memory, then hands the bytes to the buffer overload.
    /// </summary>
    public bool LoadBin(string filename)
    {
      if (string.IsNullOrEmpty(filename))
      {
        _log.Warn("IsNullOrEmpty(filename)");
        return false;
      }

      var readStream = new MemoryStream();
      using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
      {
        fileStream.CopyTo(readStream);
      }

      return LoadBin(readStream.GetBuffer());
    }

    /// <summary>
    /// Reads the sections in the same order that SaveBin writes them, copying each into its own
    /// stream so its reader starts at 0. Init must have run, since input frames are built from
    /// _inputActions.
    /// </summary>
    public bool LoadBin(byte[] buffer)
    {
      if (buffer == null)
      {
        _log.Warn("buffer == null");
        return false;
      }

      var decompressStream = DecompressData(buffer);

      var readBinaryReader = new BinaryReader(decompressStream);

      decompressStream.Position = 0;    // make sure start from the beginning

      // Load Recorder info
      var localStream = new MemoryStream();
      var count = readBinaryReader.ReadInt32();
      var localBuff = readBinaryReader.ReadBytes(count);
      localStream.Write(localBuff, 0, localBuff.Length);
      localStream.Position = 0;
      GameRecorderInfo info = null;
      if (!LoadRecorderInfo(out info, localStream))
      {
        _log.Warn("LoadRecorderInfo failed");
        return false;
      }
      _recordInfo = info;

      // Check supported version
      if (_recordInfo.Version < LAST_SUPPORTED_VERSION)
      {
        _log.Warn("Bad version: Version={0} LAST_SUPPORTED_VERSION={1}",
          _recordInfo.Version,
          LAST_SUPPORTED_VERSION
          );
        return false;
      }

      // Load Timestamps for Ghost
      localStream = new MemoryStream();
      count = readBinaryReader.ReadInt32();
      localBuff = readBinaryReader.ReadBytes(count);
      localStream.Write(localBuff, 0, localBuff.Length);
      localStream.Position = 0;
      // The timestamps were saved from the player side but are loaded for the ghost.
      RecorderManager.Singleton.Recorder.LoadTimestampsGhostEnterNewScene(localStream);

      // Load Player saved diff info
      localStream = new MemoryStream();
      count = readBinaryReader.ReadInt32();
      localBuff = readBinaryReader.ReadBytes(count);
      localStream.Write(localBuff, 0, localBuff.Length);
      localStream.Position = 0;
      _playerSaveListDiff.LoadDiffList(_recordInfo.Version, localStream);

      // Load Input
      localStream = new MemoryStream();
      count = readBinaryReader.ReadInt32();
      localBuff = readBinaryReader.ReadBytes(count);
      localStream.Write(localBuff, 0, localBuff.Length);
      localStream.Position = 0;
      _inputFrameListDiff.LoadDiffList(_inputActions, localStream);

      // Expands the stored input changes into one frame per game frame. Example: stored indices 0,
      // 3, 4 with FrameCount 6 give frame 0 from input 0, frames 1 and 2 as copies of input 0,
      // frame 3 from input 3, and frames 4 and 5 from input 4. At least one stored input frame is
      // required.
      _frames.Clear();
      _frames.Add(new RecordingFrame(_inputFrameListDiff.InfoFrames[0]));
      var nCount = _inputFrameListDiff.InfoFrames.Count;
      for (int i = 1; i < nCount; i++)
      {
        var inputFrame = _inputFrameListDiff.InfoFrames[i - 1];
        var inputFrameN = _inputFrameListDiff.InfoFrames[i];

        for (int j = inputFrame.Index + 1; j < inputFrameN.Index; j++)
        {
          _frames.Add(new RecordingFrame(inputFrame));
        }

        _frames.Add(new RecordingFrame(inputFrameN));
      }

      var lastInput = _inputFrameListDiff.InfoFrames[nCount - 1];
      var total = _inputFrameListDiff.FrameCount;
      // Pads with copies of the last stored input until the list reaches the recorded FrameCount.
      if (lastInput.Index != total - 1)
      {
        for (int i = lastInput.Index + 1; i < total; i++)
        {
          _frames.Add(new RecordingFrame(lastInput));
        }
      }

      // Load GameObject
      localStream = new MemoryStream();
      count = readBinaryReader.ReadInt32();
      localBuff = readBinaryReader.ReadBytes(count);
      localStream.Write(localBuff, 0, localBuff.Length);
      localStream.Position = 0;
      _gameObjectListDiff.LoadDiffList(localStream);

      // Only frame 0 gets its object list here. Later frames are filled by
      // CreateNextFrameGameGameObject.
      this.FrameAt(0).GameObjectInfos = _gameObjectListDiff.InfoFrames[0];

      // Load Frame data from the beginning.
      _memoryStream = new MemoryStream();
      count = readBinaryReader.ReadInt32();
      localBuff = readBinaryReader.ReadBytes(count);
      _memoryStream.Write(localBuff, 0, localBuff.Length);
      _memoryStream.Position = 0;

      // Add frame recording
      _binaryReader = new BinaryReader(_memoryStream);

      return true;
    }

    /// <summary>
    /// Clears the references to the frames, the object and input change lists, the header and the
    /// starting snapshot. The player weapon list and the streams keep their references.
    /// </summary>
    public void Dispose()
    {
      _frames = null;
      _gameObjectListDiff = null;
      _inputFrameListDiff = null;
      _recordInfo = null;
      _startingInfos = null;
    }
  }
}
