/*
 * Drives the app through the teams menu and the screens it opens, and checks what the device
 * printed. ToTeams puts the fixed first-start path in front of each test's commands. After cuts
 * the output at a command's echo, and InOrder checks that texts follow each other there. Each test
 * passes a new data folder, and only the favourites test reuses it for a second run.
 * TeamsWithoutDataTests gets its own server through OtherData, over a changed copy of the sample
 * data.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// The teams menu and the screens it opens, from the launcher through the console device, on the sample club.
    /// </summary>
    public class TeamsTests : IClassFixture<TestServer>
    {
        /// <summary>
        /// The star icon's tint as the device prints it: after a star tap the starred team shows
        /// ClubColour and the others show Grey.
        /// </summary>
        const string ClubColour = "tinted #ff1e5aa8", Grey = "tinted #ffcccccc";

        readonly TestServer _server;

        public TeamsTests(TestServer server)
        {
            _server = server;
        }

        /// <summary>The first start (club picked, terms accepted), the side menu's teams item, then the commands.</summary>
        internal static string ToTeams(TestServer server, string data, params string[] commands)
        {
            // The club pick and terms steps only appear on a first start, so the folder given must
            // be new. The test's commands follow, so the output begins with this whole path, which
            // After and InOrder skip past.
            var start = new[] { "wait", "grant", "wait", "wait", "item club_select_list 3", "wait", "tap layout1", "tap button1", "wait", "tap LeftButton", "item Menu 2", "wait" };
            return TestDevice.Run(server, data, start.Concat(commands).ToArray());
        }

        /// <summary>Asserts that the parts occur in the text in this order.</summary>
        internal static void InOrder(string text, params string[] parts)
        {
            // Each search starts where the previous part ended, so the parts must appear in order
            // without overlapping: for "a b a" and the parts "b", "a", b is found at 2, then a is
            // searched from 3 and found at 4.
            int at = 0;
            foreach (var part in parts)
            {
                var found = text.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, "\"" + part + "\" not found (in this order) in:\n" + text);
                at = found + part.Length;
            }
        }

        /// <summary>The text from the last line that starts with the command on.</summary>
        static string After(string output, string command)
        {
            // LastIndexOf takes the last echo of the command, so for a repeated command such as
            // screen it gives the final one; a command missing from the output gives -1, and
            // Substring then throws ArgumentOutOfRangeException.
            return output.Substring(output.LastIndexOf("$ " + command, StringComparison.Ordinal));
        }

        [Fact]
        public void TeamsMenuShowsClubOverviewCategoriesAndCancellationsAndEachOpensItsScreen()
        {
            // Opens the overview, the JEUGD row and the cancellations row in turn, and back
            // returns to the menu between them.
            var output = ToTeams(_server, TestDevice.NewDataFolder(), "screen", "item list_key 0", "wait", "back",
                "wait", "item list_key 2", "wait", "screen", "back", "wait", "item list_key 3", "wait");

            InOrder(output, "$ screen", "ListView list_key", "row 0: LinearLayout", "title \"Cluboverzicht\"", "row 1: LinearLayout",
                "title \"SENIOREN\"", "row 2: LinearLayout", "title \"JEUGD\"", "row 3: LinearLayout", "title \"Afgelastingen\"", "$ item list_key 0");
            // A new folder has no starred team, so the menu has no favourites row.
            Assert.DoesNotContain("Favorieten", output);
            InOrder(output, "$ item list_key 0", "» activity started: ClubDetailScreen", "$ item list_key 2", "» activity started: TeamsScreen",
                "title \"Sybe Oost JO13-1\"", "title \"Sybe Oost MO15-1\"", "$ item list_key 3", "» activity started: CanceledDetailScreen");
        }

        [Fact]
        public void StarMakesATeamFavouriteAtOnceAndAfterARestartAndATapOpensTheTeam()
        {
            var data = TestDevice.NewDataFolder();
            // Opens the SENIOREN teams, taps the first star, opens the second team, then goes back
            // twice to the menu.
            var first = ToTeams(_server, data, "item list_key 1", "wait", "tap iconholder", "screen", "item list 1", "wait", "screen", "back", "back", "wait", "screen");

            InOrder(After(first, "tap iconholder"), "title \"Sybe Oost 1\"", "icon image star " + ClubColour, "title \"Sybe Oost 2\"", "icon image star " + Grey);
            InOrder(After(first, "item list 1"), "» activity started: TeamDetailScreen", "headerTitle \"Sybe Oost 2\"");
            // The last screen dump is the menu after both backs, and it now has the favourites row
            // between JEUGD and the cancellations.
            InOrder(After(first, "screen"), "title \"JEUGD\"", "title \"Favorieten\"", "title \"Afgelastingen\"");

            // The second run on the same folder goes straight to the main screen. With the
            // favourites row added, list_key 3 is that row and the cancellations move to 4.
            var second = TestDevice.Run(_server, data, "wait", "wait 6", "wait", "tap LeftButton", "item Menu 2", "wait", "item list_key 3", "wait", "screen",
                "tap iconholder", "screen", "back", "wait", "screen");
            var favourites = After(second, "item list_key 3");
            InOrder(favourites, "» activity started: TeamsScreen", "title \"Sybe Oost 1\"", "icon image star " + ClubColour, "$ tap iconholder", "icon image star " + Grey);
            // Before the star is tapped again, the favourites list holds only the team starred in
            // the first run.
            Assert.DoesNotContain("Sybe Oost 2", favourites.Substring(0, favourites.IndexOf("$ tap iconholder", StringComparison.Ordinal)));
            // The final dump is the menu after the unstarring, and it again has no favourites row.
            Assert.DoesNotContain("Favorieten", After(second, "screen"));
        }

        [Fact]
        public void TeamDetailShowsItsCompetitionsAndFourTabsRefreshesThemAndOpensAMatch()
        {
            // Opens the first senior team, dumps each of the four tabs, refreshes the programme,
            // opens its first match, goes back and picks the second competition in the spinner.
            var output = ToTeams(_server, TestDevice.NewDataFolder(), "item list_key 1", "wait", "item list 0", "wait", "screen",
                "page pager 1", "screen", "page pager 2", "screen", "page pager 3", "refresh WorkBucketsRetry", "wait", "screen",
                "item MemberListView 0", "wait", "screen", "back", "item spinner 1", "wait", "page pager 0", "screen");

            // the team page: the opponents newest first, a result with its score, a match to come with its time, the statistics
            InOrder(After(output, "item list 0"), "headerTitle \"Sybe Oost 1\"", "selected 0 of 2", "title \"Competitie\"",
                "tabs: TEAM | UITSLAGEN | STAND | PROGRAMMA", "page 0 \"TEAM\"", "ListItemTitle \"VV HEIDEBLOEM\"", "LeftDigit \"14\"", "RightDigit \"30\"",
                "Ranking \"3\"", "ListItemTitle \"VV DEXHOVEN\"", "LeftDigit \"2\"", "CenterDigit \"-\"", "RightDigit \"1\"", "Ranking \"2\"", "GameOne \"W\"", "$ page pager 1");
            // results newest first under day headers, the ranking by period, the programme oldest first
            var results = After(output, "page pager 1");
            InOrder(results, "page 1 \"UITSLAGEN\"", "match_home \"Sybe Oost 1\"", "match_tijd \"4-2\"", "match_away \"RKVV Lindeoord\"",
                "match_home \"VV Dexhoven\"", "match_tijd \"2-1\"", "match_away \"Sybe Oost 1\"", "$ page pager 2");
            InOrder(After(output, "page pager 2"), "page 2 \"STAND\"", "ListItemTitle \"STAND\"", "Ranking \"1\"", "ListItemTitle \"Sybe Oost 1\"",
                "ListItemTitle \"PERIODE 1\"", "ListItemTitle \"PERIODE 2\"", "$ page pager 3");
            InOrder(After(output, "page pager 3"), "page 3 \"PROGRAMMA\"", "match_home \"FC Kleiwijk\"", "match_tijd \"14:30\"", "match_away \"Sybe Oost 1\"",
                "match_home \"Sybe Oost 1\"", "match_away \"SV Zandpad\"", "$ item MemberListView 0");
            // Nothing after the move to the programme tab may print the refreshing marker,
            // including the output of the refresh itself.
            Assert.DoesNotContain("[refreshing]", After(output, "page pager 3"));
            InOrder(After(output, "item MemberListView 0"), "» activity started: MatchDetailScreen", "clubName \"FC KLEIWIJK\"", "clubName \"SYBE OOST 1\"",
                "subtitle \"SPORTPARK KLEIWIJK\"");
            // another competition: the tabs hold the cup's matches
            var cup = After(output, "item spinner 1");
            InOrder(cup, "selected 1 of 2", "title \"Beker\"", "page 0 \"TEAM\"", "ListItemTitle \"SC MEERWOLD\"", "ListItemTitle \"RKVV LINDEOORD\"");
            Assert.DoesNotContain("VV DEXHOVEN", cup);
        }

        [Fact]
        public void ClubOverviewListsRecentResultsAndProgrammeUnderDayHeadersAndOpensAMatch()
        {
            var output = ToTeams(_server, TestDevice.NewDataFolder(), "item list_key 0", "wait", "screen", "page pager 1", "wait", "screen", "item list 1", "wait", "screen");

            // three matches of one day under one header, then today's cancelled one under another
            var results = After(output, "item list_key 0");
            // The text is cut at the next command, so the header count below covers only the
            // results page.
            results = results.Substring(0, results.IndexOf("$ page pager 1", StringComparison.Ordinal));
            InOrder(results, "title_text \"Cluboverzicht\"", "tabs: UITSLAGEN | PROGRAMMA", "page 0 \"UITSLAGEN\"", "header: LinearLayout",
                "\"SC Meerwold JO13-1\"", "team_stats_game_information \"2-2\"", "\"Sybe Oost MO15-1\"", "\"VV Dexhoven\"", "information \"2-1\"", "\"Sybe Oost 1\"",
                "header: LinearLayout", "information \"AFG\"");
            // Splitting on the header text gives one piece more than there are headers: two
            // headers give three pieces, so the count is 2.
            Assert.Equal(2, results.Split(new[] { "header: LinearLayout" }, StringSplitOptions.None).Length - 1);
            InOrder(After(output, "page pager 1"), "page 1 \"PROGRAMMA\"", "\"FC Kleiwijk MO15-2\"", "information \"AFG\"", "\"Sybe Oost 1\"", "information \"20:00\"", "\"SC Meerwold\"");
            // Row 1 of the programme list opens the 20:00 match against SC Meerwold.
            InOrder(After(output, "item list 1"), "» activity started: MatchDetailScreen", "state \"20:00\"", "clubName \"SYBE OOST 1\"", "clubName \"SC MEERWOLD\"");
        }

        [Fact]
        public void CancellationsListTheClubsCancelledMatchesAndATapOpensOne()
        {
            var output = ToTeams(_server, TestDevice.NewDataFolder(), "item list_key 3", "wait", "screen", "item List 1", "wait", "screen");

            var list = After(output, "item list_key 3");
            // The text is cut at the next command, so the row checks below cover only the list.
            list = list.Substring(0, list.IndexOf("$ item List 1", StringComparison.Ordinal));
            InOrder(list, "ContentTitle \"Afgelastingen\"", "row 0: LinearLayout", "\"Sybe Oost 2\"", "information \"AFG\"", "row 1: LinearLayout",
                "\"FC Kleiwijk MO15-2\"", "information \"AFG\"", "\"Sybe Oost MO15-1\"");
            Assert.DoesNotContain("row 2:", list);
            InOrder(After(output, "item List 1"), "» activity started: MatchDetailScreen", "state \"AFG\"", "clubName \"FC KLEIWIJK MO15-2\"", "clubName \"SYBE OOST MO15-1\"");
        }
    }

    /// <summary>
    /// The sample club with a team that plays in no competition and without cancelled matches.
    /// </summary>
    public class TeamsWithoutDataTests : IClassFixture<TeamsWithoutDataTests.OtherData>
    {
        /// <summary>
        /// A class fixture with its own server over a changed data copy. It uses the internal
        /// constructor, so unlike the shared TestServer it sets no process-wide proxy.
        /// </summary>
        public sealed class OtherData : IDisposable
        {
            /// <summary>
            /// The initializer runs Copy before the server starts, so the server reads the changed
            /// files.
            /// </summary>
            public readonly TestServer Server = new TestServer(0, Copy());

            public void Dispose()
            {
                Server.Dispose();
            }

            static string Copy()
            {
                string to = TestServer.CopyOfSampleData();
                var club = Path.Combine(to, "vv-sybe-oost");
                // Assumes teams.json ends in a JSON array. The trailing whitespace and the closing
                // bracket are cut, the new team is appended with a leading comma, and the bracket
                // is put back, so "[{A}]" becomes "[{A},{team 103}]".
                var teams = File.ReadAllText(Path.Combine(club, "teams.json")).TrimEnd().TrimEnd(']');
                File.WriteAllText(Path.Combine(club, "teams.json"), teams + ",{\"TeamId\":\"103\",\"Name\":\"Sybe Oost 3\",\"Categorie\":\"Senioren\",\"Wedstrijddag\":\"zondag\"}]");
                // Replace drops each exact occurrence of the property together with its trailing
                // comma, and the test then expects no cancellations row.
                File.WriteAllText(Path.Combine(club, "poules.json"), File.ReadAllText(Path.Combine(club, "poules.json")).Replace("\"Exception\":\"AFG\",", ""));
                return to;
            }
        }

        readonly TestServer _server;

        public TeamsWithoutDataTests(OtherData data)
        {
            _server = data.Server;
        }

        [Fact]
        public void NoCancellationsRowWithoutCancelledMatchesAndATeamWithoutCompetitionsShowsTheNoDataPanel()
        {
            // Row 2 of the senior list is the appended team, after Sybe Oost 1 and 2.
            var output = TeamsTests.ToTeams(_server, TestDevice.NewDataFolder(), "screen", "item list_key 1", "wait", "item list 2", "wait", "screen");

            TeamsTests.InOrder(output, "title \"JEUGD\"", "$ item list_key 1");
            Assert.DoesNotContain("Afgelastingen", output);
            var detail = output.Substring(output.IndexOf("$ item list 2", StringComparison.Ordinal));
            TeamsTests.InOrder(detail, "» activity started: TeamDetailScreen", "headerTitle \"Sybe Oost 3\"", "LinearLayout thereIsNoData", "empty_list_title \"");
            // The no-data panel comes without the tab strip and without the competition spinner.
            Assert.DoesNotContain("PagerSlidingTabStrip", detail);
            Assert.DoesNotContain("Spinner", detail);
        }
    }
}
