using Paris;
using Paris.Engine.System.Networking;
using Paris.Engine.Graphics;
using Paris.Game;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class ParamManagerTests
    {
        /// <summary>
        /// The command line as Program reads it: switches whatever their dashes and case, options with their exact key
        /// and one equals sign, and a scale only when positive.
        /// </summary>
        [Fact]
        public void SwitchesOptionsAndScaleAreReadFromTheCommandLine()
        {
            float scale = Renderer.ForcedScale;
            DiscordManager.DisableDiscord = false;
            ParamFlag flags = ParamManager.ParseParams(new[] { "--windowed", "ForceDraw", "-nosound", "-windowed", "-fullscreen",
                "-Discord=Off", "discord=On", "Discord=On=Off", "-scale=3", "-scale=0" });

            Assert.Equal(ParamFlag.Windowed | ParamFlag.ForceDraw | ParamFlag.NoSound, flags);
            Assert.True(SettingsSaveGame.ForceStartWindowed);
            Assert.True(DiscordManager.DisableDiscord);
            Assert.Equal(3f, Renderer.ForcedScale);
            Renderer.ForcedScale = scale;
            DiscordManager.DisableDiscord = false;
        }
    }
}
