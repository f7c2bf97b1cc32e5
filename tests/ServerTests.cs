// Tests of the app's data jobs against the replacement for the servers the app calls (stubs/Server and its sample clubs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using SybeDex.BL;
using SybeDex.BL.Managers;
using SybeDex.DAL;
using SybeDex.DAL.Data;
using SybeDex.SAL;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// Each job as the app calls it, through AppData, ApiParserDWS, ApiParser and UpdateManager. The sample data:
    /// vv-sybe-oost (subscribed), sv-sybe-west (no subscription), dates relative to today.
    /// </summary>
    [Collection("app")]
    public class ServerTests : IClassFixture<TestServer>
    {
        const string Club = "vv-sybe-oost";
        readonly TestServer _server;

        /// <summary>
        /// xUnit builds a new instance of this class for each test, so this constructor runs before
        /// every test. Each step is skipped when its effect is already in place, so a test that
        /// left another club's session or a foreign team list behind is put back before the next
        /// test starts.
        /// </summary>
        public ServerTests(TestServer server)
        {
            _server = server;
            TestEnvironment.Init();
            // A missing translation is taken as the sign that the club app tables were never
            // stored, so the full update runs once; later instances find the translation and skip
            // it.
            if (DataManager.GetTranslation("DWS_ERROR_9986") == null)
                Assert.True(UpdateManager.Update(Club, true).Result);
            // Init runs again when the parser is bound to another club, for example after a test
            // that inits the unsubscribed club, or when no config is loaded. Wait().Result gives
            // the response, and its Result is the success flag.
            if (ApiParserDWS.Default.ClubCode != Club || AppData.Config == null)
                Assert.True(AppData.Init(Club).Wait().Result.Result);
            // Other tests may leave a team list of their own in the app's static cache.
            if (!AppData.Teams.Any(t => t.TeamId == "101"))
                AppData.Teams = new List<Team>();
        }

        /// <summary>
        /// Single throws when the id is missing or appears twice, so every test that calls this
        /// helper also checks that the team exists exactly once.
        /// </summary>
        static Team Team(string id)
        {
            return AppData.GetTeams().Wait().Result.Single(t => t.TeamId == id);
        }

        /// <summary>
        /// The league used by the programme, results, ranking and statistics tests. The team's
        /// other competition, c5, is the cup checked in the match detail test.
        /// </summary>
        static Competitie League()
        {
            return Team("101").Competities.Single(c => c.CompId == "c1");
        }

        [Fact]
        public void InitOpensASessionWithTheClubsConfig()
        {
            // The session is cleared first so the test shows that Init gets a new one and does not
            // keep an old one.
            ApiParserDWS.Default.SessionId = "";
            var response = AppData.Init(Club).Wait().Result;

            Assert.True(response.Result);
            Assert.Equal(DataResponseType.Succes, response.Type);
            var config = AppData.Config;
            Assert.False(string.IsNullOrEmpty(ApiParserDWS.Default.SessionId));
            // Init stores the session id in the config as PHPSESSID as well, so the two must
            // agree.
            Assert.Equal(ApiParserDWS.Default.SessionId, config.PHPSESSID);
            Assert.Equal("VV Sybe Oost", config.Clubnaam);
            // The colour is six uppercase hex digits, with no leading '#'.
            Assert.Matches("^[0-9A-F]{6}$", config.Kleuren.Background1);
            Assert.True(config.Appsponsors.Count >= 4);
            // The config holds exactly two feeds, one with Prof_rss "0" and one with "1". The news
            // feed test then checks that only the non-prof entries reach the feed.
            Assert.Equal(new[] { "0", "1" }, config.Rss.Select(r => r.Prof_rss).OrderBy(p => p));
            Assert.False(string.IsNullOrEmpty(config.ShareTwitter));
            Assert.Equal(config.Appsponsors.Count, AppData.GetSponsors().Count);
        }

        [Fact]
        public void InitOfAnUnknownClubOrOneWithoutSubscriptionGivesItsMessage()
        {
            // Neither call throws. Each failure comes back with Result false, type Message and the
            // server's text. The next test's constructor re-inits the subscribed club because
            // ClubCode was left on another club.
            var unknown = AppData.Init("vv-bestaat-niet").Wait().Result;
            var unsubscribed = AppData.Init("sv-sybe-west").Wait().Result;

            Assert.False(unknown.Result);
            Assert.Equal(DataResponseType.Message, unknown.Type);
            Assert.Equal("Deze club is niet gevonden.", unknown.Message);
            Assert.False(unsubscribed.Result);
            Assert.Equal("Deze club heeft geen abonnement op de app.", unsubscribed.Message);
        }

        [Fact]
        public void ASessionTheServerNoLongerKnowsIsRenewed()
        {
            // The server does not know this session id. The request must renew the session and
            // retry, so the list still fills and the new id is copied into the config.
            ApiParserDWS.Default.SessionId = "verlopen";

            var matches = AppData.GetMatchesRecent(true).Wait().Result;

            Assert.NotEmpty(matches);
            Assert.NotEqual("verlopen", ApiParserDWS.Default.SessionId);
            Assert.Equal(ApiParserDWS.Default.SessionId, AppData.Config.PHPSESSID);
        }

        [Fact]
        public void WithoutASessionEachRequestEndsAndTheListsAreEmpty()
        {
            // a club without subscription gets no session, so the server answers "session unknown" to each request
            ApiParserDWS.Default.Init("sv-sybe-west");
            // The id is emptied so that no session left by the subscribed club can answer for the
            // unsubscribed one.
            ApiParserDWS.Default.SessionId = "";
            try
            {
                // The raw parser reports SessieVerlopen. The AppData calls below turn the same
                // failure into an empty string, empty lists or null instead of an exception.
                Assert.Equal(ApiParserDWS.ResultCode.SessieVerlopen, ApiParserDWS.Default.GetAPIList<Match>(true).ResultCode);
                Assert.Equal("", ApiParserDWS.Default.GetBannerUrl());
                Assert.Empty(AppData.GetMatchesRecent(false, MatchState.Result).Wait().Result);
                Assert.Empty(AppData.GetMediaMatch("c119").Wait().Result);
                Assert.Null(AppData.GetPage("1").Wait().Result);
            }
            finally
            {
                // The finally block restores the subscribed club's session even when an assert
                // fails, because the parser and AppData are static and shared with every later
                // test.
                Assert.True(AppData.Init(Club).Wait().Result.Result);
            }
        }

        [Fact]
        public void TeamsComeWithTheirCompetitionsInTwoCategories()
        {
            // Emptying the cache forces a fetch, so the counts below come from the server and not
            // from a list left by another test.
            AppData.Teams = new List<Team>();
            var teams = AppData.GetTeams().Wait().Result;

            Assert.Equal(4, teams.Count);
            Assert.All(teams, t => Assert.NotEmpty(t.Competities));
            // Each competition carries the id of the team it was fetched under.
            Assert.All(teams.SelectMany(t => t.Competities.Select(c => new { t.TeamId, c })), x => Assert.Equal(x.TeamId, x.c.TeamId));
            Assert.Equal(new[] { "c1", "c5" }, Team("101").Competities.Select(c => c.CompId).OrderBy(c => c));
            // The categories are "Jeugd" and "Senioren". The lookup with lowercase "jeugd" still
            // finds 2 of the 4 teams, so the category match ignores case.
            Assert.Equal(new[] { "Jeugd", "Senioren" }, AppData.GetTeamsCategories().Wait().Result.OrderBy(c => c));
            Assert.Equal(2, AppData.GetTeamsCategorie("jeugd").Wait().Result.Count);
        }

        [Fact]
        public void ProgrammeRunsOldestFirstAndResultsNewestFirst()
        {
            var program = AppData.GetProgram("101", League(), true).Wait().Result;
            var results = AppData.GetResults("101", League(), true).Wait().Result;

            Assert.True(program.Count > 1 && results.Count > 1);
            Assert.Equal(program.Select(m => m.Date).OrderBy(d => d), program.Select(m => m.Date));
            Assert.Equal(results.Select(m => m.Date).OrderByDescending(d => d), results.Select(m => m.Date));
            Assert.All(program, m => Assert.Equal(MatchState.Schedule, m.State));
            Assert.All(results, m => Assert.Matches("^[0-9]+-[0-9]+$", m.StateText));
            // A match appears in either the programme or the results, never in both.
            Assert.Empty(program.Select(m => m.MatchId).Intersect(results.Select(m => m.MatchId)));
            // The whole poule is served, not only the club team's matches; the team's own view filters them.
            Assert.Contains(results, m => m.ThuisTeamId != "101" && m.UitTeamId != "101");
            // GetTeamInfo keeps only the matches where team 101 plays at home or away, and each
            // match appears once.
            var info = AppData.GetTeamInfo("101", League(), true).Wait().Result;
            Assert.All(info, m => Assert.True(m.ThuisTeamId == "101" || m.UitTeamId == "101"));
            Assert.Equal(info.Count, info.Select(m => m.MatchId).Distinct().Count());
        }

        [Fact]
        public void RankingHasTheStandingThenEachPeriodCountedFromFinishedResults()
        {
            var ranking = AppData.GetRanking("101", League(), true).Wait().Result;
            var results = AppData.GetResults("101", League(), true).Wait().Result.Where(m => m.State == MatchState.Result).ToList();

            // Distinct keeps the order of first appearance, so the rows come as the standing first
            // and then the two periods.
            Assert.Equal(new[] { "Stand", "Periode 1", "Periode 2" }, ranking.Select(r => r.Periode).Distinct());
            foreach (var period in ranking.GroupBy(r => r.Periode))
            {
                // Within each group the positions run from 1 to 6 and the points never rise.
                Assert.Equal(Enumerable.Range(1, 6), period.Select(r => r.Positie));
                Assert.Equal(period.Select(r => r.Punten).OrderByDescending(p => p), period.Select(r => r.Punten));
            }
            foreach (var row in ranking.Where(r => r.Periode == "Stand"))
            {
                // Gespeeld equals the number of finished results in which the team plays on either
                // side. Points are 3 per win plus 1 per draw plus a deduction held as a negative
                // number: 4 wins, 2 draws and -3 give 12 + 2 - 3 = 11.
                Assert.Equal(results.Count(m => m.ThuisTeamId == row.TeamId || m.UitTeamId == row.TeamId), row.Gespeeld);
                Assert.Equal(row.Gewonnen + row.Gelijk + row.Verloren, row.Gespeeld);
                Assert.Equal(3 * row.Gewonnen + row.Gelijk + row.PuntenMindering, row.Punten);
            }
            // At least one team has a deduction, while period rows have none, so a period's points
            // follow from wins and draws alone.
            Assert.Contains(ranking, r => r.PuntenMindering < 0);
            Assert.All(ranking.Where(r => r.Periode != "Stand"), r => Assert.Equal(0, r.PuntenMindering));
        }

        [Fact]
        public void StatisticsGiveBothRanksAndTheLastFourResults()
        {
            // Single requires exactly one live match for team 101.
            var live = AppData.GetMatchesRecent(true, MatchState.Live).Wait().Result.Single(m => m.ClubTeamId == "101");
            var stand = AppData.GetRanking("101", League()).Wait().Result.Where(r => r.Periode == "Stand").ToList();

            var stats = AppData.GetTeamStatistics(live).Wait().Result;

            // Each side's rank in the statistics is its position in the overall standing of the
            // same league.
            Assert.Equal(stand.Single(r => r.TeamId == live.ThuisTeamId).Positie, stats.ThuisTeam.Ranking);
            Assert.Equal(stand.Single(r => r.TeamId == live.UitTeamId).Positie, stats.UitTeam.Ranking);
            Assert.Equal(4, stats.ThuisTeam.Results.Count);
            // The expected form is rebuilt from the results. Results are listed newest first, so
            // Take(4) picks 101's four most recent matches before the live one. The goal
            // difference is negated when 101 plays away: an away score of 2-1 gives (2-1) * -1 =
            // -1, which counts as Verloren.
            var lastFour = AppData.GetResults("101", League()).Wait().Result.Where(m => m.Date < live.Date && (m.ThuisTeamId == "101" || m.UitTeamId == "101")).Take(4)
                .Select(m => Math.Sign((m.PuntenTeam1.ToInt() - m.PuntenTeam2.ToInt()) * (m.ThuisTeamId == "101" ? 1 : -1)))
                .Select(s => s > 0 ? MatchResult.Winst : s == 0 ? MatchResult.Gelijk : MatchResult.Verloren);
            Assert.Equal(lastFour, live.ThuisTeamId == "101" ? stats.ThuisTeam.Results : stats.UitTeam.Results);
        }

        [Fact]
        public void RecentMatchesGiveTheLiveCancelledAndHomeLists()
        {
            var recent = AppData.GetMatchesRecent(true).Wait().Result;
            var live = AppData.GetMatchesRecent(false, MatchState.Live).Wait().Result;
            var cancelled = AppData.GetMatchesCanceled(false).Wait().Result;
            var home = AppData.GetMatchesHome(false).Wait().Result;

            // The recent list holds only the club's teams, dated after today minus 8 days and
            // before today plus 9 days.
            Assert.All(recent, m => Assert.True(AppData.IsTeamOfClub(m.ClubTeamId) && m.Date > DateTime.Today.AddDays(-8) && m.Date < DateTime.Today.AddDays(9)));
            Assert.True(live.Count >= 2);
            Assert.Equal(live.Select(m => m.Date).OrderByDescending(d => d), live.Select(m => m.Date));
            Assert.True(cancelled.Count >= 2);
            // Cancelled matches show "AFG" as their state text, and at least one of them still has
            // the Result state.
            Assert.All(cancelled, m => Assert.Equal("AFG", m.StateText));
            Assert.Contains(cancelled, m => m.State == MatchState.Result);
            Assert.Contains(recent, m => m.State == MatchState.Schedule);
            // The home list has three matches sorted by state, and its first entry is Live, so
            // Live sorts lowest among the states present.
            Assert.Equal(3, home.Count);
            Assert.Equal(home.Select(m => m.State).OrderBy(s => s), home.Select(m => m.State));
            Assert.Equal(MatchState.Live, home[0].State);
        }

        [Fact]
        public void MatchDetailHasItsVenueAndTypeButNoOtherClubsRecords()
        {
            // c119 is a league match and c505 a cup match of the same team.
            var match = AppData.GetMatch("c119", "101", "c1").Wait().Result;
            var cup = AppData.GetMatch("c505", "101", "c5").Wait().Result;

            Assert.Equal("Sportpark De Sybe", match.FacilityNaam);
            Assert.True(match.Lat.IsValidLatitude() && match.Lat != 0 && match.Lon != 0);
            // The detail keys come in this fixed order.
            Assert.Equal(new[] { "Datum", "Aanvang", "Competitie", "Accommodatie", "Veld", "Scheidsrechter" }, match.Details.Keys);
            Assert.Equal(CompetitieType.Onbekend, match.CompetitieType);
            Assert.Equal(CompetitieType.A1, cup.CompetitieType);
            // An unknown match id gives null, not an exception.
            Assert.Null(AppData.GetMatch("c999", "101", "c1").Wait().Result);
            // A path for another club's pages returns error code 9995 and an empty list, not that
            // club's pages.
            var other = ApiParserDWS.Default.GetAPIList<PaginaDWS>("sv-sybe-west/nieuws/pages");
            Assert.Equal("9995", other.Errorcode);
            Assert.Empty(other.List);
        }

        [Fact]
        public void NewsFeedMergesEverySourceNewestFirstWithMediaPerDay()
        {
            // The cache is cleared so the feed is rebuilt from the server.
            AppData.ClearCache();
            var feed = AppData.GetNewsFeed(true).Wait().Result;

            Assert.Equal(feed.Select(n => n.Date).OrderByDescending(d => d), feed.Select(n => n.Date));
            Assert.True(feed.Count(n => n.Type == NewsItemType.RSS) >= 4);
            Assert.True(feed.Count(n => n.Type == NewsItemType.TWITTER) >= 3);
            // Only RSS entries with Prof false reach the feed.
            Assert.All(feed.Where(n => n.Type == NewsItemType.RSS), n => Assert.False(n.RSSEntry.Prof));
            // At least one RSS item has an image and a subtitle with its markup removed.
            Assert.Contains(feed, n => n.RSSEntry != null && n.RSSEntry.Image != null && n.SubTitle.Length > 0 && !n.SubTitle.Contains("<"));
            var media = feed.Where(n => n.Media != null).ToList();
            Assert.Contains(media, n => n.Type == NewsItemType.INSTAGRAM);
            Assert.Contains(media, n => n.Type == NewsItemType.YOUTUBE || n.Media.Any(m => m.Type == "videos"));
            Assert.Contains(media, n => n.Media.Count > 1);
            // Media is grouped per calendar day. Each group covers one day, no two groups share a
            // day, and all of them fall within the last 31 days.
            Assert.All(media, n => Assert.Single(n.Media.Select(m => m.Date.Date).Distinct()));
            Assert.Equal(media.Count, media.Select(n => n.Date.Date).Distinct().Count());
            Assert.All(media, n => Assert.True(n.Date > DateTime.Now.AddDays(-31)));
            // The Instagram group's title is the same translation that the update test reads.
            Assert.Equal("Foto's", media.First(n => n.Type == NewsItemType.INSTAGRAM).Title);
        }

        [Fact]
        public void MatchMediaIsGroupedPerHour()
        {
            // Match c116 gives two groups of two items. Each group falls within one clock hour
            // ("yyyyMMdd HH"), the newer group comes first, and every item carries the match id.
            var groups = AppData.GetMediaMatch("c116").Wait().Result;

            Assert.Equal(2, groups.Count);
            Assert.All(groups, g => Assert.Equal(2, g.Media.Count));
            Assert.All(groups, g => Assert.Single(g.Media.Select(m => m.Date.ToString("yyyyMMdd HH")).Distinct()));
            Assert.True(groups[0].Date > groups[1].Date);
            Assert.All(groups.SelectMany(g => g.Media), m => Assert.Equal("c116", m.MatchId));
        }

        [Fact]
        public void ClubsAreListedByName()
        {
            var clubs = AppData.GetClubs(true).Wait().Result;

            Assert.True(clubs.Count >= 4);
            // The clubs come back already sorted by name.
            Assert.Equal(clubs.Select(c => c.Name).OrderBy(n => n), clubs.Select(c => c.Name));
            Assert.Contains(clubs, c => c.Code == Club);
            Assert.All(clubs, c => Assert.StartsWith("http://", c.Logo));
        }

        [Fact]
        public void PagesAreServedAndFoundById()
        {
            var pages = AppData.GetPages().Wait().Result;

            Assert.True(pages.Count >= 3);
            Assert.All(pages, p => Assert.False(string.IsNullOrEmpty(p.Html)));
            // The second page is looked up so that the check does not pass just by returning the
            // first entry.
            Assert.Equal(pages[1].Title, AppData.GetPage(pages[1].NewsId).Wait().Result.Title);
        }

        [Fact]
        public void BannersComeForTheirKindWithTheRandomNumberFilledIn()
        {
            // The async and the direct banner calls both replace the placeholder with a number
            // after "?r=". The Mobile kind has no banner and gives "".
            string header = AppData.GetBanner(BannerType.Header).Wait().Result;
            string splash = AppData.ApiGetBanner(BannerType.Splash);

            Assert.Contains("banner-header.png?r=", header);
            Assert.Contains("banner-splash.png?r=", splash);
            Assert.DoesNotContain("INSERT_RANDOM_NUMBER_HERE", header + splash);
            Assert.Equal("", AppData.ApiGetBanner(BannerType.Mobile));
        }

        [Fact]
        public void AnUploadAppearsAmongTheMatchMedia()
        {
            // The photo comes from the server's own sample folder, and the same bytes must come
            // back when the uploaded file is downloaded.
            byte[] photo = File.ReadAllBytes(Path.Combine(_server.DataFolder, "images", "photo-1.png"));
            // The count is taken first so that the check afterwards is relative to what was
            // already there.
            int before = AppData.GetMediaMatch("c119").Wait().Result.Sum(g => g.Media.Count);

            ApiParserDWS.Default.SendMedia("c119", new MediaFile { Title = "Sybe - Gasten", Description = "upload_foto_omschrijving".Translate(), Filename = "c119.jpg", Filetype = "image/jpeg", File = Convert.ToBase64String(photo) });
            // Without this step the next read could return the cached list that lacks the upload.
            AppData.ClearCache();
            var media = AppData.GetMediaMatch("c119").Wait().Result.SelectMany(g => g.Media).ToList();

            Assert.Equal(before + 1, media.Count);
            // The upload is the only media item whose URL contains "/uploads/".
            var upload = media.Single(m => m.Url.Contains("/uploads/"));
            Assert.Equal("photos", upload.Type);
            // The server dates the upload at the time it arrives, within five minutes of now.
            Assert.True(Math.Abs((upload.Date - DateTime.Now).TotalMinutes) < 5);
            using (var client = new WebClient())
                Assert.Equal(photo, client.DownloadData(upload.Url));
            // An unknown match id and an empty file each make SendMedia throw.
            Assert.ThrowsAny<Exception>(() => ApiParserDWS.Default.SendMedia("c999", new MediaFile { Filename = "x.jpg", File = Convert.ToBase64String(photo) }));
            Assert.ThrowsAny<Exception>(() => ApiParserDWS.Default.SendMedia("c119", new MediaFile { Filename = "x.jpg", File = "" }));
        }

        [Fact]
        public void UpdateStoresTheClubAppTablesAndReportsIt()
        {
            UpdateFinishedEventArgs finished = null;
            // The handler keeps the event args it receives. It is removed in finally so that later
            // updates in other tests do not write to this local.
            EventHandler handler = (s, e) => finished = e as UpdateFinishedEventArgs;
            UpdateManager.UpdateFinished += handler;
            try
            {
                Assert.True(UpdateManager.Update(Club, true).Result);
            }
            finally
            {
                UpdateManager.UpdateFinished -= handler;
            }

            Assert.True(finished.Success);
            var menu = DataManager.GetMenuItems();
            // The menu types come in this order, with two More entries holding 1 and 4 pages.
            // Feedback and Share are among the pages.
            Assert.Equal("Home News Teams Photos Sponsors More More ShareMenu", string.Join(" ", menu.Select(m => m.Type)));
            Assert.Equal(new[] { 1, 4 }, menu.Where(m => m.Type == ScreenType.More).Select(m => m.Paginas.Count).OrderBy(c => c));
            Assert.Contains(menu.SelectMany(m => m.Paginas), p => p.Type == ScreenType.Feedback);
            Assert.Contains(menu.SelectMany(m => m.Paginas), p => p.Type == ScreenType.Share);
            Assert.Contains("voorwaarden", DataManager.GetPagina("gebruikersvoorwaarden").Html);
            // The stored translations and analytics names are read back through these extension
            // methods.
            Assert.Equal("Foto's", "nieuws_filter_instagram".Translate());
            Assert.Equal("Home", "sybedex.HomeFragment".Analytics());
        }
    }
}
