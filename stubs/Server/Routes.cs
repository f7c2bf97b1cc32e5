// A replacement for the servers the app calls: which host answers what, and the small hosts (club app tables, feeds, images, distances, reachability).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeDex.Server;

public static class Routes
{
    public const string ClubDataHost = "api.clubdata.example", ClubAppHost = "clubapp.example",
        MediaHost = "media.clubdata.example", FeedHost = "feeds.clubdata.example", MapsHost = "maps.googleapis.com";

    /// <summary>The hosts that are also answered over HTTPS (CONNECT host:443).</summary>
    public static readonly string[] SecureHosts = { MapsHost, "google.com", "www.google.com" };

    public static Response Handle(Request request)
    {
        switch (request.Host)
        {
            case ClubDataHost:
                return request.Path.StartsWith("/api/") ? ClubData.Api(request) : request.Path == "/banner.php" ? ClubData.Banner(request) : Response.NotFound();
            case ClubAppHost:
                return request.Path.Equals("/GetData.aspx", StringComparison.OrdinalIgnoreCase) ? ClubAppTable(request) : Response.NotFound();
            case MediaHost:
                return MediaFile(request.Path);
            case FeedHost:
                return Feed(request.Path);
            case MapsHost:
                // Unlike the real Distance Matrix service, no key or other parameters are checked,
                // and the answer is estimated from the coordinates rather than routed over roads.
                return request.Path == "/maps/api/distancematrix/json" ? Distance(request) : Response.NotFound();
            case "google.com":
            case "www.google.com":
                // Any path on these hosts gets the same fixed page with status 200, unlike the
                // real sites.
                return Response.Text("<html><body>OK</body></html>", "text/html; charset=utf-8");
            default:
                return Response.Text("unknown host " + request.Host, status: 502);
        }
    }

    // ---- shared helpers ----

    public static JToken Load(params string[] path)
    {
        var file = Path.Combine(new[] { Program.DataDir }.Concat(path).ToArray());
        return File.Exists(file) ? JToken.Parse(File.ReadAllText(file)) : null;
    }

    public static Response Json(object value)
    {
        return Response.Text(JsonConvert.SerializeObject(value), "application/json; charset=utf-8");
    }

    /// <summary>
    /// The moment a data record stands for, kept relative to now: "Uren" hours from now (rounded down to five
    /// minutes), or "Dag" days from today at "Tijd" (HH:mm).
    /// </summary>
    public static DateTime When(JObject record)
    {
        if (record["Uren"] != null)
        {
            var t = DateTime.Now.AddHours((double)record["Uren"]);
            return new DateTime(t.Ticks - t.Ticks % TimeSpan.FromMinutes(5).Ticks);
        }
        var time = TimeSpan.ParseExact((string)record["Tijd"] ?? "00:00", "hh\\:mm", CultureInfo.InvariantCulture);
        return DateTime.Today.AddDays((int?)record["Dag"] ?? 0).Add(time);
    }

    public static long UnixTime(DateTime local) { return new DateTimeOffset(local).ToUnixTimeSeconds(); }

    // ---- club app server: GetData.aspx?t=api_{table}&id={club} ----

    /// <summary>A table of data/clubapp/{table}.json: the rows under "*" (every club) and under the club's code; 9995 when none.</summary>
    static Response ClubAppTable(Request request)
    {
        string table = request.Arg("t") ?? "", club = request.Arg("id") ?? "";
        var rows = new JArray();
        var data = table.StartsWith("api_") && table.Skip(4).All(char.IsLetter) ? Load("clubapp", table.Substring(4) + ".json") : null;
        foreach (var key in new[] { "*", club })
            foreach (var row in data?[key] as JArray ?? new JArray())
                rows.Add(row);
        return Json(new { Errorcode = rows.Count > 0 ? "1000" : "9995", Message = "", List = rows });
    }

    // ---- images and uploaded files: http://media.clubdata.example/img/{file}, /uploads/{file} ----

    static Response MediaFile(string path)
    {
        var parts = path.Trim('/').Split('/');
        if (parts.Length != 2 || parts[1].Contains("..") || parts[1].Length == 0)
            return Response.NotFound();
        string file = parts[0] == "img" ? Path.Combine(Program.DataDir, "images", parts[1])
                    : parts[0] == "uploads" ? Path.Combine(Program.UploadDir, parts[1]) : null;
        if (file == null || !File.Exists(file))
            return Response.NotFound();
        string ext = Path.GetExtension(file);
        return new Response { ContentType = ext == ".png" ? "image/png" : ext == ".mp4" ? "video/mp4" : "image/jpeg", Body = File.ReadAllBytes(file) };
    }

    // ---- feeds: http://feeds.clubdata.example/{club}/{feed}.rss and /{club}/tweets.json ----

    static Response Feed(string path)
    {
        var parts = path.Trim('/').Split('/');
        if (parts.Length != 2 || parts[0].Contains(".."))
            return Response.NotFound();
        if (parts[1] == "tweets.json")
        {
            var tweets = Load(parts[0], "tweets.json") as JArray;
            return tweets == null ? Response.NotFound() : Json(tweets.Cast<JObject>().Select(t => new { Gebruiker = (string)t["Gebruiker"], Tekst = (string)t["Tekst"], Datum = When(t).ToString("yyyy-MM-ddTHH:mm:sszzz") }));
        }
        var feeds = Load(parts[0], "rss.json") as JObject;
        var feed = parts[1].EndsWith(".rss") && feeds != null ? feeds[parts[1].Substring(0, parts[1].Length - 4)] as JObject : null;
        if (feed == null)
            return Response.NotFound();
        var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<rss version=\"2.0\"><channel>");
        xml.Append("<title>" + SecurityElement.Escape((string)feed["Titel"]) + "</title><link>" + SecurityElement.Escape((string)feed["Link"]) + "</link>");
        foreach (JObject item in feed["Items"])
        {
            xml.Append("\n<item><title>" + SecurityElement.Escape((string)item["Titel"]) + "</title>");
            xml.Append("<description>" + SecurityElement.Escape((string)item["Tekst"]) + "</description>");
            xml.Append("<link>" + SecurityElement.Escape((string)item["Link"]) + "</link>");
            xml.Append("<pubDate>" + When(item).ToUniversalTime().ToString("r", CultureInfo.InvariantCulture) + "</pubDate>");
            if (item["Afbeelding"] != null)
                xml.Append("<enclosure url=\"" + SecurityElement.Escape((string)item["Afbeelding"]) + "\" type=\"image/png\" length=\"0\"/>");
            xml.Append("</item>");
        }
        xml.Append("\n</channel></rss>\n");
        return Response.Text(xml.ToString(), "application/rss+xml; charset=utf-8");
    }

    // ---- distance service: /maps/api/distancematrix/json?origins=lat,lon&destinations=lat,lon ----

    /// <summary>
    /// Driving distance and time estimated from the two positions: the great-circle distance times 1.3 for the
    /// roads, at 70 km/h on average.
    /// </summary>
    static Response Distance(Request request)
    {
        double[] from = Position(request.Arg("origins")), to = Position(request.Arg("destinations"));
        if (from == null || to == null)
            return Json(new { destination_addresses = new string[0], origin_addresses = new string[0], rows = new object[0], status = "INVALID_REQUEST" });
        double rad = Math.PI / 180, dLat = (to[0] - from[0]) * rad, dLon = (to[1] - from[1]) * rad;
        double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(from[0] * rad) * Math.Cos(to[0] * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
        int meters = (int)Math.Round(6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)) * 1.3);
        int seconds = (int)Math.Round(meters / (70 / 3.6));
        int minutes = Math.Max(1, (int)Math.Round(seconds / 60.0));
        var nl = CultureInfo.GetCultureInfo("nl-NL");
        // The texts are Dutch, with a decimal comma below 100 km; for example 12345 m gives "12,3
        // km", and 75 minutes give "1 uur 15 min.".
        string distanceText = meters < 1000 ? meters + " m" : (meters / 1000.0).ToString(meters < 100000 ? "0.0" : "0", nl) + " km";
        string durationText = minutes < 60 ? minutes + " min." : (minutes / 60) + " uur " + (minutes % 60) + " min.";
        return Json(new
        {
            destination_addresses = new[] { request.Arg("destinations") },
            origin_addresses = new[] { request.Arg("origins") },
            rows = new[] { new { elements = new[] { new { distance = new { text = distanceText, value = meters }, duration = new { text = durationText, value = seconds }, status = "OK" } } } },
            status = "OK"
        });
    }

    /// <summary>
    /// Only a single "lat,lon" pair is understood, whereas the real service also takes place names
    /// and addresses, and several origins or destinations separated by '|'; anything else here
    /// gives null and so the INVALID_REQUEST answer.
    /// </summary>
    static double[] Position(string text)
    {
        var parts = (text ?? "").Split(',');
        double lat, lon;
        if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
            && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon)
            && Math.Abs(lat) <= 90 && Math.Abs(lon) <= 180)
            return new[] { lat, lon };
        return null;
    }
}
