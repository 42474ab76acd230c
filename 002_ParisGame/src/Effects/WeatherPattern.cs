/*
 * Describes how one kind of weather behaves and keeps a static table with one entry per weather
 * type. WeatherFX and WeatherParticle read that table by casting WeatherTypes to int.
 */
using Microsoft.Xna.Framework;

namespace Paris.Game.Effects
{
    public class WeatherPattern
    {
        public string AnimationSet { get; set; }
        /// <summary>
        /// This is stored as a float though the constructor takes an int. The spawn loop in
        /// WeatherFX runs while its int counter is below this value.
        /// </summary>
        public float ParticlesPerSpawn { get; set; }
        public float SpawnInterval { get; set; }
        public float AppearDelayMin { get; set; }
        public float AppearDelayMax { get; set; }
        public Vector2 FallSpeed { get; set; }
        public float WaveIntensity { get; set; }
        public float WaveSpeedMin { get; set; }
        public float WaveSpeedMax { get; set; }

        /// <summary>
        /// Entries must stay in WeatherTypes order. The constructor takes the path, fall speed,
        /// particles per spawn, spawn interval, appear delay min and max, wave intensity, and wave
        /// speed min and max. Rain has zero wave intensity, so it falls straight, while snow sways
        /// by up to 10 units at 1 to 3 radians per second.
        /// </summary>
        public static readonly WeatherPattern[] PATTERNS = new WeatherPattern[]
        {
            // WeatherTypes.Rain
            new WeatherPattern("2d\\Animations\\FX\\Rain\\Rain", new Vector2(-150.0f,300.0f), 12, 0.10f, 0.02f, 0.08f, 0.0f, 0.0f, 0.0f),
            // WeatherTypes.Snow
            new WeatherPattern("2d\\Animations\\FX\\Snow\\Snow", new Vector2(-10.0f,50.0f), 1, 0.12f, 0.02f, 0.08f, 10.0f, 1.0f, 3.0f),
        };

        public WeatherPattern(string animationSet, Vector2 fallSpeed, int particlesPerSpawn, float spawnInterval, float appearDelayMin, float appearDelayMax, float waveIntensity, float waveSpeedMin, float waveSpeedMax)
        {
            AnimationSet = animationSet;
            FallSpeed = fallSpeed;
            ParticlesPerSpawn = particlesPerSpawn;
            SpawnInterval = spawnInterval;
            AppearDelayMin = appearDelayMin;
            AppearDelayMax = appearDelayMax;
            WaveIntensity = waveIntensity;
            WaveSpeedMin = waveSpeedMin;
            WaveSpeedMax = waveSpeedMax;
        }
    }
}
