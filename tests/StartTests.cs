using Xunit;

namespace ObviZo.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainLoadsWithNewUserData()
        {
            Game.Start();
            Assert.Equal("28", Game.Text("Canvas/StickerAlbum/Total"));
            Game.NoErrors();
        }
    }
}
