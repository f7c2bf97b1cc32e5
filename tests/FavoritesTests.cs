/*
 * Tests for the favourites panel, the background update, analytics and error reports, driven by
 * scripts of console-device commands. Each script starts with FirstStart, and Run sends it to a
 * server. Run fails if the output holds "FATAL" and splits the output at each `screen` command, so
 * screens are read by index. The shared TestServer serves the sample data. OtherServer serves a
 * patched copy of it, so one data folder can be started on the first server and then updated from
 * the second.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// The favourites panel on the main and detail screens, the background update, analytics and error reports,
    /// through the console device and the replacement server.
    /// </summary>
    public class FavoritesTests : IClassFixture<TestServer>, IClassFixture<FavoritesTests.OtherServer>
    {
        /// <summary>
        /// First-launch script: wait for and grant the permission request, pick row 3 of the club
        /// list, tap layout1 and button1 on the terms screen, then wait until the main screen is
        /// up.
        /// </summary>
        static readonly string[] FirstStart = { "wait", "grant", "wait", "wait", "item club_select_list 3", "wait", "wait", "tap layout1", "tap button1", "wait", "wait" };
        const string NoFavorites = "no_data_text \"JE HEBT NOG GEEN FAVORIETE TEAMS GEKOZEN\"";
        /// <summary>
        /// The main layout moved left by 1080 means the right-hand favourites panel covers the
        /// content. MainScreenTests reads "moved x-" the same way.
        /// </summary>
        const string PanelOpen = "MainLayout moved x-1080";

        readonly TestServer _server;
        readonly OtherServer _other;

        /// <summary>
        /// xUnit builds each class fixture once and hands the same instances to every test in this
        /// class, so tests must not change the servers' data.
        /// </summary>
        public FavoritesTests(TestServer server, OtherServer other)
        {
            _server = server;
            _other = other;
        }

        /// <summary>
        /// The sample data changed: the club's own news feed is gone, Sybe Oost 2's next match is out of the coming
        /// week, and the teams title reads otherwise.
        /// </summary>
        public sealed class OtherServer : IDisposable
        {
            /// <summary>
            /// The server built over the patched copy. It lives as long as the fixture and is
            /// disposed with it.
            /// </summary>
            public readonly TestServer Server;

            /// <summary>
            /// Works on a copy so the shared sample data stays as the other tests expect. Each edit
            /// is checked by Replace, so if the sample data changes the fixture fails instead of
            /// silently serving unpatched data.
            /// </summary>
            public OtherServer()
            {
                var data = TestServer.CopyOfSampleData();
                // Points the club's feed at weg.rss. The analytics test expects an error report
                // naming that URL.
                Replace(Path.Combine(data, "vv-sybe-oost", "config.json"), "/club.rss", "/weg.rss");
                // Changes only the match entry whose away team is 102, moving its Dag from 6 to
                // 60. AFavouriteWithoutMatchesOfATabsStateShowsNoData relies on this.
                Replace(Path.Combine(data, "vv-sybe-oost", "poules.json"), "\"UitTeamId\":\"102\",\"Dag\":6,", "\"UitTeamId\":\"102\",\"Dag\":60,");
                // The update test checks for this new title to prove the screens read the newer
                // tables.
                Replace(Path.Combine(data, "clubapp", "vertaling.json"), "\"Sleutel\":\"teams_titel\",\"Tekst\":\"Teams\"", "\"Sleutel\":\"teams_titel\",\"Tekst\":\"Alle teams\"");
                Server = new TestServer(0, data);
            }

            /// <summary>
            /// Asserts the text is there before replacing. string.Replace changes every occurrence,
            /// so the search text must be specific enough to hit only the intended entry.
            /// </summary>
            static void Replace(string file, string from, string to)
            {
                var text = File.ReadAllText(file);
                Assert.Contains(from, text);
                File.WriteAllText(file, text.Replace(from, to));
            }

            public void Dispose()
            {
                Server.Dispose();
            }
        }

        /// <summary>
        /// What each `screen` command printed, in order.
        /// </summary>
        static string[] Screens(string output)
        {
            // Splitting on the echoed "$ screen" command leaves the text before the first screen
            // as piece 0, which is skipped. Each later piece is cut at the next echoed command, so
            // only the printed view tree is kept. For example, "$ wait\n$ screen\nA\nB\n$ tap x"
            // gives ["A\nB"].
            return output.Split(new[] { "$ screen\n" }, StringSplitOptions.None).Skip(1).Select(s => s.Split(new[] { "\n$ " }, 2, StringSplitOptions.None)[0]).ToArray();
        }

        static string[] Run(TestServer server, string data, params string[] commands)
        {
            // FirstStart is always prepended, so every command list here begins on the main screen
            // of a freshly chosen club.
            var output = TestDevice.Run(server, data, FirstStart.Concat(commands).ToArray());
            Assert.DoesNotContain("FATAL", output);
            // The full output is appended after the screens. With five `screen` commands, s[0] to
            // s[4] are screens and s[5] is the whole log, used for checks on started activities.
            return Screens(output).Concat(new[] { output }).ToArray();
        }

        [Fact]
        public void MainScreenPanelListsTheFavouritesMatchesAndItsAddListTogglesThem()
        {
            // Screens in order: the empty panel, then row 1 added with the panel closed and
            // reopened, then row 1 toggled off and the feed pulled. After that comes row 1 toggled
            // on with the add list closed, and the PROGRAMMA page. The last command opens the
            // first match with no screen after it.
            var s = Run(_server, TestDevice.NewDataFolder(),
                "tap RightButton", "wait", "screen",
                "tap AddButton", "wait", "item FavorietenMenuList 1", "tap RightButton", "tap RightButton", "wait", "screen",
                "item FavorietenMenuList 1", "refresh base_match_feedrefresher", "wait", "screen",
                "item FavorietenMenuList 1", "tap AddButton", "wait", "screen",
                "page FavorietenPager 1", "wait", "screen",
                "item base_match_list 0", "wait");

            Assert.Contains("TextView FavorietenTitles \"FAVORIETEN\"", s[0]);
            Assert.Contains("tabs: UITSLAGEN | PROGRAMMA", s[0]);
            Assert.Contains(NoFavorites, s[0]);
            Assert.Contains(PanelOpen, s[0]);

            // The add list is open (icon turned) and Sybe Oost 2 is a favourite: opening the panel again shows its result.
            Assert.Contains("AddIcon image add rotated 45", s[1]);
            Assert.Contains("TextView title \"Sybe Oost 2\"", s[1]);
            Assert.Contains("TextView state \"AFG\"", s[1]);
            Assert.DoesNotContain(NoFavorites, s[1]);

            // No longer a favourite: a pull reloads the tab.
            Assert.Contains(NoFavorites, s[2]);

            // A favourite again, and closing the list refreshes the tabs.
            Assert.Contains("AddIcon image add\n", s[3]);
            Assert.DoesNotContain("FavorietenMenuList", s[3]);
            // The literal includes the newline and the next line's indentation, so it holds only
            // if rating "2" is the view printed right after the title. A change to the device's
            // indent width breaks it.
            Assert.Contains("TextView title \"SYBE OOST 2\"\n                      TextView rating \"2\"", s[3]);
            Assert.Contains("TextView title \"SC MEERWOLD 3\"", s[3]);
            Assert.Contains("TextView result_1 \"G\"", s[3]);

            Assert.Contains("page 1 \"PROGRAMMA\"", s[4]);
            Assert.Contains("TextView state \"12:00\"", s[4]);
            Assert.Contains("TextView title \"SV ZANDPAD 2\"", s[4]);
            // s[5] is the full output, because the last command has no `screen` after it.
            Assert.Contains("» activity started: MatchDetailScreen", s[5]);
        }

        [Fact]
        public void DetailScreensOpenAndCloseThePanelByButtonAndDrag()
        {
            // Screens in order: the teams screen, the panel opened by button, a 30-pixel drag, a
            // 300-pixel drag, and a -300-pixel drag. Then the panel is opened on four detail
            // screens: a team from list 0, list_key 0, list_key 3, and a home feed item.
            var s = Run(_server, TestDevice.NewDataFolder(),
                "tap LeftButton", "item Menu 2", "wait", "item list_key 1", "wait", "screen",
                "tap rightMenuButton", "wait", "screen",
                "drag touchAreaRight 0 30", "wait", "screen",
                "drag touchAreaRight 0 300", "wait", "screen",
                "drag touchAreaRight 0 -300", "wait", "screen",
                "tap rightMenuButton", "item list 0", "wait", "tap rightMenuButton", "wait", "screen",
                "back", "back", "wait", "item list_key 0", "wait", "tap rightMenuButton", "wait", "screen",
                "back", "wait", "item list_key 3", "wait", "tap rightMenuButton", "wait", "screen",
                "back", "wait", "tap LeftButton", "item Menu 0", "wait", "item listview 1", "wait", "tap rightMenuButton", "wait", "screen");

            Assert.StartsWith("activity TeamsScreen", s[0]);
            Assert.Contains("WebView Banner page \"\" images http://media.clubdata.example/img/banner-header.png", s[0]);
            Assert.DoesNotContain("leftMenuButton", s[0]);
            Assert.DoesNotContain("FAVORIETEN", s[0]);

            Assert.Contains("RelativeLayout rightMenu\n", s[1]);
            Assert.Contains(NoFavorites, s[1]);
            Assert.Contains(PanelOpen, s[1]);
            // A short drag leaves the panel open, a long drag closes it, and a long drag the other
            // way opens it again.
            Assert.Contains(PanelOpen, s[2]);
            Assert.DoesNotContain(PanelOpen, s[3]);
            Assert.Contains(PanelOpen, s[4]);

            var names = new[] { "TeamDetailScreen", "ClubDetailScreen", "CanceledDetailScreen", "FeedDetailScreen" };
            // s[5 + i] are the detail screens in the order the script opens them, matching the
            // names array.
            for (var i = 0; i < names.Length; i++)
            {
                Assert.StartsWith("activity " + names[i], s[5 + i]);
                Assert.Contains("FAVORIETEN", s[5 + i]);
                Assert.Contains(PanelOpen, s[5 + i]);
            }
            // The third detail screen shows the banner holder and the feed detail screen does not.
            Assert.Contains("BannerHolder", s[7]);
            Assert.DoesNotContain("BannerHolder", s[8]);
        }

        [Fact]
        public void ASuccessfulStartStartsTheUpdateTimerAndTheScreensReadTheTablesAnUpdateBrought()
        {
            var data = TestDevice.NewDataFolder();
            // The first run leaves its club choice and accepted terms in the data folder, so the
            // second run starts straight on the main screen without FirstStart.
            Run(_server, data);
            Assert.Contains("### START UPDATE TIMER ###", TestDevice.LastLog);

            // Same data folder, other server. The waits let the update run before the teams screen
            // is opened, and the title then comes from the patched translation.
            var s = TestDevice.Run(_other.Server, data, "wait", "wait 7", "wait", "tap LeftButton", "item Menu 2", "wait", "item list_key 1", "wait", "screen");
            Assert.Contains("### START UPDATE TIMER ###", TestDevice.LastLog);
            Assert.Contains("TextView titel \"Alle teams\"", Screens(s)[0]);
        }

        [Fact]
        public void ScreensAreTrackedUnderTheirAnalyticsNamesAndAFeedFailureIsReported()
        {
            var data = TestDevice.NewDataFolder();
            // Runs on OtherServer so the club feed points at weg.rss and its refresh produces the
            // warning checked below.
            Run(_other.Server, data, "tap LeftButton", "item Menu 2", "wait", "item list_key 1", "wait");

            // Splits each log line into at most three parts on spaces and keeps the third, so
            // names with spaces such as "Club kiezen" stay whole.
            var hits = File.ReadAllLines(Path.Combine(data, "analytics.log")).Select(l => l.Split(new[] { ' ' }, 3)[2]).ToList();
            // Splash banner hits are dropped. Distinct keeps first occurrences in order, so this
            // checks the order in which each screen was first tracked.
            Assert.Equal(new[] { "Club kiezen", "Voorwaarden", "Home", "Hoofdmenu", "Teams", "sybedex.TeamsScreen" }, hits.Where(h => h != "sybedex.SplashBannerScreen").Distinct());

            var report = File.ReadAllText(Path.Combine(data, "insights.log"));
            Assert.Contains("Warning: XmlFeedParserBase.Refresh : RSSFeed Error ", report);
            Assert.Contains("Config:Code=vv-sybe-oost", report);
            Assert.Contains("URL=http://feeds.clubdata.example/vv-sybe-oost/weg.rss", report);
        }

        [Fact]
        public void AFavouriteWithoutMatchesOfATabsStateShowsNoData()
        {
            // Adds row 1 (Sybe Oost 2, per the first test) and closes the add list. OtherServer
            // moved that team's match, so the PROGRAMMA page has nothing to show.
            var s = Run(_other.Server, TestDevice.NewDataFolder(),
                "tap RightButton", "tap AddButton", "wait", "item FavorietenMenuList 1", "tap AddButton", "wait", "page FavorietenPager 1", "wait", "screen");

            Assert.Contains("page 1 \"PROGRAMMA\"", s[0]);
            Assert.Contains("no_data_text \"GEEN GEGEVENS BESCHIKBAAR\"", s[0]);
        }
    }
}
