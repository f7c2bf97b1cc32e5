/*
 * Tests for the main screen, its side menu and the screens opened from it. Every run starts from a
 * new data folder with FirstStart, whose `until` steps wait for printed markers. The helpers read
 * the printed view tree: Screens cuts the output per `screen` command, and Line finds one trimmed
 * line by prefix. Titles, Menu and Highlighted build on these to read menu rows. Open tells from
 * MainLayout's offset which side is open. One test builds its own server over a copy of the sample
 * data with an empty media list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// The main screen, its side menu and the screens it opens, through the console device on the sample club.
    /// </summary>
    public class MainScreenTests : IClassFixture<TestServer>
    {
        /// <summary>
        /// `until` waits for the given text in the output rather than a fixed number of waits, so
        /// each step runs once the permission request, club list, terms screen or main activity has
        /// appeared.
        /// </summary>
        static readonly string[] FirstStart = { "until » permission request", "grant", "until ClubSelectScreen", "wait", "item club_select_list 3",
            "until ConditionsActivity", "wait", "tap layout1", "tap button1", "until » activity started: MainActivity", "wait" };

        readonly TestServer _server;

        public MainScreenTests(TestServer server)
        {
            _server = server;
        }

        /// <summary>
        /// Unlike FavoritesTests.Run, this returns the raw output and does not check for "FATAL".
        /// Callers split it with Screens themselves.
        /// </summary>
        static string Run(TestServer server, params string[] commands)
        {
            return TestDevice.Run(server, TestDevice.NewDataFolder(), FirstStart.Concat(commands).ToArray());
        }

        /// <summary>What each `screen` command printed, in order.</summary>
        static string[] Screens(string output)
        {
            // Splitting on every later "\n$ " and keeping piece 0 gives the same result as
            // splitting with a limit of two.
            return output.Split(new[] { "$ screen\n" }, StringSplitOptions.None).Skip(1).Select(s => s.Split(new[] { "\n$ " }, StringSplitOptions.None)[0]).ToArray();
        }

        /// <summary>The trimmed line of the screen that starts with the text, or null.</summary>
        static string Line(string screen, string start)
        {
            // The search is ordinal and case-sensitive, so "TextView TitleText" (the bar title)
            // and "TextView titleText" (row titles) are different lines. A null result is how
            // tests show that a view is absent.
            return screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(start, StringComparison.Ordinal));
        }

        static string[] Titles(string screen)
        {
            // Row titles in printed order. [^"]* stops at the first quote, so a title holding a
            // quote would be cut there.
            return Regex.Matches(screen, "TextView titleText \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>The side menu's rows.</summary>
        static string[] Menu(string screen)
        {
            // Limits Titles to the text between the menu list and the version line, so feed rows
            // with the same view id are not counted. Both markers must be printed, or a negative
            // index makes Substring throw.
            int start = screen.IndexOf("ListView Menu", StringComparison.Ordinal);
            return Titles(screen.Substring(start, screen.IndexOf("TextView Version", start, StringComparison.Ordinal) - start));
        }

        /// <summary>The highlighted row of the side menu: the one not dimmed.</summary>
        static string Highlighted(string screen)
        {
            // A row whose line ends right after its closing quote is taken as highlighted, and the
            // dimmed rows print more after it. Single throws unless exactly one row matches.
            return Menu(screen).Single(title => Line(screen, "TextView titleText \"" + title + "\"").EndsWith("\"", StringComparison.Ordinal));
        }

        /// <summary>Which menu the content is moved aside for.</summary>
        static string Open(string screen)
        {
            var line = Line(screen, "RelativeLayout MainLayout");
            // "moved x+" means the content is shifted right for the left-hand menu, and "moved x-"
            // means it is shifted left for the favourites panel. The MainLayout line must be on
            // the screen, or line is null.
            return line.Contains("moved x+") ? "menu" : line.Contains("moved x-") ? "favourites" : "none";
        }

        [Fact]
        public void MenuListsTheClubItemsOpensEachChoiceAndOpensAndClosesByButtonDragAndBack()
        {
            // Ten screens: s[0] menu open, s[1] NIEUWS, s[2] MEER after OVER DE CLUB, s[3] and
            // s[4] two drags, s[5] button then Back, and s[6] the favourites panel. Then come s[7]
            // and s[8] after drags, and s[9] after Back. The last Back has no screen and leaves
            // the app.
            var output = Run(_server, "tap LeftButton", "wait", "screen",
                "item Menu 1", "wait", "screen",
                "tap LeftButton", "item Menu 5", "wait", "tap LeftButton", "item Menu 6", "wait", "screen",
                "drag CenterMenu 10 500", "wait", "screen", "drag CenterMenu 500 100", "wait", "screen",
                "tap LeftButton", "back", "wait", "screen",
                "tap RightButton", "wait", "screen", "drag FullScreenHolder 30 300", "wait", "screen",
                "drag FullScreenHolder 30 -500", "back", "wait", "screen",
                "back", "wait", "screen", "back");
            var s = Screens(output);

            // Nine rows in this build. AClubBuildHasNoSettingsItem expects the same list without
            // INSTELLINGEN.
            Assert.Equal(new[] { "HOME", "NIEUWS", "TEAMS", "FOTO'S", "SPONSORS", "OVER DE CLUB", "MEER", "DEEL DE APP", "INSTELLINGEN" }, Menu(s[0]));
            Assert.Equal("HOME", Highlighted(s[0]));
            Assert.Equal("TextView Version \"Versie 2.0.1\"", Line(s[0], "TextView Version"));
            Assert.StartsWith("ImageView TitleLogo image http://media.clubdata.example/img/logo-sybe-oost.png", Line(s[0], "ImageView TitleLogo"));
            // Home shows the logo and no bar title.
            Assert.Null(Line(s[0], "TextView TitleText"));

            // A choice opens its screen, highlights its row, sets the title, closes the menu and loads the banner again.
            Assert.Equal("TextView TitleText \"Nieuws\"", Line(s[1], "TextView TitleText"));
            Assert.Equal("NIEUWS", Highlighted(s[1]));
            Assert.NotNull(Line(s[1], "ListView FeedFragment_list"));
            Assert.NotEqual(Line(s[0], "WebView Banner"), Line(s[1], "WebView Banner"));
            Assert.Contains("images http://media.clubdata.example/img/banner-header.png", Line(s[1], "WebView Banner"));

            // A More item after another one shows its own pages.
            Assert.Equal("TextView TitleText \"Meer\"", Line(s[2], "TextView TitleText"));
            Assert.Equal("TextView title \"CONTACT\"", Line(s[2], "TextView title \"CONTACT\""));

            // Button, choice, drags, button and Back, button, drag, drag and Back.
            Assert.Equal(new[] { "menu", "none", "none", "menu", "none", "none", "favourites", "none", "none" }, s.Take(9).Select(Open));
            Assert.Equal("TextView FavorietenTitles \"FAVORIETEN\"", Line(s[6], "TextView FavorietenTitles"));
            Assert.Equal("TextView TitleText \"Meer\"", Line(s[8], "TextView TitleText"));

            // Back from another screen returns home, and only from home the app is left.
            Assert.Null(Line(s[9], "TextView TitleText"));
            Assert.NotNull(Line(s[9], "ScrollChildSwipeRefreshLayout feed_refresher"));
            // Everything before the final "$ back" must not finish MainActivity, and the text
            // after it must. Only that last Back, pressed on home, leaves the app.
            Assert.DoesNotContain("activity finished: MainActivity", output.Substring(0, output.LastIndexOf("$ back", StringComparison.Ordinal)));
            Assert.Contains("activity finished: MainActivity", output.Substring(output.LastIndexOf("$ back", StringComparison.Ordinal)));
        }

        [Fact]
        public void AClubBuildHasNoSettingsItem()
        {
            // The club package has its club fixed, so its start script has no club-list steps:
            // permission, terms, then the main activity.
            var s = Screens(TestDevice.RunPackage(_server, TestDevice.NewDataFolder(), "nl.freed.vv_sybe_oost",
                "until » permission request", "grant", "until ConditionsActivity", "wait", "tap layout1", "tap button1", "until » activity started: MainActivity", "wait", "tap LeftButton", "screen"));

            // Eight rows: the same menu as the shared app without INSTELLINGEN.
            Assert.Equal(new[] { "HOME", "NIEUWS", "TEAMS", "FOTO'S", "SPONSORS", "OVER DE CLUB", "MEER", "DEEL DE APP" }, Menu(s[0]));
        }

        [Fact]
        public void HomeShowsTheFeedNewestFirstAndTheScoreStripAndOpensTheMatchesAndReloadsOnPull()
        {
            // s[0] is home, and s[1] is the match on score page 1. After the favourites row 0 is
            // added and the panel closed, s[2] is the feed pulled again. s[3] is the match opened
            // from the feed's first row.
            var output = Run(_server, "screen", "page score_pager 1", "tap state", "wait", "screen", "back",
                "tap RightButton", "tap AddButton", "wait", "item FavorietenMenuList 0", "tap AddButton", "tap RightButton",
                "refresh feed_refresher", "wait", "screen", "item listview 0", "wait", "screen");
            var s = Screens(output);

            var titles = Titles(s[0]);
            Assert.Equal(new[] { "FOTO'S", "@VVSYBEOOST", "SYBE OOST 1 WINT NA SPANNENDE SLOTFASE" }, titles.Take(3));
            Assert.Contains("VIDEO'S", titles);
            // Every feed time must be one of three forms: digits and "min", digits and "u", or two
            // digits, a space and three capitals. Any other format fails.
            Assert.All(Regex.Matches(s[0], "TextView timeText \"([^\"]*)\"").Cast<Match>(), m => Assert.Matches("^([0-9]+min|[0-9]+u|[0-9]{2} [A-Z]{3})$", m.Groups[1].Value));
            // The strip has three pages and opens on the first.
            Assert.Equal("ViewPager score_pager page 0 of 3", Line(s[0], "ViewPager score_pager"));
            foreach (var text in new[] { "TextView state \"4-2\"", "TextView competitionName \"2E KLASSE C\"", "FocusTextView clubName \"SYBE OOST 1\"",
                "FocusTextView clubName \"RKVV LINDEOORD\"", "TextView rating \"1\"", "TextView rating \"5\"", "TextView team1 \"V\"" })
                Assert.NotNull(Line(s[0], text));

            // The tapped page is the one shown.
            Assert.Contains("activity started: MatchDetailScreen", output);
            Assert.NotNull(Line(s[1], "FocusTextView clubName \"SYBE OOST JO13-1\""));

            // Pulled after a team became a favourite, the feed holds its matches; a tapped match row opens it.
            var feed = s[2].Substring(s[2].IndexOf("ListView listview", StringComparison.Ordinal));
            Assert.Contains("SYBE OOST 1 - SC MEERWOLD", Titles(feed));
            Assert.NotNull(Line(feed, "ImageView iconImage image Match"));
            // The first feed row reads "HOME - AWAY". Its home part must equal the first club name
            // on the match screen it opened. Regex.Match takes the first clubName in s[3].
            Assert.Equal(Titles(feed)[0].Split(new[] { " - " }, StringSplitOptions.None)[0], Regex.Match(s[3], "FocusTextView clubName \"([^\"]*)\"").Groups[1].Value);
        }

        [Fact]
        public void NewsFiltersByTypeOpensTheTappedFilteredItemAndResetsOnAllAndPhotosHoldsOnlyMedia()
        {
            // s[0] is news unfiltered, s[1] is filter 5, and s[2] is the second filtered item
            // opened. s[3] is the filter reset to 0 after Back, and s[4] is the photos screen.
            var output = Run(_server, "tap LeftButton", "item Menu 1", "wait", "screen",
                "item FeedFragment_spinner 5", "wait", "screen", "item FeedFragment_list 1", "wait", "screen", "back",
                "item FeedFragment_spinner 0", "wait", "screen",
                "tap LeftButton", "item Menu 3", "wait", "screen");
            var s = Screens(output);

            // The news filter offers twelve entries and starts on entry 0.
            Assert.StartsWith("selected 0 of 12: LinearLayout", Line(s[0], "selected"));
            Assert.Equal("TextView title \"Alles\"", Line(s[0], "TextView title \""));
            var all = Titles(s[0].Substring(s[0].IndexOf("FeedFragment_list", StringComparison.Ordinal)));
            Assert.Contains("@VVSYBEOOST", all);
            Assert.Contains("FOTO'S", all);

            // The filter label carries the count of matching items, four here.
            Assert.Equal("TextView title \"Nieuws (4)\"", Line(s[1], "TextView title \""));
            Assert.Equal(new[] { "SYBE OOST 1 WINT NA SPANNENDE SLOTFASE", "VRIJWILLIGERS GEZOCHT VOOR DE KANTINE", "JO13-1 OP TRAININGSKAMP", "NIEUWE KUNSTGRASVELDEN GEOPEND" },
                Titles(s[1].Substring(s[1].IndexOf("FeedFragment_list", StringComparison.Ordinal))));
            Assert.Contains("activity started: FeedDetailScreen", output);
            Assert.Contains("Vrijwilligers gezocht voor de kantine", Line(s[2], "WebView fullscreenNewsitem"));

            Assert.Equal("TextView title \"Alles\"", Line(s[3], "TextView title \""));
            // Resetting to the first entry restores exactly the unfiltered list and its order.
            Assert.Equal(all, Titles(s[3].Substring(s[3].IndexOf("FeedFragment_list", StringComparison.Ordinal))));

            Assert.Equal("TextView TitleText \"Foto's\"", Line(s[4], "TextView TitleText"));
            // The photos screen has its own filter with three entries.
            Assert.StartsWith("selected 0 of 3: LinearLayout", Line(s[4], "selected"));
            var media = Titles(s[4].Substring(s[4].IndexOf("FeedFragment_list", StringComparison.Ordinal)));
            Assert.NotEmpty(media);
            Assert.All(media, t => Assert.Contains(t, new[] { "FOTO'S", "VIDEO'S" }));
            // The photos screen must hold more media rows than the general list shows, so it also
            // reaches older items.
            Assert.True(media.Length > all.Count(t => t == "FOTO'S" || t == "VIDEO'S"), "older media are in the photos screen only");
        }

        [Fact]
        public void AnEmptyFeedShowsTheNoDataPanel()
        {
            var data = TestServer.CopyOfSampleData();
            // An empty JSON array gives the club no media items at all. Menu row 3 is FOTO'S,
            // which reads this list.
            File.WriteAllText(Path.Combine(data, "vv-sybe-oost", "media.json"), "[]");
            // A private server over the changed copy, disposed at the end so it does not outlive
            // the test.
            using (var server = new TestServer(0, data))
            {
                var s = Screens(Run(server, "tap LeftButton", "item Menu 3", "wait", "screen"));

                Assert.Equal("TextView NoDataView_text \"GEEN GEGEVENS BESCHIKBAAR\"", Line(s[0], "TextView NoDataView_text"));
                Assert.Null(Line(s[0], "ListView FeedFragment_list"));
                Assert.Null(Line(s[0], "Spinner FeedFragment_spinner"));
            }
        }

        [Fact]
        public void FeedItemsOpenTheirPageWithItsDateThumbnailsTheirImageAndLinksOpenOutsideTheApp()
        {
            // s[0] is the third home item, and tapping its page sends a link outside the app. s[1]
            // is the second home item, and s[2] is the media detail after tapping a media image.
            // The last tap hits the banner.
            var output = Run(_server, "item listview 2", "wait", "screen", "tap fullscreenNewsitem", "wait", "back", "back",
                "item listview 1", "wait", "screen", "back", "tap mediaImage", "wait", "screen", "back", "tap Banner", "wait");
            var s = Screens(output);

            Assert.Equal("TextView headerTitle \"Nieuws\"", Line(s[0], "TextView headerTitle"));
            Assert.Matches("^TextView headerDate \"[0-9]{2} [A-Z]{3}\"$", Line(s[0], "TextView headerDate"));
            Assert.StartsWith("WebView fullscreenNewsitem page \"Sybe Oost 1 wint na spannende slotfase In een bomvol sportpark", Line(s[0], "WebView fullscreenNewsitem"));
            // A progress dialog is shown and closed with nothing printed between them.
            Assert.Contains("» dialog shown: (progress)\n» dialog closed", output);
            Assert.Contains("» outside app: action android.intent.action.VIEW, data http://www.sybe-oost.example/nieuws/1", output);

            Assert.StartsWith("WebView fullscreenNewsitem page \"@vvsybeoost Rust: Sybe Oost 1 staat voor!", Line(s[1], "WebView fullscreenNewsitem"));

            Assert.Contains("activity started: MediaDetailScreen", output);
            Assert.Equal("ImageView image1 image http://media.clubdata.example/img/photo-4.png", Line(s[2], "ImageView image1"));

            Assert.Contains("» outside app: action android.intent.action.VIEW, data http://www.sybe-oost.example/sponsors", output);
        }

        [Fact]
        public void SponsorsListTheClubPagesAndATapOpensThePageWithItsTitle()
        {
            // Row 1 of the sponsors list is the second club page, ONZE SPONSORS.
            var s = Screens(Run(_server, "tap LeftButton", "item Menu 4", "wait", "screen", "item listview 1", "wait", "screen"));

            Assert.Equal("TextView TitleText \"Sponsors\"", Line(s[0], "TextView TitleText"));
            // Row titles use view id "title", unlike titleText, so they are read with their own
            // pattern.
            Assert.Equal(new[] { "HOOFDSPONSOR", "ONZE SPONSORS", "SPONSOR WORDEN" },
                Regex.Matches(s[0], "TextView title \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.StartsWith("activity HtmlScreen", s[1]);
            Assert.Equal("TextView header_title \"ONZE SPONSORS\"", Line(s[1], "TextView header_title"));
            Assert.StartsWith("WebView html_webview page \"Sponsors Bakkerij De Korenbloem", Line(s[1], "WebView html_webview"));
        }

        [Fact]
        public void MoreShowsOnePageOrListsSeveralThatOpenAndTheFeedbackItemWritesAnEmailAndTheShareItemShares()
        {
            // s[0] is OVER DE CLUB, a single page. s[1] is MEER, a list. s[2] is its first row.
            // Rows 2 and 3 open the mail chooser and the share intent.
            var output = Run(_server, "tap LeftButton", "item Menu 5", "wait", "screen", "tap LeftButton", "item Menu 6", "wait", "screen",
                "item listview 0", "wait", "screen", "back", "item listview 2", "wait", "back", "item listview 3", "wait");
            var s = Screens(output);

            Assert.Equal("WebView html_view page \"VV Sybe Oost Opgericht in 1952, thuis op Sportpark De Sybe.\"", Line(s[0], "WebView html_view"));
            Assert.Equal(new[] { "CONTACT", "LID WORDEN", "PROBLEEM MELDEN", "VERTEL HET EEN VRIEND" },
                Regex.Matches(s[1], "TextView title \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Equal("TextView header_title \"Contact\"", Line(s[2], "TextView header_title"));
            Assert.StartsWith("WebView html_webview page \"Contact Sybeweg 1", Line(s[2], "WebView html_webview"));
            // The mail body lists app id, version and device. Only the text up to "Toestel: " is
            // fixed, because the device name varies, so the Android line is matched separately by
            // pattern.
            Assert.Contains("» outside app: chooser \"Probleem melden\" for action android.intent.action.SENDTO, data mailto:support@clubapp.example, "
                + "extras {android.intent.extra.SUBJECT=Probleem melden, android.intent.extra.TEXT=App: nl.freed.sybedex2\nVersie: 2.0.1\nToestel: ", output);
            Assert.Matches("\nAndroid: [0-9]", output);
            Assert.Contains("» outside app: action android.intent.action.SEND, type text/plain, extras {android.intent.extra.TEXT=Volg VV Sybe Oost:", output);
        }

        [Fact]
        public void ShareSendsTheShareTextAndTheHighlightGoesBackToTheFirstRow()
        {
            // Opens NIEUWS, shares from row 7 (DEEL DE APP), and returns with Back. The menu
            // highlight then shows HOME while the bar title still reads Nieuws.
            var output = Run(_server, "tap LeftButton", "item Menu 1", "wait", "tap LeftButton", "item Menu 7", "wait", "back", "tap LeftButton", "screen");
            var s = Screens(output);

            Assert.Contains("» outside app: action android.intent.action.SEND, type text/plain, extras {android.intent.extra.TEXT=Volg VV Sybe Oost: uitslagen, programma en nieuws in de club-app!}", output);
            Assert.Equal("HOME", Highlighted(s[0]));
            Assert.Equal("TextView TitleText \"Nieuws\"", Line(s[0], "TextView TitleText"));
        }
    }
}
