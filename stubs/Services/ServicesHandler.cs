// Stand-in for the game's online services (Scoreoid leaderboard API, Facebook pictures, Playtomic list): request handling.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

public class ServiceResponse
{
    public int Status = 200;
    public string ContentType = "text/plain; charset=utf-8";
    public byte[] Body = new byte[0];

    public string Text { get { return Encoding.UTF8.GetString(Body); } }

    public static ServiceResponse OfText(int status, string text, string contentType)
    {
        return new ServiceResponse { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
    }
}

public class StoredScore
{
    public string Username { get; set; }
    public int Score { get; set; }
    public string Platform { get; set; }
    public string Leaderboard { get; set; }
    public int Difficulty { get; set; }
    public string Email { get; set; }
    public DateTime Date { get; set; }
}

public class ServicesHandler
{
    readonly string dataFile;
    readonly byte[] key;
    readonly object gate = new object();
    List<StoredScore> scores = new List<StoredScore>();

    // key: the DES key and IV of the Scoreoid scheme (8 ASCII bytes).
    public ServicesHandler(string dataFile, byte[] key)
    {
        this.dataFile = dataFile;
        this.key = key;
        if (File.Exists(dataFile))
            scores = JsonSerializer.Deserialize<List<StoredScore>>(File.ReadAllText(dataFile)) ?? new List<StoredScore>();
    }

    // The key setting: GAME_SCOREOID_KEY, default "YOUR_KEY".
    public static byte[] KeyFromSetting()
    {
        string k = Environment.GetEnvironmentVariable("GAME_SCOREOID_KEY");
        return Encoding.ASCII.GetBytes(string.IsNullOrEmpty(k) ? "YOUR_KEY" : k);
    }

    // path: the URL path; fields: the query and form fields together.
    public ServiceResponse Handle(string path, IDictionary<string, string> fields)
    {
        lock (gate)
        {
            try
            {
                switch (path)
                {
                    case "/api/createScore":
                    case "/api/getScores":
                    case "/api/getBestScores":
                        return Scoreoid(path.Substring("/api/".Length), fields);
                    case "/playtomic/leaderboards/list":
                        return PlaytomicList(fields);
                }
                string[] parts = path.Trim('/').Split('/');
                if (parts.Length == 2 && parts[1] == "picture" && parts[0].Length > 0)
                    return new ServiceResponse { ContentType = "image/png", Body = Png.Blank(Size(fields, "width"), Size(fields, "height")) };
                return ServiceResponse.OfText(404, "not found: " + path, "text/plain; charset=utf-8");
            }
            catch (Exception e)
            {
                return ServiceResponse.OfText(400, "error: " + e.Message, "text/plain; charset=utf-8");
            }
        }
    }

    static string Get(IDictionary<string, string> fields, string name)
    {
        string value;
        return fields != null && fields.TryGetValue(name, out value) ? value : null;
    }

    static int Size(IDictionary<string, string> fields, string name)
    {
        int n;
        return int.TryParse(Get(fields, name), out n) ? Math.Clamp(n, 1, 2048) : 50;
    }

    // ---- Scoreoid ----

    ServiceResponse Scoreoid(string call, IDictionary<string, string> form)
    {
        string s = Get(form, "s");
        if (string.IsNullOrEmpty(s)) throw new Exception("missing field s");
        var query = HttpUtility.ParseQueryString(Decrypt(s));
        if (query["game_id"] != Get(form, "game_id")) throw new Exception("game_id does not match");

        string json;
        if (call == "createScore")
        {
            int score;
            if (string.IsNullOrEmpty(query["username"]) || !int.TryParse(query["score"], out score))
                throw new Exception("username and score are required");
            scores.Add(new StoredScore
            {
                Username = query["username"],
                Score = score,
                Platform = query["platform"] ?? string.Empty,
                Leaderboard = query["leaderboard"] ?? string.Empty,
                Difficulty = ParseInt(query["difficulty"], 0),
                Email = query["email"] ?? string.Empty,
                Date = DateTime.UtcNow,
            });
            Save();
            json = "{\"success\":[\"The score has been saved\"]}";
        }
        else
        {
            IEnumerable<StoredScore> found = scores;
            if (!string.IsNullOrEmpty(query["platform"])) found = found.Where(x => x.Platform == query["platform"]);
            if (!string.IsNullOrEmpty(query["difficulty"])) found = found.Where(x => x.Difficulty == ParseInt(query["difficulty"], -1));
            if (!string.IsNullOrEmpty(query["usernames"]))
            {
                var names = new HashSet<string>(query["usernames"].Split(',').Select(n => n.Trim()));
                found = found.Where(x => names.Contains(x.Username));
            }
            if (call == "getBestScores")
                found = found.GroupBy(x => x.Username).Select(g => g.OrderByDescending(x => x.Score).First());

            bool byScore = query["order_by"] == "score";
            bool desc = query["order"] != "asc";
            if (byScore) found = desc ? found.OrderByDescending(x => x.Score) : found.OrderBy(x => x.Score);
            else found = desc ? found.OrderByDescending(x => x.Date) : found.OrderBy(x => x.Date);

            // limit is "N" or "start,N".
            if (!string.IsNullOrEmpty(query["limit"]))
            {
                string[] l = query["limit"].Split(',');
                int start = l.Length > 1 ? ParseInt(l[0], 0) : 0;
                found = found.Skip(start).Take(ParseInt(l[l.Length - 1], 0));
            }

            json = JsonSerializer.Serialize(found.Select(x => new Dictionary<string, object>
            {
                ["Player"] = new Dictionary<string, object> { ["username"] = x.Username },
                ["Score"] = new Dictionary<string, object>
                {
                    ["score"] = x.Score,
                    ["leaderboard"] = x.Leaderboard,
                    ["platform"] = x.Platform,
                    ["difficulty"] = x.Difficulty,
                    ["created"] = x.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                },
            }));
        }
        return ServiceResponse.OfText(200, Encrypt(json), "text/plain; charset=utf-8");
    }

    static int ParseInt(string s, int fallback)
    {
        int n;
        return int.TryParse(s, out n) ? n : fallback;
    }

    void Save()
    {
        File.WriteAllText(dataFile, JsonSerializer.Serialize(scores, new JsonSerializerOptions { WriteIndented = true }));
    }

    // DES, CBC, PKCS7, key and IV both the key, UTF-8 text, base64: as the game does.
    public string Encrypt(string text)
    {
        using (DES des = DES.Create())
        using (ICryptoTransform t = des.CreateEncryptor(key, key))
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(t.TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    public string Decrypt(string base64)
    {
        using (DES des = DES.Create())
        using (ICryptoTransform t = des.CreateDecryptor(key, key))
        {
            byte[] crypted = Convert.FromBase64String(base64);
            return Encoding.UTF8.GetString(t.TransformFinalBlock(crypted, 0, crypted.Length));
        }
    }

    // ---- Playtomic ----

    // The global scores of the table's difficulty ("highscores" = 1, "highscores_insane" = 2, as the
    // game names them), one page; mode "newest" is newest first, any other mode by points.
    ServiceResponse PlaytomicList(IDictionary<string, string> query)
    {
        string table = Get(query, "table");
        int difficulty = table == "highscores" ? 1 : table == "highscores_insane" ? 2 : -1;
        int page = Math.Max(1, ParseInt(Get(query, "page"), 1));
        int perpage = Math.Max(1, ParseInt(Get(query, "perpage"), 20));

        // Unlike the real Playtomic service, which kept its own leaderboards, this list is drawn
        // from the scores stored through the Scoreoid calls, taking only those with platform
        // "global".
        IEnumerable<StoredScore> found = scores.Where(x => x.Platform == "global" && x.Difficulty == difficulty);
        if (Get(query, "mode") == "newest") found = found.OrderByDescending(x => x.Date);
        else if (Get(query, "highest") == "false") found = found.OrderBy(x => x.Score);
        else found = found.OrderByDescending(x => x.Score);
        List<StoredScore> all = found.ToList();

        var body = new Dictionary<string, object>
        {
            ["success"] = true,
            ["errorcode"] = 0,
            ["numscores"] = all.Count,
            ["scores"] = all.Skip((page - 1) * perpage).Take(perpage).Select(x => new Dictionary<string, object>
            {
                ["name"] = x.Username,
                ["points"] = x.Score,
                ["fbuserid"] = (x.Email ?? string.Empty).StartsWith("FB") ? x.Email.Substring(2) : string.Empty,
                ["sdate"] = x.Date.ToString("o", CultureInfo.InvariantCulture),
            }),
        };
        return ServiceResponse.OfText(200, JsonSerializer.Serialize(body), "application/json");
    }
}
