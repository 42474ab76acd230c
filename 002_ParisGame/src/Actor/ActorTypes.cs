/*
 * Declares shared actor enums and contracts: boss intro modes and boss state queries, heal
 * sources, player stats and types, a recorder hook for animated actors, orbit tuning values, and
 * three interfaces that link a segmented enemy's root to its child segments. Nothing here holds
 * state; implementers supply every member.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Combat;
using Paris.Engine;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Actor
{
    public enum BossIntroTypes
    {
        Warning = 0,
        WarningManualEnd = 1,
        NoWarning = 2,
        NoWarningPlayerFree = 3,
        NoWarningManualEnd = 4,
    }

    public enum HealType
    {
        ChargingStation = 0,
        Absorb = 1,
        /// <summary>
        /// Count equals the number of heal types before it (2), so it marks the end of the valid
        /// range rather than a heal source.
        /// </summary>
        Count = 2,
    }

    public interface IAnimatedRecordable
    {
        string RecordableActorTemplate { get; }
        void WriteRecorder(BinaryWriter writer);
    }

    public interface IBoss : IGameObject, IHealthStat
    {
        LocID BossName { get; }
        BossIntroTypes BossIntroType { get; }
        bool IsHUDVisible { get; }
        bool IsDead { get; }
        bool IsDeathComplete { get; }
        bool IsEndOfStageBoss { get; }
    }

    public interface IOrbitProvider
    {
        Vector3 Position { get; }
        float CurrentOrbitRadius { get; }
        int OrbitDirection { get; }
        float OrbitRotationMaxSpeed { get; }
        float OrbitRotationAccel { get; }
        float OrbitGrowthMaxSpeed { get; }
        float OrbitGrowthAccel { get; }
        float OrbitDistanceThreshold { get; }
        float OrbitTargetInterpolateMaxSpeed { get; }
        float OrbitTargetInterpolateAccel { get; }
    }

    /// <summary>
    /// A child is attached with SetupSegment, which gives it its root and its index, and detached
    /// with ClearSegment; it then reports both through SegmentOwner and SegmentIndex.
    /// </summary>
    public interface ISegmentedEnemyChild : ISegmentedEnemyNode, IGameObject
    {
        void ClearSegment();
        void SetupSegment(ISegmentedEnemyRoot owner, int segmentIndex);
    }

    public interface ISegmentedEnemyNode : IGameObject
    {
        Enemy Enemy { get; }
        ISegmentedEnemyRoot SegmentOwner { get; }
        int SegmentIndex { get; }
    }

    public interface ISegmentedEnemyRoot : ISegmentedEnemyNode, IGameObject
    {
        List<ISegmentedEnemyNode> SegmentNodes { get; }
        void ClearSegmentNodes();
        void SetupSegmentNodes();
    }

    public enum PlayerStat
    {
        AttackDamageFactor = 0,
        DefenseDamageFactor = 1,
        DurabilityLossFactor = 2,
        EnergyModPerSec = 3,
        DeflectProjectiles = 4,
        Wings = 5,
        Beam = 6,
        MindControl = 7,
        Slowdown = 8,
        /// <summary>
        /// MAX is 9, the number of stats declared before it.
        /// </summary>
        MAX = 9,
    }

    public enum PlayerType
    {
        None = 0,
        Squire = 1,
        Paladin = 2,
        /// <summary>
        /// Count is 3 and includes None, so it is one more than the number of playable types.
        /// </summary>
        Count = 3,
    }
}
