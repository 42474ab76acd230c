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
        [Fact]
        public void SwitchesAreReadWhateverTheirDashesAndCase()
        {
            ParamFlag flags = ParamManager.ParseParams(new[] { "--windowed", "ForceDraw", "-nosound", "-windowed" });

            Assert.Equal(ParamFlag.Windowed | ParamFlag.ForceDraw | ParamFlag.NoSound, flags);
            Assert.True(SettingsSaveGame.ForceStartWindowed);
            Assert.Equal(ParamFlag.None, ParamManager.GetParamFlag("-fullscreen"));
        }

        [Fact]
        public void OptionsNeedTheirExactKeyAndOneEqualsSign()
        {
            DiscordManager.DisableDiscord = false;
            Assert.True(ParamManager.ParseOptions("-Discord=Off"));
            Assert.True(DiscordManager.DisableDiscord);
            Assert.True(ParamManager.ParseOptions("Discord=On"));
            Assert.False(DiscordManager.DisableDiscord);

            Assert.False(ParamManager.ParseOptions("discord=Off"));
            Assert.False(ParamManager.ParseOptions("Discord=Off=On"));
            Assert.False(DiscordManager.DisableDiscord);
        }

        [Fact]
        public void ScaleIsTakenOnlyWhenPositive()
        {
            float before = Renderer.ForcedScale;
            ParamManager.ParseParams(new[] { "-scale=0" });
            Assert.Equal(before, Renderer.ForcedScale);
            ParamManager.ParseParams(new[] { "-scale=3" });
            Assert.Equal(3f, Renderer.ForcedScale);
            Renderer.ForcedScale = before;
        }
    }
}
