/*
 * Checks the escape key: it closes open pages one at a time, newest first, and quits only when no
 * page is left, including after the Main scene is reloaded while a page is open. A separate test
 * checks that starting the game records the push plugin's init call with the app's IDs. A page
 * counts as shown while its title Text is enabled.
 */
using Syvelix.ObviZo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObviZo.Tests
{
    public class BackKeyTests
    {
        static bool Shown(string page)
        {
            return Game.Get<Text>("Canvas/" + page + "/Title").enabled;
        }

        [Fact]
        public void EscapeClosesTopPageFirstThenQuits()
        {
            Game.Start();
            Game.Do("tap Canvas/Newsstand/HelpButton", "wait 1", "tap Canvas/Help/AboutButton", "wait 1");
            Assert.True(Shown("Help") && Shown("About"));
            // The About page's back button is transparent and cannot be tapped, so it can be
            // closed only with escape.
            Assert.Equal(0f, Game.Get<Image>("Canvas/About/BackButton").color.a);
            Assert.False(Game.Get<Button>("Canvas/About/BackButton").interactable);
            Game.Do("key escape", "wait 1");
            Assert.False(Shown("About"));
            Assert.True(Shown("Help"));
            Game.Do("key escape", "wait 1");
            Assert.False(Shown("Help"));
            Assert.False(Player.HasQuit);
            Game.Do("key escape");
            Assert.True(Player.HasQuit);
            Game.NoErrors();
        }

        [Fact]
        public void EscapeQuitsAfterMainReloadsWithAPageShown()
        {
            Game.Start();
            Game.Do("tap Canvas/Newsstand/HelpButton", "wait 1");
            // Reloads Main while Help is open; a single escape must then quit, so the reload
            // leaves no page open.
            Player.LoadScene("Main");
            Game.Do("wait 1", "key escape");
            Assert.True(Player.HasQuit);
        }
    }

    public class PushSetUpTests
    {
        [Fact]
        public void HermesIsInitialisedAtStart()
        {
            // Clears calls recorded by earlier tests so that the check below sees only calls made
            // by this start.
            AndroidJavaObject.Calls.Clear();
            Game.Start();
            Assert.Contains("com.syvelix.gogosmania.HermesPlugin.initHermes(com.unity3d.player.UnityPlayer.currentActivity, "
                + AppInfo.HermesID + ", " + AppInfo.SenderID + ")", AndroidJavaObject.Calls);
        }
    }
}
