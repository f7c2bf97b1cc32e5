/*
 * Runs the app twice on one data folder against the shared server fixture. The first run must pass
 * the permission request, club selection and terms screens and reach the main screen's news title.
 * The second run must reach the main screen without the club or terms screens.
 */
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// The app's start from its launcher, through the console device and the replacement server.
    /// </summary>
    public class StartTests : IClassFixture<TestServer>
    {
        readonly TestServer _server;

        public StartTests(TestServer server)
        {
            _server = server;
        }

        [Fact]
        public void FirstStartAsksPermissionClubAndTermsThenTheSecondGoesStraightToTheMainScreen()
        {
            // Both runs get this folder, so the second run's assertions rest on what the first run
            // left in it.
            var data = TestDevice.NewDataFolder();
            var first = TestDevice.Run(_server, data, "wait", "grant", "wait", "wait", "item club_select_list 3", "wait", "wait", "tap layout1", "tap button1", "wait", "tap LeftButton", "screen");

            Assert.Contains("» permission request", first);
            Assert.Contains("» activity started: ClubSelectScreen", first);
            Assert.Contains("» activity started: ConditionsActivity", first);
            Assert.Contains("activity MainActivity", first);
            Assert.Contains("TextView titleText \"NIEUWS\"", first);

            var second = TestDevice.Run(_server, data, "wait", "tap button1", "wait", "screen");
            Assert.DoesNotContain("ClubSelectScreen", second);
            Assert.DoesNotContain("ConditionsActivity", second);
            Assert.Contains("activity MainActivity", second);
        }
    }
}
