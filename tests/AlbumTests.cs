/*
 * Runs the game through Game.Start and scripted Game.Do steps (tap, wait, scroll, key), then reads
 * the scene through Game.Get, Game.Text, Game.Log and the saved file. The tests cover four things:
 * which album images are loaded, evicted or moved between parents as the view scrolls; the image
 * budget and purge logging; how plus and minus counters are shown, saved and restored after a
 * restart; and how ImageDatabase turns config groups into layouts. Each test begins with a fresh
 * Game.Start, and Game.Start(saveText) restarts from a given save. The helpers Loaded and Stats
 * turn scene state into values that are easy to compare.
 */
using System.IO;
using System.Linq;
using Syvelix.ObviZo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObviZo.Tests
{
    public class AlbumTests
    {
        /// <summary>
        /// Path of the first sticker item in the album's content. It ends in a slash so that child
        /// names such as "Plus" or "Counter/Label" can be appended directly.
        /// </summary>
        const string Item = "Canvas/StickerAlbum/Scroll/Content/SinglePortrait(Clone)/";

        /// <summary>
        /// An image counts as loaded when the sprite it shows carries its own file name; an evicted
        /// image shows a sprite named "Unloaded".
        /// </summary>
        static bool Loaded(ManagedImage m)
        {
            return m.TheImage.sprite.name == m.ImageFileName;
        }

        /// <summary>
        /// Returns the MyItems, Repeated and ProgressLabel texts followed by the progress bar
        /// sprite name, for example {"1","0","3","PercentBar_3"} after one sticker is owned.
        /// </summary>
        static string[] Stats(string album)
        {
            string bar = Game.Get<Image>("Canvas/" + album + "/ProgressBar").sprite.name;
            return new[] { "MyItems", "Repeated", "ProgressLabel" }.Select(s => Game.Text("Canvas/" + album + "/" + s)).Append(bar).ToArray();
        }

        [Fact]
        public void ScrollingLoadsNearImagesEvictsFarOnesAndSwapsPages()
        {
            Game.Start();
            Game.Do("tap Canvas/Newsstand/AlbumButton", "wait 1");
            StartTests.Shown("Canvas/StickerAlbum");
            // The first two section headers sit just above the first stickers of their sections (the 1st and the 7th).
            float[] y = new[] { "SectionHeader(Clone)", "SinglePortrait(Clone)", "SectionHeader(Clone)[1]", "SinglePortrait(Clone)[6]" }
                .Select(p => Game.Get<Transform>("Canvas/StickerAlbum/Scroll/Content/" + p).position.y).ToArray();
            // A gap of 240 to 300 world units between header and sticker means the header sits
            // just above its section rather than overlapping it or floating away from it.
            Assert.InRange(y[0] - y[1], 240, 300);
            Assert.InRange(y[2] - y[3], 240, 300);
            AlbumView view = Game.Get<AlbumView>("Canvas/StickerAlbum");
            // sticker_01 and sticker_28 sit at opposite ends of the album, so scrolling moves one
            // close to view and the other away from it.
            ManagedImage first = view.AlbumImages["sticker_01"], last = view.AlbumImages["sticker_28"];
            Assert.True(first.IsCloseToRendering && Loaded(first) && first.TheImage.enabled);
            // At the start the far item's great-grandparent is the paging area, not the scrollable
            // content.
            Assert.Equal(view._pagingArea, last.transform.parent.parent.parent);
            // Scrolls through the middle and a quarter to 0, the end away from sticker_01. The
            // waits give the image manager frames to load, evict and reparent.
            Game.Do("scroll Canvas/StickerAlbum/Scroll 0.5", "wait 2", "scroll Canvas/StickerAlbum/Scroll 0.25", "wait 2", "scroll Canvas/StickerAlbum/Scroll 0", "wait 3");
            Assert.False(first.IsCloseToRendering);
            Assert.Equal("Unloaded", first.TheImage.sprite.name);
            // The two items have swapped parents: the now-far sticker_01 sits under the paging
            // area and the now-near sticker_28 sits under the scrollable content.
            Assert.Equal(view._pagingArea, first.transform.parent.parent.parent);
            Assert.Equal(view._scrollableContent, last.transform.parent.parent.parent);
            ManagedImage[] near = view.AlbumImages.Values.Where(m => m.IsCloseToRendering).ToArray();
            // Range(22, 7) gives sticker_22 to sticker_28, exactly the seven near images. The
            // ordinal sort puts them in numeric order because every number has two digits.
            Assert.Equal(Enumerable.Range(22, 7).Select(i => "sticker_" + i), near.Select(m => m.ImageFileName).OrderBy(f => f));
            Assert.All(near, m => Assert.True(Loaded(m)));
            // This log line shows that evicting sticker_01 and the other far images ran a manual
            // cleanup.
            Assert.Contains("[ImageManager] Manually cleaning up removed images", Game.Log.ToString());
            Game.NoErrors();
        }

        // With a budget below the near images, near ones are evicted too, and every second eviction purges.
        [Fact]
        public void FullBudgetOfNearImagesEvictsAndPurgesAtTheLimit()
        {
            Game.Start();
            // Per the comment above the test, a budget of 4 with a purge on every second eviction.
            Game.Get<ImageManager>("Canvas/StickerAlbum").Config(4, 2);
            Game.Do("wait 2");
            ManagedImage[] images = Game.Get<AlbumView>("Canvas/StickerAlbum").AlbumImages.Values.ToArray();
            // Six images are near but only four are loaded, so the budget caps loaded images even
            // among the near ones.
            Assert.Equal(6, images.Count(m => m.IsCloseToRendering));
            Assert.Equal(4, images.Count(Loaded));
            Assert.Contains("[ImageManager] Limit to purge reached. Releasing images", Game.Log.ToString());
            // A budget lowered below the images already kept still evicts: their count grows no more.
            Game.Get<ImageManager>("Canvas/StickerAlbum").Config(2, 2);
            Game.Do("tap Canvas/Newsstand/AlbumButton", "wait 1", "scroll Canvas/StickerAlbum/Scroll 0.5", "wait 2");
            // images still holds the objects gathered before the second Config, so the count stays
            // at 4 after scrolling to the middle rather than rising.
            Assert.Equal(4, images.Count(Loaded));
        }

        [Fact]
        public void GogoPagesShowNamesAndIcons()
        {
            Game.Start();
            Game.Do("tap Canvas/Newsstand/MyGogosButton", "wait 1");
            StartTests.Shown("Canvas/GogoAlbum");
            // Every gogo item must show its name and title, and the name must match the one
            // AppInfo gives for that image file.
            foreach (CollectionItem item in Game.Get<Transform>("Canvas/GogoAlbum/Scroll/Content").GetComponentsInChildren<CollectionItem>())
            {
                Assert.True(item._name.enabled && item._title.activeSelf);
                Assert.Equal(AppInfo.Instance.FindGogo(item.ImageFileName)._name, item._name.text);
            }
            Assert.Equal("Faísca", Game.Text("Canvas/GogoAlbum/Scroll/Content/SinglePortrait(Clone)/Title/Name"));
            Game.Do("tap Canvas/GogoAlbum/Scroll/Content/SinglePortrait(Clone)/Plus", "wait 0.1");
            // One gogo is now owned and none is repeated.
            Assert.Equal(new[] { "1", "0", "16", "PercentBar_16" }, Stats("GogoAlbum"));
            // The save keeps gogo counts apart from sticker counts; the sticker map stays empty.
            Assert.Contains("\"stickerCounters\":{},\"gogoCounters\":{\"gogo_01\":1}", File.ReadAllText(Path.Combine(Game.Data, "user.save")));
            Game.Do("tap Canvas/GogoAlbum/Back", "wait 1", "tap Canvas/Newsstand/MeetTheGogosButton", "wait 1");
            StartTests.Shown("Canvas/MeetTheGogos");
            // Every image on the MeetTheGogos page is loaded and enabled once the page is open.
            Assert.All(Game.Get<AlbumView>("Canvas/MeetTheGogos").AlbumImages.Values, m => Assert.True(Loaded(m) && m.TheImage.enabled));
            Game.NoErrors();
        }

        [Fact]
        public void PlusAndMinusCountSaveAndLastAfterARestart()
        {
            Game.Start();
            string save = Path.Combine(Game.Data, "user.save");
            // Plus, Plus, Minus leaves a count of 1.
            Game.Do("tap Canvas/Newsstand/AlbumButton", "wait 1", "tap " + Item + "Plus", "tap " + Item + "Plus", "tap " + Item + "Minus", "wait 0.1");
            Assert.Equal("x1", Game.Text(Item + "Counter/Label"));
            Assert.Equal(new[] { "1", "0", "3", "PercentBar_3" }, Stats("StickerAlbum"));
            Assert.Contains("\"sticker_01\":1", File.ReadAllText(save));
            Game.Do(Enumerable.Repeat("tap " + Item + "Plus", 10).ToArray());
            // Eleven plus taps in all, yet the label reads x9; the ten minus taps below then reach
            // x0. So the count stops at 9 and does not drop below 0.
            Assert.Equal("x9", Game.Text(Item + "Counter/Label"));
            // Restarts from the text saved so far, so the counts below come only from the save.
            Game.Start(File.ReadAllText(save));
            Game.Do("tap Canvas/Newsstand/AlbumButton", "wait 1");
            Assert.Equal("x9", Game.Text(Item + "Counter/Label"));
            // With a count of 9 the sticker now shows as repeated.
            Assert.Equal(new[] { "1", "1", "3", "PercentBar_3" }, Stats("StickerAlbum"));
            // An owned sticker is drawn at full colour.
            Assert.Equal(Color.white, Game.Get<Image>(Item + "ImageRect/StickerAlbumImage(Clone)").color);
            Game.Do(Enumerable.Repeat("tap " + Item + "Minus", 10).ToArray());
            Assert.Equal("x0", Game.Text(Item + "Counter/Label"));
            // At a count of zero the sticker image fades to an alpha of 0.3.
            Assert.Equal(0.3f, Game.Get<Image>(Item + "ImageRect/StickerAlbumImage(Clone)").color.a, 3);
            Assert.Equal(new[] { "0", "0", "0", "PercentBar_0" }, Stats("StickerAlbum"));
            // A count that drops back to zero is removed from the save, leaving the map empty.
            Assert.Contains("\"stickerCounters\":{}", File.ReadAllText(Path.Combine(Game.Data, "user.save")));
            Game.NoErrors();
        }

        // Groups come in a fixed order, each slot from the index in its group; a group that does not split is dropped.
        [Fact]
        public void ConfigGroupsGetTheirLayoutsAndAGroupThatDoesNotSplitIsDropped()
        {
            Game.Start();
            ImageDatabase db = new GameObject("Test").AddComponent<ImageDatabase>();
            // Nineteen quoted names, "i0" to "i18".
            string[] n = Enumerable.Range(0, 19).Select(i => "\"i" + i + "\"").ToArray();
            // Builds a hex group of 6 (i0–i5), a quad group of 8 (i6–i13), a tripple group of 4
            // (i14–i17) and a landscape-doubles group of 1 (i18).
            db._stickersConfig = new TextAsset("{\"puzzleHexPortrait\":[" + string.Join(",", n.Take(6)) + "],\"puzzleQuadPortrait\":[" + string.Join(",", n.Skip(6).Take(8))
                + "],\"puzzleTripplePortrait\":[" + string.Join(",", n.Skip(14).Take(4)) + "],\"puzzleLandscapeDoubles\":[\"i18\"]}");
            // Gogos and gogo icons share one config.
            db._gogosConfig = db._gogoIconsConfig = new TextAsset("{\"puzzlePortraitDoubles\":[\"a\",\"b\"],\"singlePortraitA\":[\"c\"]}");
            db.Init();
            string L = "LeftPortraitDouble", R = "RightPortraitDouble", BR = "BottomRightQuadPortrait", BL = "BottomLeftQuadPortrait";
            // The quad group comes first and repeats L,R,BR,BL twice over its 8 images, then the
            // hex group adds L,R,R,BR,BL,L over its 6. The 4 tripple images and the 1 landscape
            // image do not split into groups of 3 and 2, so both groups are dropped.
            Assert.Equal(new[] { L, R, BR, BL, L, R, BR, BL, L, R, R, BR, BL, L }, db.Stickers.Select(c => c.layout.ToString()));
            Assert.Equal(Enumerable.Range(6, 8).Concat(Enumerable.Range(0, 6)).Select(i => "i" + i), db.Stickers.Select(c => c.file));
            // For gogos the single portrait comes before the doubles, even though the config lists
            // the doubles first.
            Assert.Equal(new[] { "c:SinglePortrait", "a:LeftPortraitDouble", "b:RightPortraitDouble" }, db.Gogos.Select(c => c.file + ":" + c.layout));
            Assert.Contains("Error: [ImageDatabase] Invalid image count. Image count was:4. Group count:3", Game.Log.ToString());
            Assert.Contains("Error: [ImageDatabase] Invalid image count. Image count was:1. Group count:2", Game.Log.ToString());
        }
    }
}
