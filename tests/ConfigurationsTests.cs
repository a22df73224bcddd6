/*
 * Drives the configuration page through the game's command interface: Open starts a new app and
 * opens the page, then the tests walk the Android subscribe, Android restore and iOS restore SMS
 * flows screen by screen. They also check that after a scene reload only the new subscribe
 * controller handles the billing answer, test the phone formatter while typing and deleting, and
 * check which terms-of-use pages stay active at a scroll position. Each test starts through Open,
 * so no state carries over between tests, and Only, Send and Phone read the controllers' screens
 * and fields by path.
 */
using System.Linq;
using Syvelix.ObviZo;
using UnityEngine.UI;
using Xunit;

namespace ObviZo.Tests
{
    public class ConfigurationsTests
    {
        /// <summary>
        /// Sub, Res and Ios are the paths of the three SMS controllers under the page; every screen
        /// path is one of these plus a name from Screens.
        /// </summary>
        const string C = "Canvas/Configurations/", Sub = C + "AndroidSubscribeBySMS", Res = C + "AndroidRestoreBySMS", Ios = C + "iOSRestoreBySMS";
        /// <summary>
        /// Only checks all eight of these names, so a screen left active beside the expected one
        /// fails the test.
        /// </summary>
        static readonly string[] Screens = { "AutoVerifyNumber", "EnterNumber", "VerifyNumber", "AutoVerifyPINCode", "EnterPINCode", "VerifyPINCode", "VerifyNumberError", "VerifyPINError" };

        /// <summary>
        /// Starts a new app and opens the page, then gives it one second before the tests read it.
        /// </summary>
        static void Open()
        {
            Game.Start();
            Game.Do("tap Canvas/Newsstand/ConfigButton", "wait 1");
        }

        // The controller shows this screen and no other.
        static void Only(string sms, string screen)
        {
            // The sequence of active screens is compared with a one-element array, so no active
            // screen, or two, both fail.
            Assert.Equal(new[] { screen }, Screens.Where(s => Game.Active(sms + "/" + s)));
        }

        // Taps a send button and sees the waiting screen before the billing service answers (the next frame).
        static void Send(string sms, string screen, string waiting)
        {
            // onClick is invoked directly instead of through a tap command, so no frame runs
            // before Only reads the screens.
            Game.Get<Button>(sms + "/" + screen + "/SendButton").onClick.Invoke();
            Only(sms, waiting);
            Game.Do("wait 0.1");
        }

        static string Phone(string sms)
        {
            // Returns the text as the formatter left it, with brackets and dash added.
            return Game.Get<InputField>(sms + "/EnterNumber/Phone").text;
        }

        [Fact]
        public void SubscribeAndRestoreEndInTheirErrorScreens()
        {
            Open();
            // On opening, the title is enabled, the root label is hidden and the Android
            // non-subscriber panel is the one shown.
            Assert.True(Game.Get<Text>(C + "Title").enabled);
            Assert.False(Game.Active("Canvas/CyteraLabel"));
            Assert.True(Game.Active(C + "NonSubscriberAndroid"));
            Assert.False(Game.Active(C + "NonSubscriberiOS"));
            Assert.False(Game.Active(C + "Subscriber"));
            Assert.Equal("Assine com o crédito do seu celular ou restaure a sua assinatura.", Game.Text(C + "NonSubscriberAndroid/Info"));

            Game.Do("tap " + C + "NonSubscriberAndroid/SubscribeButton");
            Only(Sub, "EnterNumber");
            Game.Do("type " + Sub + "/EnterNumber/Phone 21987654321");
            // Eleven digits show as two in brackets, then five, a dash and four.
            Assert.Equal("(21)98765-4321", Phone(Sub));
            Send(Sub, "EnterNumber", "VerifyNumber");
            // The verified number first leads to the automatic PIN screen; three seconds later the
            // manual EnterPINCode screen replaces it.
            Only(Sub, "AutoVerifyPINCode");
            Game.Do("wait 3");
            Only(Sub, "EnterPINCode");
            Game.Do("type " + Sub + "/EnterPINCode/PIN 1234");
            Send(Sub, "EnterPINCode", "VerifyPINCode");
            // PIN 1234 is refused, so the flow ends in VerifyPINError, and GiveUp then hides the
            // whole controller.
            Only(Sub, "VerifyPINError");
            Game.Do("tap " + Sub + "/VerifyPINError/GiveUpButton");
            Assert.False(Game.Active(Sub));

            Game.Do("tap " + C + "NonSubscriberAndroid/RestoreByStoreButton");
            // Restoring through the store shows PreparingRestore, then RestoreFailed 0.2 seconds
            // later, and the dialog is gone 2.1 seconds after that.
            Assert.Equal(StringDatabase.PreparingRestore, Game.Text("Canvas/DialogBox/Basic/Content"));
            Game.Do("wait 0.2");
            Assert.Equal(StringDatabase.RestoreFailed, Game.Text("Canvas/DialogBox/Basic/Content"));
            Assert.True(Game.Active("Canvas/DialogBox"));
            Game.Do("wait 2.1");
            Assert.False(Game.Active("Canvas/DialogBox"));

            // The subscribe controller keeps its billing handlers while hidden: it must stay hidden.
            Game.Do("tap " + C + "NonSubscriberAndroid/RestoreBySMSButton", "type " + Res + "/EnterNumber/Phone 2198765");
            // Seven digits end in VerifyNumberError; TryAgain returns to EnterNumber, and typing
            // 4321 adds to the seven digits already in the field, giving eleven that pass.
            Send(Res, "EnterNumber", "VerifyNumber");
            Only(Res, "VerifyNumberError");
            Game.Do("tap " + Res + "/VerifyNumberError/TryAgainButton");
            Only(Res, "EnterNumber");
            Game.Do("type " + Res + "/EnterNumber/Phone 4321");
            Send(Res, "EnterNumber", "VerifyNumber");
            Only(Res, "AutoVerifyPINCode");
            Game.Do("wait 3", "type " + Res + "/EnterPINCode/PIN 1234");
            Send(Res, "EnterPINCode", "VerifyPINCode");
            Only(Res, "VerifyPINError");
            Game.Do("tap " + Res + "/VerifyPINError/GiveUpButton");
            Assert.False(Game.Active(Res));

            // The Android panel is the one shown, so the iOS controller is opened by calling Show;
            // its flow has no automatic PIN screen and goes straight to EnterPINCode.
            Game.Get<iOSRestoreBySMSController>(Ios).Show();
            Game.Do("wait 0.1", "type " + Ios + "/EnterNumber/Phone 21987654321");
            Only(Ios, "EnterNumber");
            Send(Ios, "EnterNumber", "VerifyNumber");
            Only(Ios, "EnterPINCode");
            Game.Do("type " + Ios + "/EnterPINCode/PIN 1234");
            Send(Ios, "EnterPINCode", "VerifyPINCode");
            Only(Ios, "VerifyPINError");
            Game.Do("tap " + Ios + "/VerifyPINError/GiveUpButton", "wait 3");
            // Three seconds after giving up, none of the three controllers is active.
            Assert.False(Game.Active(Ios) || Game.Active(Sub) || Game.Active(Res));

            // Once a subscription is active, the page swaps the non-subscriber panel for the
            // Subscriber one within five seconds.
            Subscription.ActiveSubscriptions.Add("com.talsatec.br.DranevioGogos.semanal.1");
            Game.Do("wait 5");
            Assert.True(Game.Active(C + "Subscriber"));
            Assert.False(Game.Active(C + "NonSubscriberAndroid"));
            // Back undoes what opening did: the title is disabled and the label hidden on opening
            // shows again.
            Game.Do("tap " + C + "Back", "wait 1");
            Assert.False(Game.Get<Text>(C + "Title").enabled);
            Assert.True(Game.Active("Canvas/CyteraLabel"));
            Game.NoErrors();
        }

        // A scene load destroys the SMS controllers; the billing service's answers then reach only the new ones.
        [Fact]
        public void AfterASceneLoadOnlyTheNewControllerAnswers()
        {
            Open();
            // The subscribe controller is shown and closed once, so the old scene holds a
            // controller that has already been used.
            Game.Do("tap " + C + "NonSubscriberAndroid/SubscribeButton", "tap " + Sub + "/EnterNumber/CloseButton");
            // Unity's LoadLevel replaces the scene, destroying the page and its controllers; the
            // one-second wait that follows gives the new Main scene time to come up.
            UnityEngine.Application.LoadLevel("Main");
            Game.Do("wait 1", "tap Canvas/Newsstand/ConfigButton", "wait 1", "tap " + C + "NonSubscriberAndroid/SubscribeButton", "type " + Sub + "/EnterNumber/Phone 21987654321");
            Send(Sub, "EnterNumber", "VerifyNumber");
            Only(Sub, "AutoVerifyPINCode");
            // Log holds everything printed since Start, and exactly one match is required: had the
            // destroyed controller also answered, the line would appear twice.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Game.Log.ToString(), "Going to start subscription complete flow"));
            Game.NoErrors();
        }

        /// <summary>
        /// The first three rows show how typed digits are formatted. A deleted text that ends in
        /// the dash loses the dash, so (21)98765- becomes (21)98765, and deleting back to (21
        /// leaves only 2.
        /// </summary>
        [Theory]
        [InlineData("21987654321", null, "(21)98765-4321")]
        [InlineData("21876543210", null, "(21)8765-4321")]
        [InlineData("2176543210", null, "(21)76543210")]
        [InlineData("21987654", "(21)98765-", "(21)98765")]
        [InlineData("2187654", "(21)8765-", "(21)8765")]
        [InlineData("21", "(21", "2")]
        public void PhoneFormatterFormatsTypingAndDeleting(string typed, string deletedTo, string shown)
        {
            Open();
            Game.Do("tap " + C + "NonSubscriberAndroid/SubscribeButton", "type " + Sub + "/EnterNumber/Phone " + typed);
            if (deletedTo != null)
            {
                // Setting the text from code acts as the user's deletion: the formatter sees the
                // shorter text and reformats it.
                Game.Get<InputField>(Sub + "/EnterNumber/Phone").text = deletedTo;
            }
            Assert.Equal(shown, Phone(Sub));
        }

        /// <summary>
        /// At 0.9 only pages 1 and 2 are active, at 0.5 pages 1 to 3, and at 0 pages 3 and 4.
        /// </summary>
        [Theory]
        [InlineData(0.9f, "12")]
        [InlineData(0.5f, "123")]
        [InlineData(0f, "34")]
        public void TermsOfUseKeepOnlyThePagesNearTheScrollPosition(float y, string pages)
        {
            Open();
            // Each row scrolls to 0 first, so it always starts from the same position; y is
            // written with the invariant culture so that 0.9 is never sent as 0,9.
            Game.Do("tap " + C + "TermsButton", "wait 1", "scroll Canvas/TermsOfUse/Scroll 0", "scroll Canvas/TermsOfUse/Scroll " + y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Joins the digits of the active pages in order, giving a string such as 123.
            Assert.Equal(pages, string.Concat("1234".Where(p => Game.Active("Canvas/TermsOfUse/Scroll/Content/Page" + p))));
        }
    }
}
