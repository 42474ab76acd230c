/*
 * Serializes MicBoss's boss-specific tuning after the enemy-boss base class has written its own
 * data. Every field sits in one block, present only when SerializingScope is All or Edit. The
 * block covers sounds, burst-attack timings, chase movement, detection zones, summon zones and a
 * trail render priority. Composite XNA values are flattened into primitives: each Vector2 as two
 * floats, the Vector3 as three, and each Rectangle as four 32-bit integers. Read rebuilds them
 * from locals in exactly the component order Write emits, so adding or moving a field needs the
 * same edit in both methods.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class MicBossReadWriter : EnemyBossReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.MicBoss";
        }

        public override int VERSION
        {
            get { return 864152485; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new MicBoss is made when none is supplied, so the base data and the fields below
            // go into the same object.
            if (obj == null)
                obj = new Paris.Game.Actor.MicBoss();

			base.Read(reader, ref obj);

            Paris.Game.Actor.MicBoss thisObj = (Paris.Game.Actor.MicBoss)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				thisObj.BurstAnticSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				thisObj.BurstAttackCooldown = reader.ReadSingle();
				// Damage is an integer, so it takes four bytes through ReadInt32, not a float like
				// the timings around it.
				thisObj.BurstAttackDamage = reader.ReadInt32();
				thisObj.BurstAttackDuration = reader.ReadSingle();
				thisObj.BurstAttackPushback = reader.ReadSingle();
				thisObj.BurstAttackStartTime = reader.ReadSingle();
                // The components are read into locals and the Vector2 is built afterwards, with X
                // before Y exactly as written.
                float BurstChaseSpeedX = reader.ReadSingle();
                float BurstChaseSpeedY = reader.ReadSingle();
				thisObj.BurstChaseSpeed = new Vector2(BurstChaseSpeedX, BurstChaseSpeedY);
                // A Rectangle is read as X, Y, Width, Height; for example 10, 20, 100, 50 gives a
                // zone spanning (10,20) to (110,70).
                int BurstDetectionZoneX = reader.ReadInt32();
                int BurstDetectionZoneY = reader.ReadInt32();
                int BurstDetectionZoneWidth = reader.ReadInt32();
                int BurstDetectionZoneHeight = reader.ReadInt32();
				thisObj.BurstDetectionZone = new Rectangle(BurstDetectionZoneX, BurstDetectionZoneY, BurstDetectionZoneWidth, BurstDetectionZoneHeight);
				thisObj.BurstSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                float ChaseAccelX = reader.ReadSingle();
                float ChaseAccelY = reader.ReadSingle();
				thisObj.ChaseAccel = new Vector2(ChaseAccelX, ChaseAccelY);
                float ChaseSpeedX = reader.ReadSingle();
                float ChaseSpeedY = reader.ReadSingle();
				thisObj.ChaseSpeed = new Vector2(ChaseSpeedX, ChaseSpeedY);
                int IntroDetectionZoneX = reader.ReadInt32();
                int IntroDetectionZoneY = reader.ReadInt32();
                int IntroDetectionZoneWidth = reader.ReadInt32();
                int IntroDetectionZoneHeight = reader.ReadInt32();
				thisObj.IntroDetectionZone = new Rectangle(IntroDetectionZoneX, IntroDetectionZoneY, IntroDetectionZoneWidth, IntroDetectionZoneHeight);
                // IntroMoveOffset is the only three-component value in the block, read as X, Y, Z.
                float IntroMoveOffsetX = reader.ReadSingle();
                float IntroMoveOffsetY = reader.ReadSingle();
                float IntroMoveOffsetZ = reader.ReadSingle();
				thisObj.IntroMoveOffset = new Vector3(IntroMoveOffsetX, IntroMoveOffsetY, IntroMoveOffsetZ);
				thisObj.ShootSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				thisObj.SummonInterval = reader.ReadSingle();
                // The three summon zones follow in bird, spider, wolf order, each taking sixteen
                // bytes as four integers.
                int SummonZoneBirdX = reader.ReadInt32();
                int SummonZoneBirdY = reader.ReadInt32();
                int SummonZoneBirdWidth = reader.ReadInt32();
                int SummonZoneBirdHeight = reader.ReadInt32();
				thisObj.SummonZoneBird = new Rectangle(SummonZoneBirdX, SummonZoneBirdY, SummonZoneBirdWidth, SummonZoneBirdHeight);
                int SummonZoneSpiderX = reader.ReadInt32();
                int SummonZoneSpiderY = reader.ReadInt32();
                int SummonZoneSpiderWidth = reader.ReadInt32();
                int SummonZoneSpiderHeight = reader.ReadInt32();
				thisObj.SummonZoneSpider = new Rectangle(SummonZoneSpiderX, SummonZoneSpiderY, SummonZoneSpiderWidth, SummonZoneSpiderHeight);
                int SummonZoneWolfX = reader.ReadInt32();
                int SummonZoneWolfY = reader.ReadInt32();
                int SummonZoneWolfWidth = reader.ReadInt32();
                int SummonZoneWolfHeight = reader.ReadInt32();
				thisObj.SummonZoneWolf = new Rectangle(SummonZoneWolfX, SummonZoneWolfY, SummonZoneWolfWidth, SummonZoneWolfHeight);
				// TrailPriority goes through the content manager like the sounds and is the last
				// value in the block.
				thisObj.TrailPriority = (Paris.Engine.Data.RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.MicBoss thisObj = (Paris.Game.Actor.MicBoss)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				BinaryContentManager.Singleton.Save(writer, thisObj.BurstAnticSound);
				writer.Write(thisObj.BurstAttackCooldown);
				writer.Write(thisObj.BurstAttackDamage);
				writer.Write(thisObj.BurstAttackDuration);
				writer.Write(thisObj.BurstAttackPushback);
				writer.Write(thisObj.BurstAttackStartTime);
				// Each composite is split into components in the same order that Read reassembles
				// them.
				writer.Write(thisObj.BurstChaseSpeed.X);
				writer.Write(thisObj.BurstChaseSpeed.Y);
				writer.Write(thisObj.BurstDetectionZone.X);
				writer.Write(thisObj.BurstDetectionZone.Y);
				writer.Write(thisObj.BurstDetectionZone.Width);
				writer.Write(thisObj.BurstDetectionZone.Height);
				BinaryContentManager.Singleton.Save(writer, thisObj.BurstSound);
				writer.Write(thisObj.ChaseAccel.X);
				writer.Write(thisObj.ChaseAccel.Y);
				writer.Write(thisObj.ChaseSpeed.X);
				writer.Write(thisObj.ChaseSpeed.Y);
				writer.Write(thisObj.IntroDetectionZone.X);
				writer.Write(thisObj.IntroDetectionZone.Y);
				writer.Write(thisObj.IntroDetectionZone.Width);
				writer.Write(thisObj.IntroDetectionZone.Height);
				writer.Write(thisObj.IntroMoveOffset.X);
				writer.Write(thisObj.IntroMoveOffset.Y);
				writer.Write(thisObj.IntroMoveOffset.Z);
				BinaryContentManager.Singleton.Save(writer, thisObj.ShootSound);
				writer.Write(thisObj.SummonInterval);
				// The summon zones are written in the bird, spider, wolf order that Read expects.
				writer.Write(thisObj.SummonZoneBird.X);
				writer.Write(thisObj.SummonZoneBird.Y);
				writer.Write(thisObj.SummonZoneBird.Width);
				writer.Write(thisObj.SummonZoneBird.Height);
				writer.Write(thisObj.SummonZoneSpider.X);
				writer.Write(thisObj.SummonZoneSpider.Y);
				writer.Write(thisObj.SummonZoneSpider.Width);
				writer.Write(thisObj.SummonZoneSpider.Height);
				writer.Write(thisObj.SummonZoneWolf.X);
				writer.Write(thisObj.SummonZoneWolf.Y);
				writer.Write(thisObj.SummonZoneWolf.Width);
				writer.Write(thisObj.SummonZoneWolf.Height);
				BinaryContentManager.Singleton.Save(writer, thisObj.TrailPriority);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            ret.Add(typeof(MicBossReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
