// Stand-in for the Playtomic SDK: leaderboard listing over the engine's WWW from the services stand-in (GAME_SERVICES_URL).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class PlayerScore
{
    public string Name;
    public string FBUserId;
    public long Points;
    public DateTime SDate;
}

public class Playtomic_Response
{
    public bool Success;
    public int ErrorCode;
    public List<PlayerScore> Scores = new List<PlayerScore>();
}

public static class Playtomic
{
    static readonly Dictionary<string, Playtomic_Response> responses = new Dictionary<string, Playtomic_Response>();
    static bool initialized = false;
    static int gameId;
    static string publicKey;

    public static void Initialize(int gameid, string publickey, string privatekey)
    {
        gameId = gameid;
        publicKey = publickey;
        initialized = true;
    }

    static string BaseUrl
    {
        get
        {
            // Unlike the Playtomic SDK, which talks to Playtomic's hosted servers, this stub sends
            // every request to GAME_SERVICES_URL, or to the local services stub on port 8765 when
            // that variable is unset or empty.
            string url = Environment.GetEnvironmentVariable("GAME_SERVICES_URL");
            return (string.IsNullOrEmpty(url) ? "http://127.0.0.1:8765" : url).TrimEnd('/');
        }
    }

    public static class Leaderboards
    {
        // The last response of each call, by the call's name ("List").
        public static Playtomic_Response GetResponse(string section)
        {
            Playtomic_Response response;
            return responses.TryGetValue(section, out response) ? response : new Playtomic_Response { ErrorCode = 1 };
        }

        // Yields null until the request is done, then keeps the response under "List".
        public static IEnumerator List(string table, bool highest, string mode, int page, int perpage)
        {
            if (!initialized)
            {
                responses["List"] = new Playtomic_Response { ErrorCode = 1 };
                yield break;
            }
            string url = BaseUrl + "/playtomic/leaderboards/list?gameid=" + gameId
                + "&publickey=" + Uri.EscapeDataString(publicKey ?? string.Empty)
                + "&table=" + Uri.EscapeDataString(table ?? string.Empty)
                + "&highest=" + (highest ? "true" : "false")
                + "&mode=" + Uri.EscapeDataString(mode ?? string.Empty)
                + "&page=" + page + "&perpage=" + perpage;
            var request = new UnityEngine.WWW(url);
            while (!request.isDone) yield return null;
            responses["List"] = string.IsNullOrEmpty(request.error) ? Read(request.text) : new Playtomic_Response { ErrorCode = 1 };
        }

        static Playtomic_Response Read(string json)
        {
            var response = new Playtomic_Response();
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    JsonElement root = doc.RootElement;
                    response.Success = root.GetProperty("success").GetBoolean();
                    response.ErrorCode = root.GetProperty("errorcode").GetInt32();
                    foreach (JsonElement s in root.GetProperty("scores").EnumerateArray())
                    {
                        response.Scores.Add(new PlayerScore
                        {
                            Name = s.GetProperty("name").GetString(),
                            FBUserId = s.GetProperty("fbuserid").GetString(),
                            Points = s.GetProperty("points").GetInt64(),
                            SDate = DateTime.Parse(s.GetProperty("sdate").GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime(),
                        });
                    }
                }
            }
            catch (Exception)
            {
                return new Playtomic_Response { ErrorCode = 1 };
            }
            return response;
        }
    }
}
