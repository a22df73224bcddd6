/*
 * Checks the help pages and the two feedback forms. Open starts the app, empties the feedback
 * server's messages and the last Android alert, and opens a help page; Refused presses Send and
 * expects an error alert, no posted message and the form still active; Sent takes the one posted
 * message, checks its path and parses its JSON. The tests cover the checks each form makes and
 * their order, the category code in a report, the red labels of the suggestions form, and the
 * fields sent.
 */
using System.Text.Json;
using Servers;
using Syvelix.ObviZo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObviZo.Tests
{
    public class HelpTests
    {
        const string Report = "Canvas/ReportAProblem/Content", Sugg = "Canvas/Suggestions/Content";

        static void Open(string button)
        {
            Game.Start();
            // Game.Start resets neither of these, so they are emptied here before the page opens.
            FeedbackServer.Messages.Clear();
            EtceteraAndroid.LastAlert = null;
            Game.Do("tap Canvas/Newsstand/HelpButton", "wait 1", "tap Canvas/Help/" + button, "wait 1");
        }

        static bool Shown(string page)
        {
            // A page counts as shown when its title text is enabled.
            return Game.Get<Text>("Canvas/" + page + "/Title").enabled;
        }

        // Sends the form; the alert must carry the message and nothing may reach the server.
        static void Refused(string form, string message)
        {
            Game.Do("tap " + form + "/SendButton");
            // LastAlert holds the alert's title, message and button text in that order.
            Assert.Equal(new[] { "Erro", message, "Ok" }, EtceteraAndroid.LastAlert);
            Assert.Empty(FeedbackServer.Messages);
            Assert.True(Game.Active(form));
        }

        static JsonElement Sent(string path)
        {
            (string p, string json) = Assert.Single(FeedbackServer.Messages);
            // Assert.Single fails unless exactly one message was posted; only the segment after
            // application/ changes with the form.
            Assert.Equal("/appFeedback/service/feedback/application/" + path + "/br/com.talsatec.br.DranevioGogos", p);
            return JsonDocument.Parse(json).RootElement;
        }

        [Fact]
        public void HelpPagesAndReportAProblemPostsTheFailure()
        {
            Open("FAQButton");
            Assert.True(Shown("Help"));
            Assert.False(Game.Active("Canvas/CyteraLabel"));
            Assert.True(Shown("FAQ"));
            Game.Do("tap Canvas/FAQ/Back", "tap Canvas/Help/AboutButton", "wait 1");
            Assert.True(Shown("About"));
            Assert.Equal("1.3", Game.Text("Canvas/About/Version"));
            Game.Do("tap Canvas/About/Back", "tap Canvas/Help/ReportButton", "wait 1");
            Assert.True(Shown("ReportAProblem"));
            // The report form checks in this order: an empty email, then empty comments, then an
            // invalid email.
            Refused(Report, StringDatabase.MustProvideEmail);
            Game.Do("type " + Report + "/Email not-an-email");
            Refused(Report, StringDatabase.MustProvideComments);
            Game.Do("type " + Report + "/Comments O app travou");
            Refused(Report, StringDatabase.EmailIsNotValid);
            Game.Do("type " + Report + "/Email @exemplo.com.br", "toggle " + Report + "/Categories/Toggle2", "tap " + Report + "/SendButton");
            Assert.False(Game.Active(Report));
            Assert.True(Game.Active("Canvas/ReportAProblem/MessageSent"));
            JsonElement m = Sent("failure");
            Assert.Equal("not-an-email@exemplo.com.br", m.GetProperty("userMail").GetString());
            // The report message is the category code C02 and an asterisk, followed by the
            // comments.
            Assert.Equal("C02*O app travou", m.GetProperty("message").GetString());
            JsonElement info = m.GetProperty("info");
            Assert.Equal("Android:\"1300000\"", info.GetProperty("versionCode").GetString());
            Assert.Equal("1.3", info.GetProperty("versionName").GetString());
            Assert.Equal("Android." + SystemInfo.operatingSystem, info.GetProperty("soVersion").GetString());
            Assert.Equal(SystemInfo.deviceModel, info.GetProperty("userAgent").GetString());
            Assert.Equal("not-an-email@exemplo.com.br", info.GetProperty("userId").GetString());
            // Leaving the help page shows the label hidden on opening again.
            Game.Do("tap Canvas/ReportAProblem/Back", "tap Canvas/Help/Back", "wait 1");
            Assert.False(Shown("Help"));
            Assert.True(Game.Active("Canvas/CyteraLabel"));
            Game.NoErrors();
        }

        [Theory]
        [InlineData("Toggle1", "C01*")]
        [InlineData("Toggle3", "C03*")]
        [InlineData("Toggle4", "C04*")]
        [InlineData(null, "C05*")]
        public void ReportCarriesTheCategoryCode(string toggle, string code)
        {
            Open("ReportButton");
            // Toggle1 is on when the form opens: it is left alone for C01, and the null row
            // toggles it off, so no category is picked and the code is C05.
            if (toggle != "Toggle1")
            {
                Game.Do("toggle " + Report + "/Categories/" + (toggle ?? "Toggle1"));
            }
            Game.Do("type " + Report + "/Email ana@exemplo.com", "type " + Report + "/Comments Fecha", "tap " + Report + "/SendButton");
            Assert.Equal(code + "Fecha", Sent("failure").GetProperty("message").GetString());
        }

        [Fact]
        public void SuggestionsMarkTheMissingFieldAndPostTheImprovement()
        {
            Open("SuggestionsButton");
            Assert.True(Shown("Suggestions"));
            Color normal = Game.Get<Text>(Sugg + "/CommentsLabel").color;
            Refused(Sugg, StringDatabase.MustProvideEmail);
            // The suggestions form checks the email first, and refuses an invalid email before it
            // looks at missing comments.
            Assert.Equal(Color.red, Game.Get<Text>(Sugg + "/EmailLabel").color);
            Game.Do("type " + Sugg + "/Email not-an-email");
            Refused(Sugg, StringDatabase.EmailIsNotValid);
            Assert.Equal(Color.red, Game.Get<Text>(Sugg + "/EmailLabel").color);
            Game.Do("type " + Sugg + "/Email @exemplo.com");
            Refused(Sugg, StringDatabase.MustProvideComments);
            // Once the email passes, its label goes back to the colour read before the first send,
            // and the comments label turns red.
            Assert.Equal(normal, Game.Get<Text>(Sugg + "/EmailLabel").color);
            Assert.Equal(Color.red, Game.Get<Text>(Sugg + "/CommentsLabel").color);
            Game.Do("type " + Sugg + "/Comments Mais Gogos", "tap " + Sugg + "/SendButton");
            Assert.Equal(normal, Game.Get<Text>(Sugg + "/CommentsLabel").color);
            Assert.False(Game.Active(Sugg));
            Assert.True(Game.Active("Canvas/Suggestions/MessageSent"));
            JsonElement m = Sent("improvement");
            Assert.Equal("not-an-email@exemplo.com", m.GetProperty("userMail").GetString());
            // Suggestions carry no category code: the message is the comments alone.
            Assert.Equal("Mais Gogos", m.GetProperty("message").GetString());
            Game.NoErrors();
        }
    }
}
