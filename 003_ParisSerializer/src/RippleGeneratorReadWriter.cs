/*
 * Serializes RippleGenerator objects after the GameObject2dReadWriter base data, in two
 * scope-gated blocks. Width, an int, is stored only under CONSTRUCT or INSTANCE; the splash and
 * wave settings follow under CONSTRUCT or RUNTIME, mixing floats, a path string, two animation IDs
 * saved through BinaryContentManager.Singleton, a Vector3 split into three floats and a closing
 * int WaveSpacing. Read and Write must list the same fields in the same order with the same
 * widths, or every later value is misread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Effects;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
    public class RippleGeneratorReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.RippleGenerator";
        }

        public override int VERSION
        {
            get { return -1440208481; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new RippleGenerator();
            }

            base.Read(reader, ref obj);

            RippleGenerator ripplegenerator = (RippleGenerator)obj;

            // INSTANCE streams carry Width but none of the settings below, RUNTIME streams the
            // reverse, and CONSTRUCT carries both, Width first.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.INSTANCE)
            {
                ripplegenerator.Width = reader.ReadInt32();
            }

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                ripplegenerator.AdjacentWaveTolerance = reader.ReadSingle();

                ripplegenerator.Damping = reader.ReadSingle();

                ripplegenerator.LargeSplashCooldown = reader.ReadSingle();

                ripplegenerator.LargeSplashHeightRequirement = reader.ReadSingle();

                ripplegenerator.SmallSplashCooldown = reader.ReadSingle();

                ripplegenerator.SmallSplashHeightRequirement = reader.ReadSingle();

                // A null SplashEffectPath was saved as an empty string, so this reads back "" in
                // that case.
                ripplegenerator.SplashEffectPath = reader.ReadString();

                ripplegenerator.SplashInitialIntensity = reader.ReadSingle();

                // The large animation comes before the small one here and in Write; the content
                // manager returns an object that is cast to AnimationID.
                ripplegenerator.SplashLargeAnim = (AnimationID)BinaryContentManager.Singleton.Read(reader);

                ripplegenerator.SplashSmallAnim = (AnimationID)BinaryContentManager.Singleton.Read(reader);

                // The Vector3 is stored as three floats, X then Y then Z; an offset of (0, -8, 0),
                // for example, is twelve bytes read into these locals and rebuilt below.
                float spawnOffsetx = reader.ReadSingle();
                float spawnOffsety = reader.ReadSingle();
                float spawnOffsetz = reader.ReadSingle();
                ripplegenerator.SplashSpawnOffset = new Vector3(spawnOffsetx, spawnOffsety, spawnOffsetz);

                // Read as a four-byte int, the last field of the block.
                ripplegenerator.WaveSpacing = reader.ReadInt32();

            }

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            RippleGenerator ripplegenerator = (RippleGenerator)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.INSTANCE)
            {
                // Written without a cast, so the overload follows Width's declared type, which has
                // to stay a four-byte int to match ReadInt32.
                writer.Write(ripplegenerator.Width);
            }

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                writer.Write((Single)ripplegenerator.AdjacentWaveTolerance);

                writer.Write((Single)ripplegenerator.Damping);

                writer.Write((Single)ripplegenerator.LargeSplashCooldown);

                writer.Write((Single)ripplegenerator.LargeSplashHeightRequirement);

                writer.Write((Single)ripplegenerator.SmallSplashCooldown);

                writer.Write((Single)ripplegenerator.SmallSplashHeightRequirement);

                writer.Write(ripplegenerator.SplashEffectPath == null ? "" : ripplegenerator.SplashEffectPath);

                writer.Write((Single)ripplegenerator.SplashInitialIntensity);

                BinaryContentManager.Singleton.Save(writer, ripplegenerator.SplashLargeAnim, null);

                BinaryContentManager.Singleton.Save(writer, ripplegenerator.SplashSmallAnim, null);

                // Each component is a float, giving three four-byte values in the order Read
                // rebuilds them.
                writer.Write(ripplegenerator.SplashSpawnOffset.X);
                writer.Write(ripplegenerator.SplashSpawnOffset.Y);
                writer.Write(ripplegenerator.SplashSpawnOffset.Z);

                writer.Write(ripplegenerator.WaveSpacing);

            }

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(RippleGeneratorReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
