/*
 * Tests for the match detail screen, run through the console device against the shared server.
 * FirstStart takes the permission answer as an argument, so the map tests can run with it granted
 * or denied. It returns the whole run's output passed through Lines, which drops indentation so a
 * view and the views printed after it can be matched as one text. A cup match is reached through
 * TeamsTests.ToTeams. The upload test writes a PNG, watches the server's upload folder, and starts
 * the same data folder again to see the upload listed.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// The match detail screen through the console device: its header, info, map, media with upload, and sharing.
    /// </summary>
    public class MatchDetailTests : IClassFixture<TestServer>
    {
        readonly TestServer _server;

        public MatchDetailTests(TestServer server)
        {
            _server = server;
        }

        /// <summary>A first start (permission answered, the sample club, the terms) and then the given commands;
        /// there `tap state` opens the home page's first score card, the match playing now: SYBE OOST 1 - RKVV LINDEOORD.</summary>
        string FirstStart(string data, string permission, params string[] commands)
        {
            // The second entry is the answer to the permission request, such as "grant" or "deny".
            var start = new[] { "wait", permission, "wait", "item club_select_list 3", "wait", "tap layout1", "tap button1", "wait" };
            return Lines(TestDevice.Run(_server, data, start.Concat(commands).ToArray()));
        }

        /// <summary>The printed screen without its indents, so that a view and its next siblings can be looked for together.</summary>
        static string Lines(string output)
        {
            // Trimming every line makes multi-line expectations independent of nesting depth. "row
            // 0: LinearLayout\nTextView title" matches however deep the row is printed.
            return string.Join("\n", output.Split('\n').Select(line => line.Trim()));
        }

        [Fact]
        public void TheHeaderShowsTheScoreCardAndThreeTabsAndInfoTheMatchDetails()
        {
            var screen = FirstStart(TestDevice.NewDataFolder(), "grant", "tap state", "wait", "screen");

            Assert.Contains("» activity started: MatchDetailScreen", screen);
            Assert.Contains("TextView state \"4-2\"\nTextView competitionName \"2E KLASSE C\"", screen);
            Assert.Contains("ImageView flag image http://media.clubdata.example/img/logo-sybe-oost.png\n"
                + "FocusTextView clubName \"SYBE OOST 1\"\nTextView rating \"1\"\n"
                + "TextView team1 \"V\"\nTextView team2 \"G\"\nTextView team3 \"W\"\nTextView team4 \"W\"", screen);
            Assert.Contains("ImageView flag image http://media.clubdata.example/img/logo-lindeoord.png\n"
                + "FocusTextView clubName \"RKVV LINDEOORD\"\nTextView rating \"5\"\n"
                + "TextView team1 \"G\"\nTextView team2 \"V\"\nTextView team3 \"W\"\nTextView team4 \"G\"", screen);
            // Tab indexes used below: 1 is LOCATIE and 2 is MEDIA.
            Assert.Contains("ViewPager match_pager page 0 of 3, tabs: DETAILS | LOCATIE | MEDIA", screen);
            Assert.Contains("row 0: LinearLayout\nTextView title \"DATUM\"", screen);
            Assert.Contains("TextView title \"AANVANG\"", screen);
            Assert.Contains("TextView title \"COMPETITIE\"\nTextView subtitle \"2E KLASSE C\"", screen);
            Assert.Contains("TextView title \"ACCOMMODATIE\"\nTextView subtitle \"SPORTPARK DE SYBE\"", screen);
            Assert.Contains("TextView title \"VELD\"\nTextView subtitle \"VELD 2\"", screen);
            Assert.Contains("row 5: LinearLayout\nTextView title \"SCHEIDSRECHTER\"\nTextView subtitle \"K. SMIT\"", screen);
            Assert.DoesNotContain("LayoutNoData", screen);
        }

        [Fact]
        public void TheMapShowsTheVenueAndTheDrivingTimeFromHereAndItsButtonOpensTheRoute()
        {
            // The device position is set before the match opens, so the travel estimate is
            // computed from 52.2, 6.85.
            var screen = FirstStart(TestDevice.NewDataFolder(), "grant", "location 52.2 6.85", "tap state", "wait",
                "page match_pager 1", "wait", "screen", "tap LocationButton", "wait");

            Assert.Contains("MapView mapView map at 52.2215,6.8937 zoom 16, markers 52.2215,6.8937\n"
                + "TextView LocationName \"Sportpark De Sybe\"\nTextView LocationAddress \"Sybeweg 1\"\nTextView LocationZipcode \"7000 AB OOSTSYBE\"", screen);
            Assert.Contains("TextView DistanceValue \"4 MIN.(VANAF HUIDIGE LOCATIE)\"", screen);
            // The route link has the device position as start (saddr) and the venue as destination
            // (daddr).
            Assert.Contains("» outside app: action android.intent.action.VIEW, data http://maps.google.com/maps?saddr=52.2,6.85&daddr=52.2215,6.8937", screen);
        }

        [Fact]
        public void AMatchOfTwoOtherClubsOfThePouleOpensWithTheHomeTeamsGroundOnTheMap()
        {
            // From the teams screen: team list row 1, its first team, spinner entry 1, pager page
            // 1, and member row 1 open a cup match between two other clubs. Then the LOCATIE tab
            // is shown.
            var screen = Lines(TeamsTests.ToTeams(_server, TestDevice.NewDataFolder(), "location 52.2 6.85", "item list_key 1", "wait", "item list 0", "wait",
                "item spinner 1", "wait", "page pager 1", "item MemberListView 1", "wait", "page match_pager 1", "wait", "screen"));

            Assert.Contains("» activity started: MatchDetailScreen", screen);
            Assert.Contains("TextView state \"0-2\"\nTextView competitionName \"BEKER POULE B\"", screen);
            Assert.Contains("FocusTextView clubName \"SC MEERWOLD\"", screen);
            Assert.Contains("FocusTextView clubName \"RKVV LINDEOORD\"", screen);
            Assert.Contains("MapView mapView map at 52.3502,6.7455 zoom 16, markers 52.3502,6.7455\nTextView LocationName \"Sportpark Meerwold\"", screen);
            Assert.Contains("TextView DistanceValue \"20 MIN.(VANAF HUIDIGE LOCATIE)\"", screen);
        }

        [Fact]
        public void WithLocationOffATapOnTheEstimateOpensTheLocationSettingsAndBackWithAPositionItShowsTheTime()
        {
            // With location off, the first dialog is answered negatively. Tapping the estimate
            // shows a dialog whose positive answer opens the location settings. A position is then
            // set and Back returns to the screen, which is printed again.
            var screen = FirstStart(TestDevice.NewDataFolder(), "grant", "location off", "tap state", "wait",
                "dialog negative", "page match_pager 1", "wait", "screen", "tap EstimateLayout", "wait", "dialog positive", "wait",
                "location 52.2 6.85", "back", "wait", "screen");

            // Both screens are in the same output, so the unavailable text and the later time are
            // each found.
            Assert.Contains("TextView DistanceValue \"Locatie niet beschikbaar\"", screen);
            // An echoed "$ wait" may come before the dialog or not, depending on when the dialog
            // is printed.
            Assert.Matches("\\$ tap EstimateLayout\n(\\$ wait\n)?» dialog shown: title \"Locatie niet beschikbaar\"", screen);
            Assert.Contains("» outside app: action android.settings.LOCATION_SOURCE_SETTINGS", screen);
            Assert.Contains("TextView DistanceValue \"4 MIN.(VANAF HUIDIGE LOCATIE)\"", screen);
        }

        [Fact]
        public void WithoutLocationPermissionTheMapPageShowsOnlyTheVenue()
        {
            var screen = FirstStart(TestDevice.NewDataFolder(), "deny", "tap state", "wait", "page match_pager 1", "wait", "screen");

            Assert.Contains("TextView LocationName \"Sportpark De Sybe\"", screen);
            Assert.DoesNotContain("MapView", screen);
            Assert.DoesNotContain("EstimateLayout", screen);
            Assert.DoesNotContain("LocationButton", screen);
        }

        [Fact]
        public void MediaIsGroupedPerHourAndTheAddButtonIsNotThereForACupMatch()
        {
            // The first screen is a played match (member row 4) on its MEDIA tab. The second is
            // member row 0 after spinner entry 1, a cup match, also on MEDIA.
            var screen = FirstStart(TestDevice.NewDataFolder(), "grant", "tap LeftButton", "item Menu 2", "wait", "item list_key 1", "wait",
                "item list 0", "wait", "item MemberListView 4", "wait", "page match_pager 2", "wait", "screen",
                "back", "wait", "item spinner 1", "wait", "item MemberListView 0", "wait", "page match_pager 2", "wait", "screen");
            // The first "$ back" divides the output into the played match's part and the cup
            // match's part.
            var played = screen.Substring(0, screen.IndexOf("$ back"));
            var cup = screen.Substring(screen.IndexOf("$ back"));

            Assert.Contains("FocusTextView clubName \"VV DEXHOVEN\"", played);
            // On the played match a button line comes right before the media refresher, and the
            // cup part has no such line.
            Assert.Matches("LinearLayout button[^\n]*\nScrollChildSwipeRefreshLayout feedRefresher", played);
            Assert.Contains("row 0: LinearLayout\nImageView iconBackground\nImageView iconImage image Media\nTextView timeText", played);
            Assert.Contains("ImageView mediaImage image http://media.clubdata.example/img/video-1.png\nLinearLayout\n"
                + "ImageView mediaImage image http://media.clubdata.example/img/photo-3.png\nrow 1:", played);
            // The played part must end with these two images, so photo-2 and photo-1 are the last
            // media printed.
            Assert.EndsWith("ImageView mediaImage image http://media.clubdata.example/img/photo-2.png\nLinearLayout\n"
                + "ImageView mediaImage image http://media.clubdata.example/img/photo-1.png\n", played);

            Assert.Contains("TextView competitionName \"BEKER POULE B\"", cup);
            Assert.DoesNotContain("LinearLayout button", cup);
            Assert.Contains("LinearLayout nodata\nTextView textView1 \"GEEN GEGEVENS BESCHIKBAAR\"", cup);
        }

        [Fact]
        public void APickedPhotoAndAFilmedVideoAreUploadedAndListedOnTheNextStart()
        {
            var data = TestDevice.NewDataFolder();
            var picture = Path.Combine(data, "picture.png");
            // A 1200×900 PNG in the data folder serves as the picked photo and as the captured
            // video file.
            using (var bitmap = new Bitmap(1200, 900))
                bitmap.Save(picture, ImageFormat.Png);
            // Files already in the upload folder are recorded so that only this test's uploads are
            // counted.
            var before = Directory.GetFiles(_server.UploadFolder, "vv-sybe-oost_c119_*");

            // Dialog item 1 picks the PNG from the gallery. Item 0 opens the camera and Back
            // leaves it without a file. Item 2 starts a video capture, and the picked PNG is its
            // result.
            var upload = FirstStart(data, "grant", "tap state", "wait",
                "page match_pager 2", "wait", "tap button", "wait", "dialog 1", "wait", "pick " + picture, "wait",
                "tap button", "wait", "dialog 0", "wait", "back", "wait",
                "tap button", "wait", "dialog 2", "wait", "pick " + picture, "wait");

            Assert.Contains("» dialog shown: title \"Media toevoegen\", items 0 \"MAAK FOTO\", 1 \"KIES BESTAANDE FOTO\", 2 \"MAAK VIDEO\", 3 \"KIES BESTAANDE VIDEO\"", upload);
            Assert.Contains("» outside app: chooser \"Kies uit galerie...\" for action android.intent.action.GET_CONTENT, type image/*", upload);
            Assert.Contains("» outside app: action android.media.action.VIDEO_CAPTURE", upload);
            var uploads = Directory.GetFiles(_server.UploadFolder, "vv-sybe-oost_c119_*").Except(before).ToList();
            // Two uploads show that the camera path that was backed out of uploaded nothing.
            Assert.Equal(2, uploads.Count);
            using (var photo = Image.FromFile(uploads.Single(f => f.Contains("_photos_"))))
            {
                Assert.Equal(ImageFormat.Jpeg, photo.RawFormat);
                // The photo is sent as JPEG at 800×600, the same 4:3 shape as the 1200×900 source.
                Assert.Equal(new Size(800, 600), photo.Size);
            }
            // The video is uploaded byte for byte as picked, under an .mp4 name.
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(uploads.Single(f => f.Contains("_videos_") && f.EndsWith(".mp4"))));

            // The same data folder is started again without the first-start steps. After the
            // waits, the match's media tab lists the uploaded photo by its file name under
            // /uploads/.
            var next = Lines(TestDevice.Run(_server, data, "wait", "wait 6", "wait", "tap state", "wait", "page match_pager 2", "wait", "screen"));
            Assert.Contains("ImageView mediaImage image http://media.clubdata.example/uploads/" + Path.GetFileName(uploads.Single(f => f.Contains("_photos_"))), next);
        }

        [Fact]
        public void ShareSendsTheMatchText()
        {
            var screen = FirstStart(TestDevice.NewDataFolder(), "grant", "tap state", "wait", "tap match_share", "wait");

            // The share text is the match, its score, and in parentheses a two-digit day, a word
            // with an optional dot, and a four-digit year.
            Assert.Matches("» outside app: action android.intent.action.SEND, type text/plain, extras \\{android.intent.extra.TEXT=Sybe Oost 1 - RKVV Lindeoord 4-2 \\(\\d\\d \\w+\\.? \\d{4}\\)\\}", screen);
        }
    }
}
