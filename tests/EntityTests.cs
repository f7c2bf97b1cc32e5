/*
 * Tests of the data layer that need no server: match dates, states and texts, club and favourite
 * flags, match details and share text, media and news items, RSS parsing under a Dutch culture,
 * AppResult continuations and the category lookup. Every test starts with TestEnvironment.Init.
 * Several tests assign AppData.Teams or toggle favourites, which is shared state, so the class
 * sits in the "app" collection, whose tests xUnit runs one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.SAL;
using Xunit;

namespace SybeDex.Tests
{
    /// <summary>
    /// The data layer's rules that need no server.
    /// </summary>
    [Collection("app")]
    public class EntityTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this Init runs before every test, not once
        /// for the class.
        /// </summary>
        public EntityTests()
        {
            TestEnvironment.Init();
        }

        /// <summary>
        /// Builds a match whose Datum and Tijd are the given moment as yyyy-MM-dd and HH:mm, with
        /// home team "1" (Sybe) and away team "2" (Gasten). It returns MatchBase, so tests that
        /// need Match members cast it back.
        /// </summary>
        static MatchBase MatchAt(DateTime date, string thuis = "1", string uit = "2")
        {
            return new Match { Datum = date.ToString("yyyy-MM-dd"), Tijd = date.ToString("HH:mm"), ThuisTeamId = thuis, UitTeamId = uit, ThuisClub = "Sybe", UitClub = "Gasten" };
        }

        [Fact]
        public void MatchDateCombinesDatumAndTijd()
        {
            Assert.Equal(new DateTime(2026, 3, 5, 14, 30, 0), new MatchBase { Datum = "2026-03-05", Tijd = "14:30" }.Date);
            // Without a Tijd the Date is midnight of the Datum.
            Assert.Equal(new DateTime(2026, 3, 5), new MatchBase { Datum = "2026-03-05" }.Date);
        }

        [Fact]
        public void MatchStateAndTextFollowTheClock()
        {
            // The three moments are tomorrow, half an hour ago and yesterday. The test expects a
            // match that started 30 minutes ago to count as Live and one a day old as Result, so a
            // change to how State reads the clock must keep both of these on the same side.
            var future = MatchAt(DateTime.Now.AddDays(1));
            var live = MatchAt(DateTime.Now.AddMinutes(-30));
            var played = MatchAt(DateTime.Now.AddDays(-1));
            live.PuntenTeam1 = played.PuntenTeam1 = "3";
            live.PuntenTeam2 = played.PuntenTeam2 = "1";

            Assert.Equal(MatchState.Schedule, future.State);
            // A scheduled match shows its start time; a live one shows "PuntenTeam1-PuntenTeam2",
            // here "3-1"; and a set Exception replaces the text of a played match.
            Assert.Equal(future.Tijd, future.StateText);
            Assert.Equal(MatchState.Live, live.State);
            Assert.Equal("3-1", live.StateText);
            Assert.Equal(MatchState.Result, played.State);
            played.Exception = "AFG";
            Assert.Equal("AFG", played.StateText);
        }

        [Fact]
        public void ClubFlagsAndCompetitionComeFromTheLoadedTeams()
        {
            var competitie = new Competitie { CompId = "c1", ClassName = "3e klasse" };
            // Team "1" is the only loaded team and has two competitions. The match should find
            // "c1" among the competitions of the team named by ClubTeamId, and find none once
            // ClubTeamId is "9", a team that is not loaded. The home team id "1" makes the home
            // side, and a ranking for team "1", count as of the club.
            AppData.Teams = new List<Team> { new Team { TeamId = "1", Competities = new List<Competitie> { new Competitie { CompId = "c0" }, competitie } } };
            var match = MatchAt(DateTime.Now);
            match.ClubTeamId = "1";
            match.CompId = "c1";

            Assert.Same(competitie, match.Competitie);
            Assert.True(match.ThuisTeamIsOfClub);
            Assert.False(match.UitTeamIsOfClub);
            Assert.True(new Ranking { TeamId = "1" }.IsOfClub);
            match.ClubTeamId = "9";
            Assert.Null(match.Competitie);
        }

        [Fact]
        public void FavouriteTeamsMarkTeamsAndTheirMatches()
        {
            var match = (Match)MatchAt(DateTime.Now, "fav-thuis", "fav-uit");
            Assert.False(match.IsFavorite);

            // Only the away team is made a favourite, and that is enough to mark the match. The
            // second toggle removes it again, which leaves the shared favourites as they were for
            // the other tests.
            DataManager.FavoriteToggle("fav-uit");
            Assert.True(match.IsFavorite);
            Assert.True(new Team { TeamId = "fav-uit" }.IsFavorite);
            Assert.True(DataManager.HasFavorites());

            DataManager.FavoriteToggle("fav-uit");
            Assert.False(match.IsFavorite);
        }

        [Fact]
        public void MatchDetailsListOnlyKnownFactsAndShareTextNamesBothClubs()
        {
            var match = (Match)MatchAt(new DateTime(2026, 3, 5, 14, 30, 0));
            match.Veld = "2";
            match.PuntenTeam1 = "2";
            match.PuntenTeam2 = "2";

            // Only the facts that were set appear, in this order; the scores are not among the
            // details but do appear in the share text, together with both club names and a Dutch
            // date.
            Assert.Equal(new[] { "Datum", "Aanvang", "Veld" }, match.Details.Keys.ToArray());
            Assert.Equal("Sybe - Gasten 2-2 (05 mrt. 2026)", match.ShareMatchText);
        }

        [Fact]
        public void MediaTypeAndDateDecideItsNewsItem()
        {
            var upload = new DateTime(2026, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            // UploadTime holds Unix seconds of a UTC moment, and Date is expected to give it back
            // in local time.
            var photo = new Media { Type = "photos", UploadTime = (long)(upload - new DateTime(1970, 1, 1)).TotalSeconds };
            var video = new Media { Type = "videos", UploadTime = photo.UploadTime - 60 };

            Assert.Equal(upload.ToLocalTime(), photo.Date);
            Assert.Equal(NewsItemType.YOUTUBE, video.NewsType);
            Assert.Equal(NewsItemType.UNKNOWN, new Media { Type = "audio" }.NewsType);

            // A news item made from media takes the INSTAGRAM type because of the photo, and the
            // photo's date. The photo is both first in the list and 60 seconds newer than the
            // video, so this test does not tell which of the two rules picks the date.
            var item = new NewsItem(new List<Media> { photo, video });
            Assert.Equal(NewsItemType.INSTAGRAM, item.Type);
            Assert.Equal(photo.Date, item.Date);
            Assert.Equal(2, item.Media.Count);
        }

        [Fact]
        public void NewsItemsFromMatchesRssAndTweets()
        {
            var match = (Match)MatchAt(new DateTime(2026, 3, 5, 14, 30, 0));
            var fromMatch = new NewsItem(match);
            Assert.Equal(NewsItemType.Match, fromMatch.Type);
            Assert.Equal("Sybe - Gasten", fromMatch.Title);
            Assert.Equal(match.StateText, fromMatch.Info);

            var entry = new RSSEntry { Title = "Nieuws", Content = "<p>Hallo <b>leden</b></p>", Published = new DateTime(2026, 3, 4) };
            var fromRss = new NewsItem(entry);
            Assert.Equal(NewsItemType.RSS, fromRss.Type);
            // The SubTitle is the Content with its HTML tags removed, while Html still contains
            // the raw Content.
            Assert.Equal("Hallo leden", fromRss.SubTitle);
            Assert.Equal(entry.Published, fromRss.Date);
            Assert.Contains(entry.Content, entry.Html);

            var tweet = new Tweet { Gebruiker = "sybe", Tekst = "Winst!", Datum = new DateTime(2026, 3, 3) };
            var fromTweet = new NewsItem(tweet);
            Assert.Equal(NewsItemType.TWITTER, fromTweet.Type);
            Assert.Equal(tweet.Datum, fromTweet.Date);
            Assert.Contains("Winst!", tweet.Html);
        }

        [Fact]
        public void NewsItemTypesParseBackFromTheirNames()
        {
            // Each enum value must parse back from its own name, so values can be stored as text.
            foreach (NewsItemType type in Enum.GetValues(typeof(NewsItemType)))
                Assert.Equal(type, (NewsItemType)Enum.Parse(typeof(NewsItemType), type.ToString()));
        }

        [Fact]
        public void RssFeedTextIsParsedIntoEntries()
        {
            var file = Path.Combine(TestEnvironment.DataFolder, "feed.xml");
            // The file starts with a byte order mark and a space before the XML declaration. The
            // first item has every field; the second has only a title; the third has a pubDate in
            // the EST zone.
            File.WriteAllText(file, "\uFEFF <?xml version=\"1.0\"?><rss><channel><item><title>Een</title><description>&lt;p&gt;tekst&lt;/p&gt;</description><link>http://x.example/1</link>"
                + "<pubDate>Mon, 02 Mar 2026 10:00:00 +0000</pubDate><enclosure url=\"http://x.example/1.jpg\" /></item><item><title>Twee</title></item>"
                + "<item><title>Drie</title><pubDate>Tue, 03 Mar 2026 09:30:00 EST</pubDate></item></channel></rss>");
            var parser = new RSSParser(new RSSFeed { Bron = new Uri(file).AbsoluteUri, Bronvermelding = "Clubblad" });

            // on a Dutch phone, whose month names differ
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The culture is switched only around Refresh and restored in finally, so a failing
            // parse cannot leave nl-NL on the thread for later tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("nl-NL");
            try
            {
                parser.Refresh();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(3, parser.AllItems.Count);
            var first = parser.AllItems[0];
            Assert.Equal("<p>tekst</p>", first.Content);
            Assert.Equal("http://x.example/1.jpg", first.Image);
            Assert.Equal("Clubblad", first.FeedSource);
            Assert.NotNull(first.Published);
            // An item without a pubDate gets a null Published instead of failing the parse. For
            // the EST item the test expects the clock time as written, 9:30.
            Assert.Null(parser.AllItems[1].Published);
            Assert.Equal(new DateTime(2026, 3, 3, 9, 30, 0), parser.AllItems[2].Published);
        }

        [Fact]
        public void AppResultRunsTheContinuationThatFitsTheOutcome()
        {
            var success = new System.Threading.ManualResetEventSlim();
            var failed = new System.Threading.ManualResetEventSlim();
            int result = 0;
            bool failedRanSuccess = false;
            // The work runs asynchronously, so each outcome sets an event and the asserts wait up
            // to five seconds for it. The failing work must run OnError and never OnSuccess.
            AppData.PerformWork(() => 42).OnSuccess(r => { result = r; success.Set(); });
            AppData.PerformWork(() => { throw new InvalidOperationException("kapot"); }).OnSuccess(() => failedRanSuccess = true).OnError(e => failed.Set());

            Assert.True(success.Wait(5000));
            Assert.Equal(42, result);
            Assert.True(failed.Wait(5000));
            Assert.False(failedRanSuccess);

            var cancelled = new System.Threading.ManualResetEventSlim();
            // A task that is already cancelled must still reach OnCancelled.
            new AppResult<int>(System.Threading.Tasks.Task.FromCanceled<int>(new System.Threading.CancellationToken(true))).OnCancelled(r => cancelled.Set());
            Assert.True(cancelled.Wait(5000));
        }

        [Fact]
        public void ACategoryListsItsTeamsAndLeavesOutATeamWithoutOne()
        {
            AppData.Teams = new List<Team> { new Team { TeamId = "1", Categorie = "Senioren" }, new Team { TeamId = "2" } };

            // The lookup with lowercase "senioren" is expected to find the team in "Senioren", and
            // the team without a category is left out, so Single finds exactly one team.
            Assert.Equal("1", AppData.GetTeamsCategorie("senioren").Wait().Result.Single().TeamId);
        }
    }
}
