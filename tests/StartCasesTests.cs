/*
 * These tests drive the app's start through a console device (TestDevice) that talks to
 * TestServer. Most tests prepare a data folder holding a permissions file and a shared-prefs XML,
 * start the device, wait for "»" log lines, send taps and other commands, and then read the prefs
 * back to see what the app stored. Some tests run a server of their own, on another port or over a
 * copied and altered data folder, to give the app no connection, a broken table or missing sponsor
 * images. The shared server's request log is used to count sponsor downloads. Each device session
 * is disposed by its using block before the next one starts or before the prefs are read.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// Each case of the app's start (splash, terms, splash banner, club list) through the console device.
    /// </summary>
    public class StartCasesTests : IClassFixture<TestServer>
    {
        /// <summary>
        /// These are the two location permissions, one per line, as permissions.txt holds them on a
        /// device where location was granted.
        /// </summary>
        const string Location = "android.permission.ACCESS_FINE_LOCATION\nandroid.permission.ACCESS_COARSE_LOCATION\n";
        readonly TestServer _server;

        public StartCasesTests(TestServer server)
        {
            _server = server;
        }

        /// <summary>
        /// A data folder as an earlier start leaves it: the location granted, the club saved (or none), the terms seen or not.
        /// </summary>
        static string Started(string club, bool termsSeen)
        {
            // A fresh folder is made on each call, so tests never share prefs.
            var data = TestDevice.NewDataFolder();
            File.WriteAllText(Path.Combine(data, "permissions.txt"), Location);
            Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
            // A null club concatenates as an empty element. An empty conditions value means the
            // terms are not accepted; the terms test expects "" before the box is ticked.
            File.WriteAllText(Path.Combine(data, "shared_prefs", "sybedex2.xml"), "<map><string name=\"clubcode\">" + club
                + "</string><string name=\"conditions\">" + (termsSeen ? "true" : "") + "</string></map>");
            return data;
        }

        static string Setting(string data, string name)
        {
            // This returns the value of the first string element with that name, or null when
            // there is none.
            return XDocument.Load(Path.Combine(data, "shared_prefs", "sybedex2.xml")).Root.Elements("string")
                .Where(e => (string)e.Attribute("name") == name).Select(e => e.Value).FirstOrDefault();
        }

        static string Menu(TestDevice.Session device)
        {
            // After a wait, the left button opens the side menu, and the screen dump is returned.
            device.Send("wait", "tap LeftButton");
            return device.Screen();
        }

        /// <summary>
        /// The sponsor images the server gave, leaving out its first requests.
        /// </summary>
        string[] SponsorDownloads(int skip)
        {
            // The shared server logs requests across the tests of this class, so the requests made
            // before the test are skipped.
            return _server.Requests.Skip(skip).Where(r => r.Contains("/img/sponsor-")).ToArray();
        }

        [Fact]
        public void AClubBuildTakesItsClubFromThePackageNameAndASavedClubKeepsAUniversalBuildUniversal()
        {
            // The empty folder has no permission and no prefs, so the app asks for the permission
            // first.
            var data = TestDevice.NewDataFolder();
            // The package name marks a club build. Its club comes from that name, so the terms
            // follow without the club list.
            using (var device = TestDevice.Start(_server, data, "nl.freed.vv_sybe_oost"))
            {
                device.Await("» permission request");
                device.Send("grant");
                Assert.DoesNotContain("ClubSelectScreen", device.Await("» activity started: ConditionsActivity"));
                // Tapping layout1 toggles the terms box, and button1 goes on.
                device.Send("wait", "tap layout1", "tap button1");
                device.Await("» activity started: MainActivity");
                var menu = Menu(device);
                Assert.Contains("TextView titleText \"TEAMS\"", menu);
                // The club build's menu has no settings item, while the universal build started
                // next on the same folder has one.
                Assert.DoesNotContain("INSTELLINGEN", menu);
            }
            Assert.Equal("vv-sybe-oost", Setting(data, "clubcode"));

            // With no package this is the universal build, and the saved club leads straight to
            // the splash banner.
            using (var device = TestDevice.Start(_server, data))
            {
                Assert.DoesNotContain("ClubSelectScreen", device.Await("» activity started: SplashBannerScreen"));
                device.Send("wait", "tap button1");
                device.Await("» activity started: MainActivity");
                Assert.Contains("TextView titleText \"INSTELLINGEN\"", Menu(device));
            }
        }

        [Fact]
        public void TheLocationIsStoredOffWhenDeniedAndOnWhenGrantedAndTheStartGoesOnEitherWay()
        {
            var data = TestDevice.NewDataFolder();
            // The same folder is reused. The "location" setting is "" after deny and "true" after
            // grant, and both runs reach the club list.
            foreach (var answer in new[] { "deny", "grant" })
            {
                using (var device = TestDevice.Start(_server, data))
                {
                    device.Await("» permission request");
                    device.Send(answer);
                    device.Await("» activity started: ClubSelectScreen");
                }
                Assert.Equal(answer == "grant" ? "true" : "", Setting(data, "location"));
            }
        }

        [Fact]
        public void WithoutAConnectionTheStartOffersARetryThatGoesOnOnceTheServerIsBack()
        {
            // Binding to port 0 lets the system pick a free port. Stopping at once leaves it
            // closed, so the device finds no server there.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (var device = TestDevice.Start(port, _server.CertificateFile, Started(null, false)))
            {
                device.Await("» dialog shown: message \"error_geen_verbinding\", positive \"error_opnieuw_proberen\"");
                // A server started on that same port with a null data folder lets the retry
                // succeed.
                using (new TestServer(port, null))
                {
                    device.Send("dialog positive");
                    device.Await("» activity started: ClubSelectScreen");
                }
            }
        }

        [Fact]
        public void AFailedUpdateOfTheClubAppTablesOffersARetryAndTheTablesComeBeforeTheClubList()
        {
            // The clubs list and the club app tables are copied from the sample, then the
            // translation table is replaced with "{", which is not valid JSON, so the update
            // fails.
            var serverData = TestDevice.NewDataFolder();
            Directory.CreateDirectory(Path.Combine(serverData, "clubapp"));
            File.Copy(Path.Combine(_server.DataFolder, "clubs.json"), Path.Combine(serverData, "clubs.json"));
            foreach (var table in Directory.GetFiles(Path.Combine(_server.DataFolder, "clubapp")))
                File.Copy(table, Path.Combine(serverData, "clubapp", Path.GetFileName(table)));
            var translations = Path.Combine(serverData, "clubapp", "vertaling.json");
            var good = File.ReadAllText(translations);
            File.WriteAllText(translations, "{");

            using (var server = new TestServer(0, serverData))
            using (var device = TestDevice.Start(server, Started(null, false)))
            {
                device.Await("» dialog shown: title \"error_onbekend\", positive \"error_opnieuw_proberen\"");
                // The table is restored before the retry is pressed, so the second update succeeds
                // and the club list opens afterwards.
                File.WriteAllText(translations, good);
                device.Send("dialog positive");
                device.Await("» activity started: ClubSelectScreen");
                Assert.Contains("TextView header_title \"Kies je club\"", device.Screen());
            }
        }

        [Fact]
        public void AnUnknownClubAndOneWithoutSubscriptionShowTheirMessageAndOkForgetsTheClubAndOpensTheClubList()
        {
            var unknown = Started(null, false);
            // The package name belongs to a club the server does not know.
            using (var device = TestDevice.Start(_server, unknown, "nl.freed.fc_onbekend"))
            {
                device.Await("» dialog shown: message \"Deze club is niet gevonden.\", positive \"Oké\"");
                device.Send("dialog positive");
                device.Await("» activity started: ClubSelectScreen");
            }
            // Pressing OK clears the saved club code to "".
            Assert.Equal("", Setting(unknown, "clubcode"));

            var data = Started("sv-sybe-west", true);
            using (var device = TestDevice.Start(_server, data))
            {
                device.Await("» dialog shown: message \"Deze club heeft geen abonnement op de app.\", positive \"Oké\"");
                device.Send("dialog positive");
                device.Await("» activity started: ClubSelectScreen");
            }
            Assert.Equal("", Setting(data, "clubcode"));
            // With the code cleared, the next start goes straight to the club list.
            using (var device = TestDevice.Start(_server, data))
                device.Await("» activity started: ClubSelectScreen");
        }

        [Fact]
        public void TheSplashBannerClosesInTheClubColourAndTheSplashSponsorsAreDownloadedOnce()
        {
            var data = Started("vv-sybe-oost", true);
            // Only requests made after this point count as downloads by this test.
            int before = _server.Requests.Length;
            // The same folder starts twice as the universal build and once as a club build.
            foreach (var package in new[] { null, null, "nl.freed.vv_sybe_oost" })
            {
                using (var device = TestDevice.Start(_server, data, package))
                {
                    device.Await("» activity started: SplashBannerScreen");
                    device.Send("wait");
                    // The close button uses the club's colour, written with an ff alpha byte.
                    Assert.Contains("Button button1 \"SLUITEN\" background #ff1e5aa8", device.Screen());
                    device.Send("back");
                    device.Await("» activity started: MainActivity");
                    device.Send("wait");
                }
                // Three on the first start; a sponsor shown before comes from the database.
                var downloads = SponsorDownloads(before);
                Assert.InRange(downloads.Length, 3, 4);
                // Distinct shows that no sponsor image was downloaded twice across the three
                // starts.
                Assert.Equal(downloads.Length, downloads.Distinct().Count());
            }
        }

        [Fact]
        public void SponsorImagesThatCannotBeDownloadedAreLeftOutAndTheStartGoesOn()
        {
            // A copy of the sample data with the sponsor images deleted makes each sponsor
            // download fail.
            var copy = TestServer.CopyOfSampleData();
            foreach (var image in Directory.GetFiles(Path.Combine(copy, "images"), "sponsor-*"))
                File.Delete(image);
            using (var server = new TestServer(0, copy))
            {
                // "wait 6" gives the splash banner time to close by itself before the output is
                // checked.
                var output = TestDevice.Run(server, Started("vv-sybe-oost", true), "wait", "wait 6", "wait");

                Assert.Contains("» activity started: MainActivity", output);
                Assert.DoesNotContain("FATAL EXCEPTION", output);
            }
        }

        [Fact]
        public void TheTermsGoOnOnlyWhenTickedIgnoreBackAndAreRememberedOnceAccepted()
        {
            var data = Started("vv-sybe-oost", false);
            using (var device = TestDevice.Start(_server, data))
            {
                device.Await("» activity started: ConditionsActivity");
                // Tapping button1 without a tick does nothing, layout1 tapped twice ticks the box
                // and then unticks it, and back is ignored, so the screen stays on the terms.
                device.Send("wait", "tap button1", "tap layout1", "tap layout1", "tap button1", "back", "wait");
                var unticked = device.Screen();
                Assert.Contains("activity ConditionsActivity", unticked);
                Assert.Contains("De club-app toont gegevens van je club.", unticked);
                Assert.Contains("CheckBox cb1 [ ]", unticked);
                // The button is drawn at half alpha while the box is unticked.
                Assert.Contains("Button button1 \"VERDER\" alpha 0.5", unticked);
                Assert.Equal("", Setting(data, "conditions"));

                device.Send("tap cb1");
                var ticked = device.Screen();
                Assert.Contains("CheckBox cb1 [x]", ticked);
                Assert.Contains("Button button1 \"VERDER\" background", ticked);
                device.Send("tap button1");
                device.Await("» activity started: MainActivity");
            }
            Assert.Equal("true", Setting(data, "conditions"));
        }

        [Fact]
        public void TheSplashBannerGoesToTheMainScreenAfterFiveSecondsOrAtOnceAndOnlyOnceByItsCloseButtonAndBackThenLeavesTheApp()
        {
            var data = Started("vv-sybe-oost", true);
            using (var device = TestDevice.Start(_server, data))
            {
                device.Await("» activity started: SplashBannerScreen");
                // Timing starts once the banner activity is seen.
                var shown = Stopwatch.StartNew();
                Assert.Contains("WebView webview page \"\" images http://media.clubdata.example/img/banner-splash.png", device.Screen());
                device.Await("» activity started: MainActivity", 15);
                // The 4 to 10 second range allows slack around the five-second timer.
                Assert.InRange(shown.Elapsed.TotalSeconds, 4, 10);
                // Back from the main screen leaves the app.
                device.Send("wait", "back", "wait");
                Assert.Contains("(home screen: no activity of the app is open)", device.Screen());
            }
            using (var device = TestDevice.Start(_server, data))
            {
                device.Await("» activity started: SplashBannerScreen");
                device.Send("wait", "tap button1");
                device.Await("» activity started: MainActivity", 4);
                // Waiting past five seconds checks that the banner's timer does not open the main
                // screen a second time after the close button already did.
                device.Send("wait 6");
                device.Screen();
                // Match here is the regular-expression match, and exactly one start of
                // MainActivity must appear in the whole output.
                Assert.Single(Regex.Matches(device.Output, "activity started: MainActivity").Cast<Match>());
            }
        }

        [Fact]
        public void TheFirstClubListIsSortedByNameWithLogosAndBackDoesNotLeaveIt()
        {
            using (var device = TestDevice.Start(_server, Started(null, false)))
            {
                device.Await("» activity started: ClubSelectScreen");
                device.Send("wait", "back", "wait");
                var list = device.Screen();
                Assert.Contains("activity ClubSelectScreen", list);
                // The titles are read in screen order and must already be sorted by name.
                Assert.Equal(new[] { "SC Meerwold", "SV Sybe West", "VV Dexhoven", "VV Sybe Oost" },
                    Regex.Matches(list, "titleView \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                Assert.Equal(4, Regex.Matches(list, "imageView1 image http://media.clubdata.example/img/logo-").Count);
            }
        }

        [Fact]
        public void TheSettingsItemOpensTheClubListWhichBackLeavesAndAPickedClubStartsAgainThroughSplashAndTerms()
        {
            var data = Started("vv-sybe-oost", true);
            using (var device = TestDevice.Start(_server, data))
            {
                device.Await("» activity started: SplashBannerScreen");
                device.Send("wait", "tap button1");
                device.Await("» activity started: MainActivity");
                // The settings item's row number is taken from the menu dump by its icon.
                var settings = Regex.Match(Menu(device), "row (\\d+): \\w+\\s+ImageView iconImage image Settingsico").Groups[1].Value;
                device.Send("item Menu " + settings);
                device.Await("» activity started: ClubSelectScreen");
                device.Send("wait", "back");
                // Back finishes the club list and returns to the main screen.
                device.Await("» activity finished: ClubSelectScreen");

                // The same club again: its menu and pages, just reset, come again before the terms.
                device.Send("tap LeftButton", "item Menu " + settings);
                device.Await("» activity started: ClubSelectScreen");
                // Entry 3 is the fourth club in the sorted list, the same club as before.
                device.Send("wait", "item club_select_list 3");
                // Picking the club starts again through SplashActivity and the terms, even though
                // the terms were accepted earlier.
                device.Await("» activity started: SplashActivity");
                device.Await("» activity started: ConditionsActivity");
                device.Send("wait");
                Assert.Contains("De club-app toont gegevens van je club.", device.Screen());
                device.Send("tap layout1", "tap button1");
                device.Await("» activity started: MainActivity");
                Assert.Contains("TextView titleText \"TEAMS\"", Menu(device));
            }
            // The saved club code is unchanged after the restart.
            Assert.Equal("vv-sybe-oost", Setting(data, "clubcode"));
        }
    }
}
