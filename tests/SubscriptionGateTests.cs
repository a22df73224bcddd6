/*
 * Checks the subscription gate in front of the Meet the Gogos details and the three game buttons.
 * Each test first acts with no active subscription and expects the offer dialog. It then adds the
 * product id to the static Subscription.ActiveSubscriptions set and expects the gated content to
 * open. No store purchase is simulated, so adding the id is what flips the gate within the same
 * running scene.
 */
using System.Linq;
using Syvelix.ObviZo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObviZo.Tests
{
    public class SubscriptionGateTests
    {
        const string Offer = "Canvas/DialogBox/Subscribe", Paid = "com.talsatec.br.DranevioGogos.semanal.1";

        /// <summary>
        /// Unlike StartTests.Shown, only the animator state is checked here, not whether Images and
        /// Texts are enabled.
        /// </summary>
        static bool Shown(string page)
        {
            return Game.Get<Animator>(page).GetCurrentAnimatorStateInfo(0).IsName("PageShown");
        }

        [Fact]
        public void MeetTheGogosItemOffersSubscriptionUnpaidAndShowsDetailsPaid()
        {
            Game.Start();
            string item = "tap Canvas/MeetTheGogos/Scroll/Content/PanelItem(Clone)";
            Game.Do("tap Canvas/Newsstand/MeetTheGogosButton", "wait 1", item, "wait 1");
            Assert.True(Game.Active(Offer));
            Assert.Equal(StringDatabase.SubscriptionInfo, Game.Text(Offer + "/Info"));
            Assert.Equal("ASSINAR", Game.Text(Offer + "/SubscribeButton/Text"));
            Assert.False(Shown("Canvas/GogoDetails"));
            // This confirms the Configurations page is logged only after the subscribe tap, not
            // when the offer opens.
            Assert.DoesNotContain("Entry: Configurations", Game.Log.ToString());
            Game.Do("tap " + Offer + "/SubscribeButton", "wait 1");
            Assert.False(Game.Active("Canvas/DialogBox"));
            Assert.True(Shown("Canvas/Configurations"));
            Assert.Contains("Flurry: Entry: Configurations", Game.Log.ToString());

            // The id must match Paid exactly for the gate to treat the subscription as active.
            Subscription.ActiveSubscriptions.Add(Paid);
            Game.Do("tap Canvas/Configurations/Back", "wait 1", item, "wait 1");
            Assert.False(Game.Active("Canvas/DialogBox"));
            Assert.True(Shown("Canvas/GogoDetails"));
            string[] stats = { "Title", "Courage", "Humour", "TeamSpirit", "Friendship" };
            Assert.Equal(new[] { "Faísca", "8", "6", "7", "9" }, stats.Select(s => Game.Text("Canvas/GogoDetails/" + s)));
            Sprite portrait = Game.Get<Image>("Canvas/GogoDetails/Portrait").sprite;
            // Same checks identity, so the details page reuses the list item's sprite instead of
            // loading another copy.
            Assert.Same(Game.Get<Image>("Canvas/MeetTheGogos/Scroll/Content/PanelItem(Clone)/MeetTheGogosImage(Clone)").sprite, portrait);
            Assert.Equal("gogo_01", portrait.name);
            Game.NoErrors();
        }

        [Fact]
        public void GameButtonsOfferSubscriptionUnpaidAndLoadTheGamePaid()
        {
            Game.Start();
            Game.Do("tap Canvas/Newsstand/GamesButton", "wait 1");
            Assert.True(Shown("Canvas/Games"));
            string[] buttons = { "MemoryGameButton", "ShadowsGameButton", "ConnectGameButton" };
            foreach (string b in buttons)
            {
                Game.Do("tap Canvas/Games/" + b);
                Assert.True(Game.Active(Offer), b);
                // The loading dialog must not open while the offer is shown.
                Assert.False(Game.Active("Canvas/DialogBox/Basic"));
                Game.Do("tap " + Offer + "/Close");
                Assert.False(Game.Active("Canvas/DialogBox"));
            }
            Game.NoErrors();

            Subscription.ActiveSubscriptions.Add(Paid);
            foreach (string b in buttons)
            {
                Game.Do("tap Canvas/Games/" + b);
                Assert.False(Game.Active(Offer));
                Assert.Equal("Carregando", Game.Text("Canvas/DialogBox/Basic/Content"));
                Assert.True(Game.Get<Image>("Canvas/DialogBox/Basic/Activity").enabled);
                // After 0.1 seconds the level is still Main, so the load is delayed, and the next
                // 0.2 seconds lets it finish.
                Game.Do("wait 0.1");
                Assert.Equal("Main", Application.loadedLevelName);
                Game.Do("wait 0.2");
            }
            // The memory and shadows scenes fail to load and Main stays, so only the connect game,
            // tapped last, changes the level.
            Assert.Equal("ConnectDotsGame", Application.loadedLevelName);
            Assert.True(Game.Active("Game"));
            Assert.False(Game.Active("Canvas"));
            string[] errors = Game.Log.ToString().Split('\n').Where(l => l.StartsWith("Error: ")).ToArray();
            // Splitting on the single quote gives the quoted scene name at index 1 of each error
            // line.
            Assert.Equal(new[] { "MemoryGame", "ShadowsGame" }, errors.Select(l => l.Split('\'')[1]));
            Assert.All(errors, l => Assert.EndsWith("has not been added to the build settings", l.Trim()));
        }
    }
}
