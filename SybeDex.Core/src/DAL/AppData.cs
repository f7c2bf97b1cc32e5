/*
 * Static data layer that fetches club data through ApiParserDWS and the RSS and Twitter parsers,
 * keeps it in one shared AppCache, and hands it to callers as AppResult objects. Each public Get
 * method passes a private fetcher to PerformWork, which runs it on a Task, so callers receive a
 * handle rather than data. Fetchers first read the cache under a key built from the club code and
 * a resource path, and call the API only on a miss or a forced refresh. They then stamp, filter or
 * sort the rows and store them with a lifetime in minutes. Init clears the cache before it
 * initialises the parser. CreateCache then fills teams, recent matches and media. The newsfeed
 * methods merge these sources into NewsItem lists sorted by date.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Freed.CacheProvider;
using SybeDex.Common;
using SybeDex.Common.Net;
using SybeDex.BL;
using SybeDex.SAL;
using SybeDex.DAL.Data;
using Xamarin;

namespace SybeDex.DAL
{
	public static class AppData
	{
    /// <summary>
    /// Cache lifetimes in minutes, passed to DateTime.Now.AddMinutes when an entry is stored.
    /// CacheTimeRSS covers both RSS feeds, and CacheTimeMatchesRecent also covers the club list.
    /// Schedule, results and ranking use a fixed five minutes instead of any of these.
    /// CacheTimeMatch applies to single match records.
    /// </summary>
    const int CacheTimeRSS = 5;
    const int CacheTimeTwitter = 5;
    const int CacheTimePagina = 10;
    const int CacheTimeMedia = 6;
    const int CacheTimeMatch = 3;
    const int CacheTimeMatchesRecent = 4;
    /// <summary>
    /// One cache for the whole app, keyed by strings such as club code plus "/recentmatches".
    /// ClearCache empties it, but the static Teams list is held outside it.
    /// </summary>
    private static AppCache Cache = new AppCache();
    /// <summary>
    /// Most fetchers wrap their Cache.Add call in this lock. Reads through Cache.Get are not
    /// locked.
    /// </summary>
    private static readonly object CacheLock = new object();

    /// <summary>
    /// Reads the parser's current Config on every access instead of keeping a copy, so it reflects
    /// whatever the last Init loaded.
    /// </summary>
    public static Config Config
    {
        get { return ApiParserDWS.Default.Config; }
    }
    /// <summary>
    /// Filled lazily by ApiGetTeams and kept for the life of the process. IsTeamOfClub scans it
    /// directly, so it only sees teams after a team call or CreateCache has run.
    /// </summary>
    public static List<Team> Teams = new List<Team>();

    /// <summary>
    /// Attached to each AppResult at the moment PerformWork starts it. Setting this later does not
    /// affect results already created.
    /// </summary>
    public static Action<Exception> TaskErrorReporter = null;

    /// <summary>
    /// Clears the cache first, so data cached for a previous club id is not served after switching.
    /// On failure the message is looked up as a translation key made from "DWS_ERROR_" and the
    /// error code, e.g. code 3 gives "DWS_ERROR_3", and the response type becomes Message with
    /// Result false.
    /// </summary>
    public static AppResult<DataResponse<bool>> Init(string id, bool all = true)
    {
        return PerformWork(() =>
        {
            var response = new DataResponse<bool>(); 

            ClearCache();
            var result = ApiParserDWS.Default.Init(id);

            if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                response.Result = true;
                response.Type = DataResponseType.Succes;
            }
            else
            {
                response.MessageTitle = "";
                response.Message = ("DWS_ERROR_" + result.Errorcode).Translate();
                response.Result = false;
                response.Type = DataResponseType.Message;
            }
            return response;
        });
    }

    /// <summary>
    /// Preloads the cache on a background task: teams and recent matches with a forced refresh, and
    /// media only if not already cached. It returns true whatever the fetches returned; only an
    /// exception inside a fetch surfaces through the AppResult.
    /// </summary>
    public static AppResult<bool> CreateCache()
    {
            return PerformWork(() =>
            {
                ApiGetTeams(true);
                ApiGetMatchesRecent(true);
                ApiGetMedia();
                return true;
            });
    }

    #region CacheClass
    /// <summary>
    /// Generic holder pairing a list with a maximum age through plain get/set properties. It
    /// applies no expiry logic itself.
    /// </summary>
    private class CacheObject<T>
    {
        private List<T> cacheList;
        private TimeSpan maxCacheAge;

        public CacheObject()
        {
        }

        public List<T> CacheList
        {
            get
            {
                return cacheList;
            }
            set
            {
                cacheList = value;
            }
        }

        public TimeSpan MaxCacheAge
        {
            get
            {
                return maxCacheAge;
            }
            set
            {
                maxCacheAge = value;
            }
        }        
    }
    #endregion

    #region Teams
    /// <summary>
    /// Returns the static Teams list if it already has entries, so teams are fetched from the API
    /// once per process unless refresh is true. Refresh swaps in an empty list to force the fetch
    /// path. If the fetch fails, Teams keeps whatever it held, which is the empty list when refresh
    /// was set. An empty successful result is fetched again on the next call.
    /// </summary>
    static List<Team> ApiGetTeams(bool refresh = false)
    {
        if (refresh)
        {
            Teams = new List<Team>();
        }

        if (Teams != null && Teams.Count > 0)
        {
            return Teams;
        }
        else
        {
            ApiParserDWS.ListResponse<Team> result = ApiParserDWS.Default.GetAPIList<Team>(true);
            if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                Teams = result.List;

                if (Teams != null)
                {
                    // Competitions are fetched uncached on every team load. A team whose
                    // Competities is already non-null keeps them; otherwise it receives every
                    // competition with its TeamId. For example, competitions with TeamId "A", "A"
                    // and "B" give team "A" two entries and team "B" one.
                    List<Competitie> competities = ApiGetCompetities();
                    if (competities != null)
                    {
                        foreach (Team team in Teams)
                        {
                            if (team.Competities == null)
                            {
                                team.Competities = new List<Competitie>();
                                foreach (Competitie competitie in competities)
                                {
                                    if (competitie.TeamId == team.TeamId)
                                    {
                                        team.Competities.Add(competitie);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Teams;
        }
    }

    public static AppResult<List<Team>> GetTeams()
    {
        return PerformWork(() =>
        {
            return ApiGetTeams();
        });
    }

    public static AppResult<Team> GetTeam(string teamid)
    {
        return PerformWork(() =>
        {
            // Yields null when no loaded team has this id.
            return ApiGetTeams().Where(item => (item.TeamId == teamid)).FirstOrDefault();
        });
    }

    public static AppResult<List<string>> GetTeamsCategories()
    {
        return PerformWork(() =>
        {
            // Teams without a category are skipped, and each category string appears once.
            return ApiGetTeams().Where(item => (item.Categorie != null)).Select(item => item.Categorie).Distinct().ToList();
        });
    }

    public static AppResult<List<Team>> GetTeamsFavorites()
    {
        return PerformWork(() =>
        {
            return ApiGetTeams().Where(t => t.IsFavorite).ToList();
        });
    }

    /// <summary>
    /// A null or empty categorie returns every team. Select(t =&gt; t).ToList() builds a new list,
    /// so a caller that changes the returned list does not change Teams.
    /// </summary>
    public static AppResult<List<Team>> GetTeamsCategorie(string categorie = "")
    {
        return PerformWork(() =>
        {
            List<Team> teams;
            if (!string.IsNullOrEmpty(categorie))
            {
                // Case-insensitive match on category; a team with no Categorie is left out.
                teams = ApiGetTeams().Where(t => t.Categorie != null && t.Categorie.ToLower().Equals(categorie.ToLower())).ToList();
            }
            else
            {
                teams = ApiGetTeams().Select(t => t).ToList();
            }
            return teams;
        });
    }

    #endregion

    #region Program


    /// <summary>
    /// The cache key doubles as the API path, e.g. club "X", team "T1", District "D", CompId "C",
    /// ClassId "K", PouleId "P" gives "X/competities/T1/D/C/K/P/schedule". nocache forces a fetch,
    /// but if that fetch fails the cached list is still returned. competitie must be non-null
    /// because its fields build the key.
    /// </summary>
    static List<MatchBase> ApiGetProgram(string teamid, Competitie competitie, bool nocache = false)
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/competities/" + teamid + "/" + competitie.District + "/" + competitie.CompId + "/" + competitie.ClassId + "/" + competitie.PouleId + "/schedule";
        List<MatchBase> list = Cache.Get<string, List<MatchBase>>(cachename);
        if (list == null || nocache)
        {
            ApiParserDWS.ListResponse<MatchBase> result = ApiParserDWS.Default.GetAPIList<MatchBase>(cachename, "&weeknummer=A", true);
            if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                list = result.List;
                // Stamps every match with the requesting team and competition so later calls such
                // as statistics know which poule the match came from.
                foreach (MatchBase match in list)
                {
                    match.ClubTeamId = teamid;
                    match.CompId = competitie.CompId;
                    match.District = competitie.District;
                    match.ClassId = competitie.ClassId;
                    match.PouleId = competitie.PouleId;
                }

                // The schedule is kept oldest first, by date then time. This is the reverse of the
                // results order.
                list = list.OrderBy(item => item.Datum).ThenBy(item => item.Tijd).ToList();
                Cache.Add<string, List<MatchBase>>(cachename, list, DateTime.Now.AddMinutes(5), CacheItemPriority.Normal);
            }
        }
        return list;
    }

    public static AppResult<List<MatchBase>> GetProgram(string teamid, Competitie competitie, bool nocache = false)
    {
        return PerformWork(() =>
        {
            return ApiGetProgram(teamid, competitie, nocache);
        });
    }
    #endregion

    #region Results
    /// <summary>
    /// Same key scheme and query as the schedule but with the "/results" suffix. Matches are
    /// stamped the same way, and the list is cached newest first.
    /// </summary>
    static List<MatchBase> ApiGetResults(string teamid, Competitie competitie, bool nocache = false)
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/competities/" + teamid + "/" + competitie.District + "/" + competitie.CompId + "/" + competitie.ClassId + "/" + competitie.PouleId + "/results";
        List<MatchBase> list = Cache.Get<string, List<MatchBase>>(cachename);
        if (list == null || nocache)
        {
            ApiParserDWS.ListResponse<MatchBase> result = ApiParserDWS.Default.GetAPIList<MatchBase>(cachename, "&weeknummer=A", true);
            if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                list = result.List;
                
                foreach (MatchBase match in list)
                {
                    match.ClubTeamId = teamid;
                    match.CompId = competitie.CompId;
                    match.District = competitie.District;
                    match.ClassId = competitie.ClassId;
                    match.PouleId = competitie.PouleId;
                }

                list = list.OrderByDescending(item => item.Datum).ThenByDescending(item => item.Tijd).ToList();
                Cache.Add<string, List<MatchBase>>(cachename, list, DateTime.Now.AddMinutes(5), CacheItemPriority.Normal);
            }
        }
        return list;
    }

    public static AppResult<List<MatchBase>> GetResults(string teamid, Competitie competitie, bool nocache = false)
    {
        return PerformWork(() =>
        {
            return ApiGetResults(teamid, competitie, nocache);
        });
    }
    #endregion

    #region Ranking
    /// <summary>
    /// Ranking rows for the poule under the "/ranking" key, requested with "&amp;periode=A". On a
    /// fresh fetch the period codes are relabelled for display. A cache hit returns the
    /// already-labelled rows, so the relabelling runs once per fetch.
    /// </summary>
    static List<Ranking> ApiGetRanking(string teamid, Competitie competitie, bool nocache = false)
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/competities/" + teamid + "/" + competitie.District + "/" + competitie.CompId + "/" + competitie.ClassId + "/" + competitie.PouleId + "/ranking";
        List<Ranking> list = Cache.Get<string, List<Ranking>>(cachename);
        if (list == null || nocache)
        {
            ApiParserDWS.ListResponse<Ranking> result = ApiParserDWS.Default.GetAPIList<Ranking>(cachename, "&periode=A", true);
            if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                list = result.List;
                foreach (Ranking r in list)
                {
                    // Mapping "S" to "0" makes the overall standing sort ahead of the numbered
                    // periods. For example, rows with Periode "S", "2", "1" sort as "0", "1", "2"
                    // and are then labelled "Stand", "Periode 1", "Periode 2".
                    if (r.Periode == "S")
                    {
                        r.Periode = "0";
                    }
                }

                list = list.OrderBy(r => r.Periode).ThenBy(r => r.Positie).ToList();

                foreach (Ranking r in list)
                {
                    if (r.Periode == "0")
                    {
                        r.Periode = "Stand";
                    }
                    else
                    {
                        r.Periode = "Periode " + r.Periode;
                    }
                }

                lock (CacheLock)
                {
                    Cache.Add<string, List<Ranking>>(cachename, list, DateTime.Now.AddMinutes(5), CacheItemPriority.Normal);
                }
            }
        }
        return list;
    }

    public static AppResult<List<Ranking>> GetRanking(string teamid, Competitie competitie, bool nocache = false)
    {
        return PerformWork(() =>
        {
            return ApiGetRanking(teamid, competitie, nocache);
        });
    }
    #endregion


    #region Teaminfo

    /// <summary>
    /// Builds one newest-first match list for a team by combining results with schedule entries
    /// that have no result yet.
    /// </summary>
    static List<MatchBase> ApiGetTeamInfo(string teamid, Competitie competitie, bool nocache = false)
    {
        List<MatchBase> alllist = new List<MatchBase>();

        // The ranking is fetched only to fill its cache entry; the returned list is discarded.
        ApiGetRanking(teamid, competitie, nocache);

        List<MatchBase> results = ApiGetResults(teamid, competitie, nocache);
        if (results != null)
        {
            alllist = alllist.Union(results).ToList();
        }

        List<MatchBase> program = ApiGetProgram(teamid, competitie, nocache);
        if (program != null)
        {
            // Drops schedule entries whose MatchId already appears in the results, so a played
            // match shows once, with its result. When results is null, nothing is dropped.
            program = program.Where(item => results == null || !results.Select(x => x.MatchId).Contains(item.MatchId)).ToList();

            alllist = alllist.Union(program).ToList();
        }


        // The poule lists include other teams' matches, so only matches where this team plays home
        // or away are kept.
        alllist = alllist.Where(item => item.ThuisTeamId == teamid || item.UitTeamId == teamid).OrderByDescending(item => item.Datum).ThenByDescending(item => item.Tijd).ToList();

        return alllist;
    }

    public static AppResult<List<MatchBase>> GetTeamInfo(string teamid, Competitie competitie, bool nocache = false)
    {
        return PerformWork(() =>
        {
            return ApiGetTeamInfo(teamid, competitie, nocache);
        });
    }

    #endregion


    #region Statistics
    /// <summary>
    /// Requires match.ClubTeamId, which is stamped by the program and results fetchers or by
    /// ApiGetMatch, and a Competitie with a ClassId. Otherwise the stats come back as freshly
    /// constructed. Ranking positions come from the cached poule ranking, and a team missing from
    /// it gets the default value. Form uses only results dated before this match, at most the four
    /// latest per team.
    /// </summary>
    static MatchStatistics ApiGetTeamStatistics(MatchBase match)
    {
        MatchStatistics stats = new MatchStatistics();
        string teamid = match.ClubTeamId;
        if (!string.IsNullOrEmpty(teamid) && match.Competitie != null && !string.IsNullOrEmpty(match.Competitie.ClassId))
        {
            List<Ranking> ranking = ApiGetRanking(teamid, match.Competitie);
            if (ranking != null)
            {
                stats.ThuisTeam.Ranking = ranking.Where(item => item.TeamId == match.ThuisTeamId).Select(item => item.Positie).FirstOrDefault();
                stats.UitTeam.Ranking = ranking.Where(item => item.TeamId == match.UitTeamId).Select(item => item.Positie).FirstOrDefault();
            }

            List<MatchBase> results = ApiGetResults(teamid, match.Competitie);
            if (results != null)
            {
                results = results.Where(item => item.Date < match.Date).ToList();

                stats.ThuisTeam.Results = GetTeamMatchResults(match.ThuisTeamId, results).OrderByDescending(item => item.Key).Select(item => item.Value).Take(4).ToList();
                stats.UitTeam.Results = GetTeamMatchResults(match.UitTeamId, results).OrderByDescending(item => item.Key).Select(item => item.Value).Take(4).ToList();
            }
        }
        return stats;
    }

    public static AppResult<MatchStatistics> GetTeamStatistics(MatchBase match)
    {
        return PerformWork(() =>
        {
            return ApiGetTeamStatistics(match);
        });
    }

    /// <summary>
    /// Turns a team's matches into win/draw/loss keyed by match date. Only the first match per date
    /// counts, and matches where the team plays neither side are ignored. PuntenTeam1 is the home
    /// score, so for the home team 3–1 is Winst, and for the away team 1–1 is Gelijk.
    /// </summary>
    static Dictionary<DateTime, MatchResult> GetTeamMatchResults(string teamid, List<MatchBase> results)
    {
        Dictionary<DateTime, MatchResult> matchresults = new Dictionary<DateTime, MatchResult>();
        foreach (MatchBase result in results)
        {
            if (!matchresults.ContainsKey(result.Date))
            {
                if (result.ThuisTeamId == teamid)
                {
                    if (result.PuntenTeam1.ToInt() > result.PuntenTeam2.ToInt())
                    {
                        matchresults.Add(result.Date, MatchResult.Winst);
                    }
                    else if (result.PuntenTeam1.ToInt() == result.PuntenTeam2.ToInt())
                    {
                        matchresults.Add(result.Date, MatchResult.Gelijk);
                    }
                    else
                    {
                        matchresults.Add(result.Date, MatchResult.Verloren);
                    }
                }
                else if (result.UitTeamId == teamid)
                {
                    if (result.PuntenTeam2.ToInt() > result.PuntenTeam1.ToInt())
                    {
                        matchresults.Add(result.Date, MatchResult.Winst);
                    }
                    else if (result.PuntenTeam2.ToInt() == result.PuntenTeam1.ToInt())
                    {
                        matchresults.Add(result.Date, MatchResult.Gelijk);
                    }
                    else
                    {
                        matchresults.Add(result.Date, MatchResult.Verloren);
                    }
                }
            }
        }
        return matchresults;
    }
    #endregion


    #region Matches
    /// <summary>
    /// Not cached. A failed call gives an empty list rather than null.
    /// </summary>
    static List<Competitie> ApiGetCompetities()
    {
        ApiParserDWS.ListResponse<Competitie> result = ApiParserDWS.Default.GetAPIList<Competitie>(true);
        return (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            ? result.List
            : new List<Competitie>();
    }

    /// <summary>
    /// Shared source for all recent-match views. It is sorted oldest first and cached under club
    /// code plus "/recentmatches" for CacheTimeMatchesRecent minutes.
    /// </summary>
    static List<Match> ApiGetMatchesRecent(bool refresh = false)
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/recentmatches";
        List<Match> list = Cache.Get<string, List<Match>>(cachename);
        if (list == null || refresh)
        {
            ApiParserDWS.ListResponse<Match> result = ApiParserDWS.Default.GetAPIList<Match>(true);
            if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                list = result.List.OrderBy(item => item.Date).ToList();
                
                lock (CacheLock)
                {
                    Cache.Add<string, List<Match>>(cachename, list, DateTime.Now.AddMinutes(CacheTimeMatchesRecent), CacheItemPriority.Normal);
                }
            }
        }
        // A failed fetch with nothing cached gives an empty list, so the filtered lists are empty.
        return list ?? new List<Match>();
    }

    public static AppResult<List<Match>> GetMatchesRecent(bool refresh = false)
    {
        return PerformWork(() =>
        {
            return ApiGetMatchesRecent(refresh);
        });
    }
    #endregion

    #region MatchesRecentFiltered
    /// <summary>
    /// Live matches are returned newest first. Every other state is returned oldest first.
    /// </summary>
    public static AppResult<List<Match>> GetMatchesRecent(bool refresh, MatchState state)
    {
        return PerformWork(() =>
        {
            return state == MatchState.Live
                ? ApiGetMatchesRecent(refresh).Where(item => item.State == state).OrderByDescending(item => item.Date).ToList()
                : ApiGetMatchesRecent(refresh).Where(item => item.State == state).OrderBy(item => item.Date).ToList();
        });
    }

    public static AppResult<List<Match>> GetMatchesRecentFavorites(bool refresh, MatchState state)
    {
        return PerformWork(() =>
        {
            return state == MatchState.Live
                ? ApiGetMatchesRecent(refresh).Where(item => item.State == state && item.IsFavorite).OrderByDescending(item => item.Date).ToList()
                : ApiGetMatchesRecent(refresh).Where(item => item.State == state && item.IsFavorite).OrderBy(item => item.Date).ToList();
        });
    }

    /// <summary>
    /// Keeps matches flagged "AFG" whose date is later than this moment one day ago. This includes
    /// all future ones and those from roughly the last 24 hours.
    /// </summary>
    static List<Match> BaseGetMatchesCanceled(bool refresh)
    {
        return ApiGetMatchesRecent(refresh).Where(item => item.Exception == "AFG" && item.Date > DateTime.Now.AddDays(-1)).ToList();
    }

    public static AppResult<List<Match>> GetMatchesCanceled(bool refresh)
    {
        return PerformWork(() =>
        {
            return BaseGetMatchesCanceled(refresh);
        });
    }

    /// <summary>
    /// Favorites come first, because true sorts after false and the order is descending. Then lower
    /// State values come first, then the newest date, capped at three matches.
    /// </summary>
    public static AppResult<List<Match>> GetMatchesHome(bool refresh = false)
    {
        return PerformWork(() =>
        {
            return ApiGetMatchesRecent(refresh).OrderByDescending(item => item.IsFavorite).ThenBy(item => item.State).ThenByDescending(item => item.Date).Take(3).ToList();
        });
    }
    #endregion

    #region Match
    /// <summary>
    /// Cached under club code plus "/wedstrijd/" plus the match id, which is also the API path. A
    /// cache hit returns the stored match with the teamid and compid from the call that fetched it,
    /// not from this call. A null fetch is not cached, so the next call tries again.
    /// </summary>
    static Match ApiGetMatch(string matchid, string teamid, string compid)
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/wedstrijd/" + matchid;

        Match match = Cache.Get<string, Match>(cachename);

        if (match == null)
        {
            match = ApiParserDWS.Default.GetAPIRecord<Match>(cachename);
            if (match != null)
            {
                match.ClubTeamId = teamid;
                match.CompId = compid;

                // Removes any old entry before adding, so the new record replaces it under the
                // same key.
                Cache.Remove<string>(cachename);

                lock (CacheLock)
                {
                    Cache.Add<string, Match>(cachename, match, DateTime.Now.AddMinutes(CacheTimeMatch), CacheItemPriority.Normal);
                }
            }
        }
        return match;
    }

    public static AppResult<Match> GetMatch(string matchid, string teamid, string compid)
    {
        return PerformWork(() =>
        {
            return ApiGetMatch(matchid, teamid, compid);
        });
    }
    #endregion

    /// <summary>
    /// Has no refresh option, so media changes appear only after the CacheTimeMedia minutes expire
    /// or the cache is cleared. It keeps items with a valid URL, newest upload first, and removes
    /// duplicates with Distinct.
    /// </summary>
    static List<Media> ApiGetMedia()
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/media";

        List<Media> list = Cache.Get<string, List<Media>>(cachename);
        if (list == null)
        {
            ApiParserDWS.ListResponse<Media> result = ApiParserDWS.Default.GetAPIList<Media>("media","&weeknummer=A", true);
            if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                list = result.List.Where(t => Utils.IsUrlValid(t.Url)).OrderByDescending(t => t.UploadTime).Distinct().ToList();

                lock (CacheLock)
                {
                    Cache.Add<string, List<Media>>(cachename, list, DateTime.Now.AddMinutes(CacheTimeMedia), CacheItemPriority.Normal);
                }
            }
        }
        return list;
    }

    public static AppResult<List<Media>> GetMedia()
    {
        return PerformWork(() =>
        {
            return ApiGetMedia();
        });
    }

    /// <summary>
    /// Uses only the first configured feed with Prof_rss "0". When Config.Rss is null, or no feed
    /// matches, it returns whatever is cached, which may be null. ApiGetNewsFeed relies on that
    /// null to switch to the professional feed.
    /// </summary>
    static List<RSSEntry> ParseRSSFeed(bool refresh = false)
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/rssfeeds";

        List<RSSEntry> list = Cache.Get<string, List<RSSEntry>>(cachename);

        if (Config.Rss != null)
        {
            if (list == null || refresh)
            {
                List<RSSFeed> bronnen = Config.Rss.Where(r => r.Prof_rss == "0").ToList();
                if (bronnen.Count > 0)
                {
                    Debug.WriteLine("RSS : " + bronnen[0]);
                    RSSParser parser = new RSSParser(bronnen[0]);
                    parser.Refresh();
                    list = parser.AllItems;

                    lock (CacheLock)
                    {
                        Cache.Add<string, List<RSSEntry>>(cachename, parser.AllItems, DateTime.Now.AddMinutes(CacheTimeRSS), CacheItemPriority.Normal);
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Same as ParseRSSFeed but uses the first feed with Prof_rss "1" under its own cache key.
    /// </summary>
    static List<RSSEntry> ParseRSSFeedProf(bool refresh = false)
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/rssfeedsprof";

        List<RSSEntry> list = Cache.Get<string, List<RSSEntry>>(cachename);

        if (Config.Rss != null)
        {
            if (list == null || refresh)
            {
                List<RSSFeed> bronnen = Config.Rss.Where(r => r.Prof_rss == "1").ToList();
                if (bronnen.Count > 0)
                {
                    RSSParser parser = new RSSParser(bronnen[0]);
                    parser.Refresh();
                    list = parser.AllItems;

                    lock (CacheLock)
                    {
                        Cache.Add<string, List<RSSEntry>>(cachename, parser.AllItems, DateTime.Now.AddMinutes(CacheTimeRSS), CacheItemPriority.Normal);
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Whatever TwitterParser.GetTweets returns is stored and returned as is. No success check is
    /// made here.
    /// </summary>
    static List<Tweet> ParseTwitter(bool refresh = false)
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/twitter";

        List<Tweet> list = Cache.Get<string, List<Tweet>>(cachename);
        if (list == null || refresh)
        {
            list = TwitterParser.GetTweets();
            
            lock (CacheLock)
            {
                Cache.Add<string, List<Tweet>>(cachename, list, DateTime.Now.AddMinutes(CacheTimeTwitter), CacheItemPriority.Normal);
            }
        }

        return list;
    }

    #region Newsfeed
    /// <summary>
    /// An empty filter array means no filter: every section of ApiGetNewsFeed runs, because each
    /// one also checks filters.Length == 0.
    /// </summary>
    public static AppResult<List<NewsItem>> GetNewsFeed(bool recent = false)
    {
        return GetNewsFeed(new NewsItemType[] { }, recent);
    }

    public static AppResult<List<NewsItem>> GetNewsFeed(NewsItemType filter, bool recent = false)
    {
        return GetNewsFeed(new NewsItemType[] { filter }, recent);
    }

    public static AppResult<List<NewsItem>> GetNewsFeed(NewsItemType[] filters, bool recent = false)
    {
        return PerformWork(() =>
        {
            return ApiGetNewsFeed(filters, recent);
        });
    }

    /// <summary>
    /// Collects favorite matches, media grouped per day, RSS entries and tweets. Each source is
    /// included when its type is in filters or filters is empty. It then drops UNKNOWN items and
    /// sorts everything newest first.
    /// </summary>
    private static List<NewsItem> ApiGetNewsFeed(NewsItemType[] filters, bool recent)
    {
        List<NewsItem> result = new List<NewsItem>();

        //Favoriete wedstrijden
        if (filters.Contains(NewsItemType.Match) || filters.Length == 0)
        {
            List<Match> wedstrijden = ApiGetMatchesRecent();
            if (wedstrijden != null)
            {
                foreach (Match item in wedstrijden)
                {
                    if (item.IsFavorite)
                    {
                        result.Add(new NewsItem(item));
                    }
                }
            }
        }

        //Mediabestanden
        if (filters.Contains(NewsItemType.INSTAGRAM) || filters.Contains(NewsItemType.YOUTUBE) || filters.Length == 0)
        {
            List<Media> mediabestanden = ApiGetMedia();
            if (mediabestanden != null)
            {
                string uploadTimePrevious = "";
                List<Media> mediagroup = new List<Media>();

                //Filteren
                if (recent)
                {
                    // With recent set, only media dated within the last 31 days is grouped.
                    mediabestanden = mediabestanden.Where(item => item.Date > DateTime.Now.AddDays(-31)).ToList();
                }

                foreach (Media item in mediabestanden)
                {
                    if (filters.Contains(item.NewsType) || filters.Length == 0)
                    {
                        // Media arrives newest first, so consecutive items with the same yyyyMMdd
                        // form one group. A change of day closes the current group. For example,
                        // items dated 5 Mar, 5 Mar and 4 Mar become a group of two and then a
                        // group of one. The Count check stops an empty group from being added for
                        // the first item.
                        if (item.Date.ToString("yyyyMMdd") != uploadTimePrevious && mediagroup.Count > 0)
                        {
                            result.Add(new NewsItem(mediagroup));
                            Debug.WriteLine(mediagroup[0].Date + " : " + mediagroup.Count);

                            mediagroup = new List<Media>();
                            mediagroup.Add(item);
                        }
                        else
                        {
                            mediagroup.Add(item);
                        }

                        uploadTimePrevious = item.Date.ToString("yyyyMMdd");
                    }
                }

                if (mediagroup.Count > 0)
                {
                    result.Add(new NewsItem(mediagroup));
                }
            }
        }

        //RSSFeed
        if (filters.Contains(NewsItemType.RSS) || filters.Length == 0)
        {
            List<RSSEntry> rssfeed = ParseRSSFeed();
            if (rssfeed != null)
            {
                foreach (RSSEntry item in rssfeed)
                {
                    result.Add(new NewsItem(item));
                }
            }
            else
            {
                // The professional feed is read only when the regular feed gave null, and its
                // entries are marked Prof before wrapping.
                rssfeed = ParseRSSFeedProf();
                if (rssfeed != null)
                {
                    foreach (RSSEntry item in rssfeed)
                    {
                        item.Prof = true;
                        result.Add(new NewsItem(item));
                    }
                }
            }
        }

        //Twitter
        if (filters.Contains(NewsItemType.TWITTER) || filters.Length == 0)
        {
            List<Tweet> tweets = ParseTwitter();
            if (tweets != null)
            {
                foreach (Tweet item in tweets)
                {
                    result.Add(new NewsItem(item));
                }
            }
        }

        result = result.Where(item => item.Type != NewsItemType.UNKNOWN).OrderByDescending(item => item.Date).ToList();
        return result;
    }

    /// <summary>
    /// Media for one match, grouped like the newsfeed but per hour ("yyyyMMdd HH") instead of per
    /// day. Items at 14:10 and 14:50 share a group, and 15:05 starts a new one. It relies on
    /// ApiGetMedia returning newest first, and the groups are finally sorted newest first.
    /// </summary>
    public static AppResult<List<NewsItem>> GetMediaMatch(string id)
    {
        return PerformWork(() =>
        {
            List<NewsItem> result = new List<NewsItem>();

            //Mediabestanden
            List<Media> mediabestanden = ApiGetMedia()?.Where(item => item.MatchId == id).ToList();
            if (mediabestanden != null)
            {
                string uploadTimePrevious = "";
                List<Media> mediagroup = new List<Media>();

                foreach (Media item in mediabestanden)
                {
                    if (item.Date.ToString("yyyyMMdd HH") != uploadTimePrevious && mediagroup.Count > 0)
                    {
                        result.Add(new NewsItem(mediagroup));
                        Debug.WriteLine(mediagroup[0].Date + " : " + mediagroup.Count);

                        mediagroup = new List<Media>();
                        mediagroup.Add(item);
                    }
                    else
                    {
                        mediagroup.Add(item);
                    }

                    uploadTimePrevious = item.Date.ToString("yyyyMMdd HH");
                }

                if (mediagroup.Count > 0)
                {
                    result.Add(new NewsItem(mediagroup));
                }
            }


            result = result.OrderByDescending(item => item.Date).ToList();
            return result;
        });
    }
    #endregion

    /// <summary>
    /// Runs synchronously; GetBanner is the background wrapper. It downloads the banner fragment,
    /// trims it and wraps it in a minimal page with a viewport meta tag, zero margin and a white
    /// body. An empty URL, an empty download or any exception all give "".
    /// </summary>
    public static string ApiGetBanner(BannerType banner, DeviceType device = DeviceType.Android)
        {
            string url = ApiParserDWS.Default.GetBannerUrl(banner, device);
        Debug.WriteLine("ApiGetBanner - URL : " + url);

            if (!String.IsNullOrEmpty(url))
            {
                try
                {
                    string html = "";
                    using (ApiWebClient wc = new ApiWebClient(30000))
                    {
                        html = Encoding.UTF8.GetString(wc.DownloadData(url)).Trim();
                    }
                    if (!String.IsNullOrEmpty(html))
                    {
                        // Each placeholder token is replaced with the same random number from 0 up
                        // to Int32.MaxValue - 1, and a new number is drawn on every call.
                        Random rnd = new Random();
                        int rndnumber = rnd.Next(Int32.MaxValue);

                        StringBuilder sb = new StringBuilder();

                        sb.Append("<html>");
                        sb.Append("<head>");
                        
                        sb.Append("<meta name='viewport' content='width=device-width' />");
                        sb.Append("</head>");
                        sb.Append("<body style='margin:0px;background-color: #ffffff;'>");
                        sb.Append(html.Replace("INSERT_RANDOM_NUMBER_HERE", rndnumber.ToString()));
                        sb.Append("</body>");
                        sb.Append("</html>");

                        return sb.ToString();
                    }
                }
                catch { }
            }

            return "";
        }


    public static AppResult<string> GetBanner(BannerType banner, DeviceType device = DeviceType.Android)
    {
        return PerformWork(() =>
        {
            return ApiGetBanner(banner, device);
        });
    }

    /// <summary>
    /// Runs directly rather than through PerformWork. It returns the config's sponsor list itself,
    /// or an empty list when there is no config.
    /// </summary>
    public static List<Sponsor> GetSponsors()
    {
        return (Config != null) 
            ? Config.Appsponsors 
            : new List<Sponsor>();
    }

    /// <summary>
    /// Cached under club code plus "/nieuws/pages" for CacheTimePagina minutes. That key is also
    /// the API path. There is no refresh option.
    /// </summary>
    static List<PaginaDWS> ApiGetPages()
    {
        string cachename = ApiParserDWS.Default.ClubCode + "/nieuws/pages";

        List<PaginaDWS> list = Cache.Get<string, List<PaginaDWS>>(cachename);
        
        if (list == null)
        {
            var response = ApiParserDWS.Default.GetAPIList<PaginaDWS>(cachename);
            if (response.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                list = response.List;
                lock (CacheLock)
                {
                    Cache.Add<string, List<PaginaDWS>>(cachename, list, DateTime.Now.AddMinutes(CacheTimePagina), CacheItemPriority.Normal);
                }
            }
        }
        return list;
    }

    public static AppResult<List<PaginaDWS>> GetPages()
    {
        return PerformWork(() =>
        {
            return ApiGetPages();
        });
    }

    public static AppResult<PaginaDWS> GetPage(string id)
    {
        return PerformWork(() =>
        {
            // Yields null when the pages could not be loaded or no page has this NewsId.
            return ApiGetPages()?.Where(p => (p.NewsId == id)).FirstOrDefault();
        });
    }

    #region Clubs
    /// <summary>
    /// Uses the fixed key "/proefabbo" without the club code, so the list is shared whichever club
    /// is active. It is sorted by name and cached for CacheTimeMatchesRecent minutes.
    /// </summary>
    static List<DWSClub> ApiGetClubs(bool refresh = false)
    {
        List<DWSClub> list = Cache.Get<string, List<DWSClub>>("/proefabbo");
        if (list == null || refresh)
        {
            var result = ApiParserDWS.Default.GetAPIList<DWSClub>(true);
            if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
            {
                list = result.List.OrderBy(item => item.Name).ToList();

                lock (CacheLock)
                {
                    Cache.Add<string, List<DWSClub>>("/proefabbo", list, DateTime.Now.AddMinutes(CacheTimeMatchesRecent), CacheItemPriority.Normal);
                }
            }
        }
        return list;
    }
    
    public static AppResult<List<DWSClub>> GetClubs(bool refresh = false)
    {
        return PerformWork(() =>
        {
            return ApiGetClubs(refresh);
        });
    }
    #endregion

    #region Profcompetities
    static List<DWSProfCompetitie> ApiGetProfCompetities(bool refresh = false)
    {
        // Fetched on every call without caching. A failed call gives an empty list.
        ApiParserDWS.ListResponse<DWSProfCompetitie> result = ApiParserDWS.Default.GetAPIList<DWSProfCompetitie>("http://livescoreapi.example");
        if (result.ResultCode == ApiParserDWS.ResultCode.Succes)
        {
            return result.List;
        }
        else
        {
            return new List<DWSProfCompetitie>();
        }
    }


    
    public static AppResult<List<DWSProfCompetitie>> GetProfCompetities(bool refresh = false)
    {
        return PerformWork(() =>
        {
            return ApiGetProfCompetities(refresh);
        });
    }
    #endregion


    /// <summary>
    /// Checks only the already-loaded Teams list and makes no API call, so it returns false for
    /// every id until teams have been fetched.
    /// </summary>
    public static bool IsTeamOfClub(string teamid)
    {
        foreach (Team team in Teams)
        {
            if (team.TeamId == teamid)
            {
                return true;
            }
        }
        return false;
    }

		public static void ClearCache ()
		{
			Cache.Clear ();
		}

		// Insights
		public static void ReportError (string message, Exception ex = null, Dictionary<string, string> info = null, Insights.Severity severity = Insights.Severity.Warning)
		{
			// Builds the Insights payload: the message, the club name and code from Config, and
			// the first RSS source when one exists.
			Dictionary<string, string> dict = new Dictionary<string, string> ();
			dict.Add ("Error:Message", message.ToStringSave ());

			if (!object.Equals (Config, null)) {
				dict.Add ("Config:Clubnaam", Config.Clubnaam.ToStringSave ());
				dict.Add ("Config:Code", Config.Code.ToStringSave ());
				if (!object.Equals (Config.Rss, null) && Config.Rss.Count > 0) {
					dict.Add ("Config:Rss[0].Bron", Config.Rss [0].Bron.ToStringSave ());
				}
			}


			if (!object.Equals (info, null)) {
				foreach (KeyValuePair<string, string> row in info) {
					// Caller-supplied entries never overwrite the built-in keys; an entry with a
					// duplicate key is skipped.
					if (!dict.ContainsKey (row.Key)) {
						dict.Add (row.Key.ToStringSave (), row.Value.ToStringSave ());
					}
				}
			}

			// Insights.Report needs an exception, so when none is passed, one is made from the
			// message.
			if (object.Equals (ex, null)) {
				ex = new Exception (message); 
			}

        Debug.WriteLine("ReportError Insights : " + message);
        foreach (KeyValuePair<string, string> row in dict)
        {
            Debug.WriteLine("- " + row.Key.ToStringSave() + " : " + row.Value.ToStringSave());
        }

			Insights.Report (ex, dict, severity);
		}

		/// <summary>
		/// Starts the work immediately through Task.Factory.StartNew and hands the task with its
		/// CancellationTokenSource to AppResult. The token is only checked by the TPL before the
		/// task starts, and the shown work delegates never observe it. Exceptions thrown inside the
		/// action end up on the task, where the attached TaskErrorReporter can receive them.
		/// </summary>
		public static AppResult<T> PerformWork<T> (Func<T> action)
		{
			CancellationTokenSource cancelSource = new CancellationTokenSource ();
			Task<T> longRunning = Task.Factory.StartNew (action, cancelSource.Token);
			AppResult<T> returned = new AppResult<T> (longRunning, cancelSource);
			if (TaskErrorReporter != null) {
				returned.OnError (TaskErrorReporter);
			}
			return returned;
		}

		/// <summary>
		/// Void variant: Wrap turns the Action into a Func&lt;object&gt; returning null, so the
		/// same Task&lt;object&gt; path and error hook are used.
		/// </summary>
		public static AppResult PerformWork (Action action)
		{
			CancellationTokenSource cancelSource = new CancellationTokenSource ();
			Task<object> longRunning = Task.Factory.StartNew (Wrap<object> (action), cancelSource.Token);
			AppResult returned = new AppResult (longRunning, cancelSource);

			if (TaskErrorReporter != null) {
				returned.OnError (TaskErrorReporter);
			}

			return returned;
		}

		private static Func<T> Wrap<T> (Action action)
		{
			return delegate {
				action ();
				return default(T);
			};
		}

    /// <summary>
    /// Plain holder with get/set properties over private fields: Gespeeld stores played, Punten
    /// stores points, DoelpuntenVoor stores teamGoalsFor and DoelpuntenTegen stores
    /// teamGoalsAgainst. It has no logic of its own.
    /// </summary>
    private class RankingStats
    {
        private string teamId;
        private int played;
      private int points;
        private int teamGoalsFor;
        private int teamGoalsAgainst;

        public RankingStats()
        {
        }

        public string TeamId
        {
            get
            {
                return teamId;
            }
            set
            {
                teamId = value;
            }
        }

        public int Gespeeld
        {
            get
            {
                return played;
            }
            set
            {
                played = value;
            }
        }

        public int Punten
        {
            get
            {
                return points;
            }
            set
            {
                points = value;
            }
        }

        public int DoelpuntenVoor
        {
            get
            {
                return teamGoalsFor;
            }
            set
            {
                teamGoalsFor = value;
            }
        }

        public int DoelpuntenTegen
        {
            get
            {
                return teamGoalsAgainst;
            }
            set
            {
                teamGoalsAgainst = value;
            }
        }
        
    }
  }
}
