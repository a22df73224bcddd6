/*
 * Drives the Main scene through the Game test harness and checks what players see at startup. It
 * checks the album contents loaded from the configs, the stats computed from a saved user file,
 * the fallback when that file cannot be read, and the return path from a mini-game. Each test
 * calls Game.Start first, optionally with save-file text, and then waits a second so pages and
 * albums finish preparing before anything is read.
 */
using System.Linq;
using Syvelix.ObviZo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObviZo.Tests
{
    public class StartTests
    {
        // The page's animation has entered and its PageOptimizer has turned its Images and Texts on.
        internal static void Shown(string page)
        {
            // Only state 0 of layer 0 is checked, so a page still mid-transition fails this
            // assertion.
            Assert.True(Game.Get<Animator>(page).GetCurrentAnimatorStateInfo(0).IsName("PageShown"));
            Assert.True(Game.Get<Image>(page).enabled && Game.Get<Text>(page + "/Title").enabled);
        }

        [Fact]
        public void MainLoadsTheAlbumsOfTheConfigs()
        {
            Game.Start();
            Game.Do("wait 1");
            // Builds sticker_01 to sticker_28; the "00" format pads single digits, so 5 becomes
            // "05".
            string[] stickers = Enumerable.Range(1, 28).Select(i => "sticker_" + i.ToString("00")).ToArray();
            string[] gogos = Enumerable.Range(1, 6).Select(i => "gogo_0" + i).ToArray();
            // Dictionary key order is not fixed, so the keys are sorted to compare against the
            // ordered list.
            Assert.Equal(stickers, Game.Get<AlbumView>("Canvas/StickerAlbum").AlbumImages.Keys.OrderBy(k => k));
            Assert.Equal(gogos, Game.Get<AlbumView>("Canvas/GogoAlbum").AlbumImages.Keys.OrderBy(k => k));
            Assert.Equal(gogos, Game.Get<AlbumView>("Canvas/MeetTheGogos").AlbumImages.Keys.OrderBy(k => k));
            // With no save, nothing is owned, so owned, repeated and percent all read 0 out of 28.
            Assert.Equal(new[] { "0", "28", "0", "0" }, new[] { "MyItems", "Total", "Repeated", "ProgressLabel" }.Select(s => Game.Text("Canvas/StickerAlbum/" + s)));
            Assert.Contains("Paging prepared. Num of Pages: 3", Game.Log.ToString());
            Assert.Contains("Flurry: session", Game.Log.ToString());
            // Hidden pages keep their Texts disabled until shown, so the Games title stays off at
            // startup.
            Assert.False(Game.Get<Text>("Canvas/Games/Title").enabled);
            Assert.StartsWith("FPS:", Game.Text("Canvas/FPS"));
            // Substring(4) drops the "FPS:" prefix, so "FPS:30.0" parses to 30.0, which must fall
            // within 29.9 to 30.1.
            Assert.InRange(float.Parse(Game.Text("Canvas/FPS").Substring(4)), 29.9f, 30.1f);
            Game.NoErrors();
        }

        [Fact]
        public void SavedCountersShowInTheStats()
        {
            Game.Start("{\"hasInstalledOnKiwi\":false,\"stickerCounters\":{\"sticker_01\":2,\"sticker_05\":1,\"sticker_28\":3},\"gogoCounters\":{\"gogo_02\":1}}");
            Game.Do("wait 1");
            // Three stickers are owned and two of them have a count above 1. 3 of 28 is about 10.7
            // percent, which shows as 10.
            Assert.Equal(new[] { "3", "28", "2", "10" }, new[] { "MyItems", "Total", "Repeated", "ProgressLabel" }.Select(s => Game.Text("Canvas/StickerAlbum/" + s)));
            Assert.Equal("PercentBar_10", Game.Get<Image>("Canvas/StickerAlbum/ProgressBar").sprite.name);
            Assert.Equal("x2", Game.Text("Canvas/StickerAlbum/Scroll/Content/SinglePortrait(Clone)/Counter/Label"));
            // One of six gogos gives about 16.7 percent, shown as 16.
            Assert.Equal(new[] { "1", "6", "0", "16" }, new[] { "MyItems", "Total", "Repeated", "ProgressLabel" }.Select(s => Game.Text("Canvas/GogoAlbum/" + s)));
            Game.NoErrors();
        }

        // One bad entry, a missing map or a file that is no JSON: the counters start empty.
        [Theory]
        [InlineData("{\"hasInstalledOnKiwi\":false,\"stickerCounters\":{\"sticker_01\":2,\"sticker_02\":\"x\"},\"gogoCounters\":{}}")]
        [InlineData("{\"hasInstalledOnKiwi\":false,\"stickerCounters\":{\"sticker_01\":2}}")]
        [InlineData("{\"hasInstalledOnKiwi\":false,\"stickerCounters\":{\"sticker_01\":9999999999},\"gogoCounters\":{}}")]
        [InlineData("sticker_01=2")]
        public void BadUserSaveGivesEmptyCounters(string save)
        {
            // The cases are a non-number count, a missing gogo map, a count past the int range and
            // text that is not JSON.
            Game.Start(save);
            Game.Do("wait 1");
            Assert.Equal("0", Game.Text("Canvas/StickerAlbum/MyItems"));
            Assert.Equal("x0", Game.Text("Canvas/StickerAlbum/Scroll/Content/SinglePortrait(Clone)/Counter/Label"));
            Assert.Contains("Error: [UserData] Exception loading from file", Game.Log.ToString());
            // Startup still reaches the newsstand after the load error is logged.
            Assert.True(Game.Active("Canvas/Newsstand/AlbumButton"));
        }

        [Fact]
        public void BackFromAGameTheGamesPageShows()
        {
            Game.Start();
            // This static flag must be set before the level loads, because the scene reads it
            // while starting.
            NewsstandController.returningFromGame = true;
            Application.LoadLevel("Main");
            Game.Do("wait 1");
            Shown("Canvas/Games");
            Assert.True(Game.Get<Image>("Canvas/Games/ConnectGameButton").enabled);
            // The flag is cleared after use, so a later load of Main opens on the default page
            // again.
            Assert.False(NewsstandController.returningFromGame);
            Assert.False(Game.Get<Text>("Canvas/StickerAlbum/Title").enabled);
            Game.NoErrors();
        }
    }
}
