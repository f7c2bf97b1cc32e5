// A replacement for the servers the app calls: the club data API (http://api.clubdata.example/api/...) and its banner.php.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace SybeDex.Server;

/// <summary>Answers {Errorcode, Message, List}: 1000 done, 9995 nothing matches, 9996 session unknown, 9986 no subscription,
/// 9990 no such club, 9997 wrong hash, 9994 upload refused.</summary>
public static class ClubData
{
    const string HashSalt = "YOUR_HASH_SALT";
    static readonly ConcurrentDictionary<string, string> Sessions = new ConcurrentDictionary<string, string>();
    static readonly ConcurrentDictionary<string, string> BannerTokens = new ConcurrentDictionary<string, string>();

    public static Response Api(Request request)
    {
        string resource = request.Path.Substring("/api/".Length), session = request.Arg("PHPSESSID") ?? "";
        if (request.Arg("hash") != Md5(HashSalt + "#/" + resource + "#" + session))
            return Answer("9997", "Ongeldige hash");
        var parts = resource.Split('/');
        if (parts.Length == 2 && parts[0] == "initialisatie")
            return Init(parts[1]);
        if (resource == "proefabbo")
            return List(Clubs().Select(c => new JObject { ["Name"] = c["Name"], ["Logo"] = c["Logo"], ["Code"] = c["Code"] }));

        string club;
        if (!Sessions.TryGetValue(session, out club))
            return Answer("9996", "Sessie onbekend of verlopen");
        if (request.Method == "POST")
            return parts.Length == 4 && parts[0] == "media" && parts[3] == "upload" ? Upload(club, parts[1], parts[2], request) : List(null);

        switch (resource)
        {
            case "teams": return List(Rows(club, "teams.json"));
            case "competities": return List(Competities(club));
            case "wedstrijden":
                // The club's matches of the last week and the coming one.
                return List(ClubMatches(club).Where(m => m.Item1 >= DateTime.Today.AddDays(-7) && m.Item1 < DateTime.Today.AddDays(8)).Select(m => m.Item2));
            case "media": return List(Media(club));
            case "banners":
                string token = Guid.NewGuid().ToString("N");
                BannerTokens[token] = club;
                return Routes.Json(new { Errorcode = "1000", Message = "", List = new { Token = token, ClubId = club } });
        }
        // The rest is {club}/..., answered only for the session's own club.
        if (parts[0] != club)
            return List(null);
        if (parts.Length == 3 && parts[1] == "nieuws" && parts[2] == "pages")
            return List(Rows(club, "pages.json"));
        if (parts.Length == 3 && parts[1] == "wedstrijd")
            return List(Matches(club).Where(m => (string)m.Item2["MatchId"] == parts[2]).Select(m => m.Item2).Take(1));
        if (parts.Length == 8 && parts[1] == "competities")
            return Competition(club, parts[2], parts[3], parts[4], parts[5], parts[6], parts[7]);
        return List(null);
    }

    /// <summary>banner.php?token=..&amp;clubid=..&amp;banner=header|splash: the banner's HTML, empty for a wrong token or an unknown kind.</summary>
    public static Response Banner(Request request)
    {
        string club;
        var banners = BannerTokens.TryGetValue(request.Arg("token") ?? "", out club) && club == request.Arg("clubid") ? Routes.Load(club, "banners.json") : null;
        return Response.Text((string)banners?[request.Arg("banner") ?? ""] ?? "", "text/html; charset=utf-8");
    }

    static Response Init(string code)
    {
        var club = Clubs().FirstOrDefault(c => (string)c["Code"] == code);
        if (club == null)
            return Answer("9990", "Club niet gevonden");
        var config = (bool?)club["Abonnement"] == true ? Routes.Load(code, "config.json") as JObject : null;
        if (config == null)
            return Answer("9986", "Geen abonnement");
        string session = Guid.NewGuid().ToString("N").Substring(0, 26);
        Sessions[session] = code;
        config["PHPSESSID"] = session;
        return List(new[] { config });
    }

    static IEnumerable<JObject> Clubs() { return Rows(null, "clubs.json"); }

    static IEnumerable<JObject> Rows(string club, string file)
    {
        return (Routes.Load(club == null ? new[] { file } : new[] { club, file }) as JArray ?? new JArray()).Cast<JObject>();
    }

    static Response Answer(string code, string message)
    {
        return Routes.Json(new { Errorcode = code, Message = message, List = new JArray() });
    }

    static Response List(IEnumerable<JToken> rows)
    {
        var list = new JArray();
        foreach (var row in rows ?? new JToken[0])
            list.Add(row);
        return list.Count > 0 ? Routes.Json(new { Errorcode = "1000", Message = "", List = list }) : Answer("9995", "Geen gegevens");
    }

    static string Md5(string text)
    {
        using (var md5 = MD5.Create())
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
    }

    // ---- teams, competitions, matches ----

    static HashSet<string> ClubTeams(string club)
    {
        return new HashSet<string>(Rows(club, "teams.json").Select(t => (string)t["TeamId"]));
    }

    /// <summary>A competition for each club team in each poule.</summary>
    static IEnumerable<JObject> Competities(string club)
    {
        var teams = ClubTeams(club);
        return from poule in Rows(club, "poules.json")
               from team in ((JObject)poule["Teams"]).Properties()
               where teams.Contains(team.Name)
               select new JObject
               {
                   ["TeamId"] = team.Name, ["CompId"] = poule["CompId"], ["District"] = poule["District"], ["ClassId"] = poule["ClassId"],
                   ["PouleId"] = poule["PouleId"], ["DisplayName"] = poule["DisplayName"], ["ClassName"] = poule["ClassName"]
               };
    }

    /// <summary>A match as the app reads it, its date and time made from the relative ones in the data.</summary>
    static JObject MatchRecord(JObject poule, JObject match, DateTime when, HashSet<string> clubTeams)
    {
        string home = (string)match["ThuisTeamId"], away = (string)match["UitTeamId"];
        var teams = (JObject)poule["Teams"];
        var record = new JObject
        {
            ["MatchId"] = match["MatchId"],
            ["ClubTeamId"] = clubTeams.Contains(home) ? home : clubTeams.Contains(away) ? away : null,
            ["CompId"] = poule["CompId"], ["District"] = poule["District"], ["ClassId"] = poule["ClassId"], ["PouleId"] = poule["PouleId"],
            ["Datum"] = when.ToString("yyyy-MM-dd"), ["Tijd"] = when.ToString("HH:mm"),
            ["ThuisClub"] = teams[home]?["Naam"], ["UitClub"] = teams[away]?["Naam"],
            ["ThuisLogo"] = teams[home]?["Logo"], ["UitLogo"] = teams[away]?["Logo"]
        };
        // A match that names no venue of its own is played at the home team's ground.
        if (match["FacilityNaam"] == null && teams[home]?["Accommodatie"] is JObject ground)
            foreach (var property in ground.Properties())
                record[property.Name] = property.Value;
        foreach (var property in match.Properties().Where(p => p.Name != "Dag" && p.Name != "Tijd" && p.Name != "Uren" && p.Name != "Periode"))
            record[property.Name] = property.Value;
        if (poule["CompetitieType"] != null)
            record["CompetitieType"] = poule["CompetitieType"];
        return record;
    }

    /// <summary>Every match of the club's poules, with its moment.</summary>
    static IEnumerable<Tuple<DateTime, JObject>> Matches(string club)
    {
        var teams = ClubTeams(club);
        return from poule in Rows(club, "poules.json")
               from JObject match in poule["Wedstrijden"]
               let when = Routes.When(match)
               orderby when
               select Tuple.Create(when, MatchRecord(poule, match, when, teams));
    }

    /// <summary>Every match that a club team plays, with its moment.</summary>
    static IEnumerable<Tuple<DateTime, JObject>> ClubMatches(string club)
    {
        return Matches(club).Where(m => (string)m.Item2["ClubTeamId"] != null);
    }

    /// <summary>
    /// {club}/competities/{team}/{district}/{comp}/{class}/{poule}/schedule|results|ranking: the poule's matches to come
    /// (and the cancelled ones), its played matches, or its ranking, when the team is the club's and plays in it.
    /// </summary>
    static Response Competition(string club, string team, string district, string comp, string classId, string pouleId, string kind)
    {
        var clubTeams = ClubTeams(club);
        var poule = Rows(club, "poules.json").FirstOrDefault(p => (string)p["District"] == district && (string)p["CompId"] == comp
            && (string)p["ClassId"] == classId && (string)p["PouleId"] == pouleId && p["Teams"][team] != null);
        if (poule == null || !clubTeams.Contains(team))
            return List(null);
        var matches = poule["Wedstrijden"].Cast<JObject>().Select(m => new { Match = m, When = Routes.When(m) }).ToList();
        Func<JObject, bool> played = m => m["Exception"] == null && m["PuntenTeam1"] != null;
        switch (kind)
        {
            case "schedule":
                return List(matches.Where(m => m.When > DateTime.Now || !played(m.Match)).Select(m => MatchRecord(poule, m.Match, m.When, clubTeams)));
            case "results":
                return List(matches.Where(m => m.When <= DateTime.Now && played(m.Match)).Select(m => MatchRecord(poule, m.Match, m.When, clubTeams)));
            case "ranking":
                // Only finished matches count, begun two hours ago or more.
                var finished = matches.Where(m => m.When.AddHours(2) <= DateTime.Now && played(m.Match)).Select(m => m.Match).ToList();
                var periods = new[] { "S" }.Concat(finished.Select(m => (string)m["Periode"]).Where(p => p != null).Distinct().OrderBy(p => p));
                return List(periods.SelectMany(p => Ranking(poule, p, p == "S" ? finished : finished.Where(m => (string)m["Periode"] == p))));
        }
        return List(null);
    }

    /// <summary>The standing over the given matches: 3 points a win, 1 a draw, less the deduction in the overall one.</summary>
    static IEnumerable<JObject> Ranking(JObject poule, string period, IEnumerable<JObject> matches)
    {
        var rows = ((JObject)poule["Teams"]).Properties().Select(t =>
        {
            int won = 0, drawn = 0, lost = 0, goalsFor = 0, goalsAgainst = 0;
            foreach (var m in matches)
            {
                bool home = (string)m["ThuisTeamId"] == t.Name;
                if (!home && (string)m["UitTeamId"] != t.Name)
                    continue;
                int own = (int)m[home ? "PuntenTeam1" : "PuntenTeam2"], other = (int)m[home ? "PuntenTeam2" : "PuntenTeam1"];
                goalsFor += own;
                goalsAgainst += other;
                if (own > other) won++; else if (own == other) drawn++; else lost++;
            }
            int deduction = period == "S" ? (int?)t.Value["Mindering"] ?? 0 : 0;
            return new JObject
            {
                ["TeamId"] = t.Name, ["Periode"] = period, ["Naam"] = t.Value["Naam"], ["Logo"] = t.Value["Logo"],
                ["Gespeeld"] = won + drawn + lost, ["Gewonnen"] = won, ["Gelijk"] = drawn, ["Verloren"] = lost,
                ["Punten"] = 3 * won + drawn - deduction, ["DoelpuntenVoor"] = goalsFor, ["DoelpuntenTegen"] = goalsAgainst,
                ["PuntenMindering"] = -deduction
            };
        }).OrderByDescending(r => (int)r["Punten"]).ThenByDescending(r => (int)r["DoelpuntenVoor"] - (int)r["DoelpuntenTegen"])
          .ThenByDescending(r => (int)r["DoelpuntenVoor"]).ThenBy(r => (string)r["Naam"]).ToList();
        for (int i = 0; i < rows.Count; i++)
            rows[i]["Positie"] = i + 1;
        return rows;
    }

    // ---- media ----

    /// <summary>The club's photos and videos: those in the data and those uploaded ({club}_{match}_{type}_{unix time}_{id}.ext).</summary>
    static IEnumerable<JObject> Media(string club)
    {
        var root = "http://" + Routes.MediaHost;
        foreach (var item in Rows(club, "media.json"))
            yield return MediaRecord(root + "/img/" + item["Bestand"], root + "/img/" + (item["Voorbeeld"] ?? item["Bestand"]),
                Routes.UnixTime(Routes.When(item)), (string)item["MatchId"], (string)item["Type"]);
        foreach (var file in Directory.GetFiles(Program.UploadDir, club + "_*"))
        {
            var url = root + "/uploads/" + Path.GetFileName(file);
            var parts = Path.GetFileNameWithoutExtension(file).Split('_');
            if (parts.Length == 5)
                yield return MediaRecord(url, parts[2] == "photos" ? url : null, long.Parse(parts[3]), parts[1], parts[2]);
        }
    }

    static JObject MediaRecord(string url, string thumb, long time, string match, string type)
    {
        return new JObject { ["Url"] = url, ["UrlThumb"] = thumb, ["UploadTime"] = time, ["MatchId"] = match, ["Type"] = type };
    }

    /// <summary>POST media/{match}/{photos|videos}/upload, a form with the file in base64: stored, then among the media.</summary>
    static Response Upload(string club, string matchId, string type, Request request)
    {
        var form = Request.ParseForm(Encoding.UTF8.GetString(request.Body));
        byte[] bytes = null;
        string file;
        try { bytes = form.TryGetValue("file", out file) ? Convert.FromBase64String(file) : null; } catch (FormatException) { }
        if ((type != "photos" && type != "videos") || bytes == null || bytes.Length == 0 || matchId.Contains("_")
            || !Matches(club).Any(m => (string)m.Item2["MatchId"] == matchId))
            return Answer("9994", "Upload niet geaccepteerd");
        string id = Guid.NewGuid().ToString("N").Substring(0, 8);
        File.WriteAllBytes(Path.Combine(Program.UploadDir, string.Join("_", club, matchId, type, Routes.UnixTime(DateTime.Now), id) + (type == "photos" ? ".jpg" : ".mp4")), bytes);
        return Routes.Json(new { Errorcode = "1000", Message = "", Id = id });
    }
}
