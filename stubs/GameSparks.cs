// Stands in for the GameSparks SDK and the game's backend (its cloud code events and leaderboard):
// a plain local backend that keeps its players and the score leaderboard in a JSON file in the data
// folder. GAMESPARKS_OFFLINE=1 keeps it unreachable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Facebook.Unity;
using GameSparks.Api.Responses;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        public static bool Available;
        public static bool Authenticated;
        public static Action<bool> GameSparksAvailable;
        public static Action<string> GameSparksAuthenticated;

        // The backend's clock is the wall clock moved by this offset (tests move it).
        internal static TimeSpan clockOffset;
        internal static string playerId;
        static bool connecting;
        const string SessionKey = "GS_SESSION_PLAYER";

        internal static void Reset()
        {
            Available = false;
            Authenticated = false;
            GameSparksAvailable = null;
            GameSparksAuthenticated = null;
            clockOffset = TimeSpan.Zero;
            playerId = null;
            connecting = false;
        }

        // The connection comes up on the next frame; an earlier run's player is signed in again.
        internal static void Connect()
        {
            if (connecting)
                return;
            connecting = true;
            Host.Later(() =>
            {
                if (Environment.GetEnvironmentVariable("GAMESPARKS_OFFLINE") == "1")
                    return;
                Available = true;
                if (GameSparksAvailable != null)
                    GameSparksAvailable(true);

                string id = PlayerPrefs.GetString(SessionKey);
                if (!string.IsNullOrEmpty(id) && Backend.Read().players.ContainsKey(id))
                    SignIn(id);
            });
        }

        internal static void SignIn(string id)
        {
            playerId = id;
            Authenticated = true;
            PlayerPrefs.SetString(SessionKey, id);
            PlayerPrefs.Save();
            if (GameSparksAuthenticated != null)
                GameSparksAuthenticated(id);
        }

        internal static double EpochNow()
        {
            return Math.Floor((DateTime.UtcNow + clockOffset - DateTime.UnixEpoch).TotalMilliseconds);
        }

        // Nothing in the game stores a promotion; a test stores one for the signed-in player.
        internal static void StorePromoOffer(int typeIndex)
        {
            Backend.Data data = Backend.Read();
            data.players[playerId].promo = typeIndex;
            Backend.Write(data);
        }
    }

    public class GameSparksUnity : MonoBehaviour
    {
        void Start()
        {
            GS.Connect();
        }
    }

    public class GSData
    {
        readonly Dictionary<string, object> data;

        internal GSData(Dictionary<string, object> data)
        {
            this.data = data;
        }

        public string JSON
        {
            get { return JsonSerializer.Serialize(data); }
        }

        object Get(string key)
        {
            object value;
            return data.TryGetValue(key, out value) ? value : null;
        }

        public GSData GetGSData(string key)
        {
            Dictionary<string, object> inner = Get(key) as Dictionary<string, object>;
            return inner == null ? null : new GSData(inner);
        }

        public string GetString(string key)
        {
            return Get(key) as string;
        }

        public double? GetDouble(string key)
        {
            object value = Get(key);
            return value == null ? (double?)null : Convert.ToDouble(value);
        }

        public int? GetInt(string key)
        {
            object value = Get(key);
            return value == null ? (int?)null : Convert.ToInt32(value);
        }

        public bool? GetBoolean(string key)
        {
            return Get(key) as bool?;
        }
    }

    // The backend: its data file, read on use and written on change, and its answers.
    static class Backend
    {
        internal class Player
        {
            public string displayName, facebookId, playerDATA;
            public double? dr_TIMESTAMP;
            public int? promo;
        }

        internal class Entry
        {
            public long SCORE, LEVELS_COMPLETED;
        }

        internal class Data
        {
            public Dictionary<string, Player> players = new Dictionary<string, Player>();
            public Dictionary<string, Entry> SCORE_LEADERBOARD = new Dictionary<string, Entry>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        static string FilePath
        {
            get { return Application.persistentDataPath + "/gamesparks.json"; }
        }

        internal static Data Read()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath), options) : new Data();
        }

        internal static void Write(Data data)
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data, options));
        }

        static Dictionary<string, object> Error(string key, string what)
        {
            return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { key, what } } } };
        }

        static Dictionary<string, object> NotSignedIn(Data data)
        {
            return GS.playerId != null && data.players.ContainsKey(GS.playerId) ? null : Error("authentication", "NOTAUTHORIZED");
        }

        internal static Dictionary<string, object> FacebookConnect(string token)
        {
            string facebookId, name;
            if (!GS.Available || !FB.TryGetUser(token, out facebookId, out name))
                return Error("accessToken", "NOTAUTHORIZED");

            Data data = Read();
            string id = data.players.FirstOrDefault(p => p.Value.facebookId == facebookId).Key;
            if (id == null)
            {
                id = Guid.NewGuid().ToString("N");
                data.players[id] = new Player { displayName = name, facebookId = facebookId };
                Write(data);
            }
            GS.SignIn(id);
            return new Dictionary<string, object> { { "userId", id }, { "displayName", data.players[id].displayName } };
        }

        internal static Dictionary<string, object> LogEvent(string key, Dictionary<string, object> attributes)
        {
            Data data = Read();
            Dictionary<string, object> error = NotSignedIn(data);
            if (error != null)
                return error;

            Player player = data.players[GS.playerId];
            Dictionary<string, object> script = new Dictionary<string, object>();
            switch (key)
            {
                case "SAVE_PLAYER":
                    player.playerDATA = (string)attributes["DATA"];
                    break;
                case "LOAD_PLAYER":
                    if (player.playerDATA != null)
                        script["player_Data"] = new Dictionary<string, object> { { "playerDATA", player.playerDATA } };
                    break;
                case "DAILY_REWARD_SET":
                    player.dr_TIMESTAMP = GS.EpochNow();
                    break;
                case "DAILY_REWARD_GET":
                    if (player.dr_TIMESTAMP != null)
                        script["player_Data"] = new Dictionary<string, object> { { "dr_TIMESTAMP", player.dr_TIMESTAMP.Value } };
                    script["TIME_IN_EPOCH"] = GS.EpochNow();
                    break;
                case "SUBMIT_SCORE":
                    data.SCORE_LEADERBOARD[GS.playerId] = new Entry
                    {
                        SCORE = Convert.ToInt64(attributes["SCORE"]),
                        LEVELS_COMPLETED = Convert.ToInt64(attributes["LEVELS_COMPLETED"])
                    };
                    break;
                case "PROMO_IAP":
                    script["GOT_PROMO"] = player.promo != null;
                    if (player.promo != null)
                        script["TYPE_INDEX"] = player.promo.Value;
                    break;
                default:
                    return Error("eventKey", "INVALID: " + key);
            }

            if (key == "SAVE_PLAYER" || key == "DAILY_REWARD_SET" || key == "SUBMIT_SCORE")
                Write(data);
            return new Dictionary<string, object> { { "scriptData", script } };
        }

        internal static LeaderboardDataResponse Leaderboard(string shortCode, long entryCount)
        {
            Data data = Read();
            Dictionary<string, object> error = NotSignedIn(data);
            if (error == null && shortCode != "SCORE_LEADERBOARD")
                error = Error("leaderboardShortCode", "INVALID");
            if (error != null)
                return new LeaderboardDataResponse(new GSData(error), null);

            List<LeaderboardDataResponse._LeaderboardData> rows = data.SCORE_LEADERBOARD
                .OrderByDescending(e => e.Value.SCORE)
                .Take((int)entryCount)
                .Select((e, i) => new LeaderboardDataResponse._LeaderboardData
                {
                    Rank = i + 1,
                    UserId = e.Key,
                    UserName = data.players[e.Key].displayName,
                    JSONData = new Dictionary<string, object> { { "SCORE", e.Value.SCORE }, { "LEVELS_COMPLETED", e.Value.LEVELS_COMPLETED } }
                })
                .ToList();
            return new LeaderboardDataResponse(new GSData(new Dictionary<string, object>()), rows);
        }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Core;

    // Every request is answered on the next frame, as a server's answer would come.
    public class LogEventRequest
    {
        string eventKey;
        readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public LogEventRequest SetEventKey(string key)
        {
            eventKey = key;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, string value)
        {
            attributes[name] = value;
            return this;
        }

        public LogEventRequest SetEventAttribute(string name, long value)
        {
            attributes[name] = value;
            return this;
        }

        public void Send(Action<LogEventResponse> callback)
        {
            Host.Later(() => callback(new LogEventResponse(new GSData(Backend.LogEvent(eventKey, attributes)))));
        }
    }

    public class LeaderboardDataRequest
    {
        string shortCode;
        long entryCount;

        public LeaderboardDataRequest SetLeaderboardShortCode(string code)
        {
            shortCode = code;
            return this;
        }

        public LeaderboardDataRequest SetEntryCount(long count)
        {
            entryCount = count;
            return this;
        }

        public void Send(Action<LeaderboardDataResponse> callback)
        {
            Host.Later(() => callback(Backend.Leaderboard(shortCode, entryCount)));
        }
    }

    public class FacebookConnectRequest
    {
        string accessToken;

        public FacebookConnectRequest SetAccessToken(string token)
        {
            accessToken = token;
            return this;
        }

        // The stand-in always switches to the player behind the token, as the scripts ask.
        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLink)
        {
            // The flag is dropped: in GameSparks, false links the Facebook account to the
            // signed-in player, whereas here no link is made and the player is found or made by
            // Facebook id alone.
            return this;
        }

        public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible)
        {
            // The flag is dropped: in GameSparks it decides whether the request may switch to a
            // player the Facebook account already belongs to; here that switch always happens.
            return this;
        }

        public void Send(Action<AuthenticationResponse> callback)
        {
            Host.Later(() => callback(new AuthenticationResponse(new GSData(Backend.FacebookConnect(accessToken)))));
        }
    }
}

namespace GameSparks.Api.Responses
{
    using GameSparks.Core;

    // What every answer of the backend carries: its errors, if any.
    public class GSResponse
    {
        protected readonly GSData response;

        internal GSResponse(GSData response)
        {
            this.response = response;
        }

        public bool HasErrors
        {
            get { return Errors != null; }
        }

        public GSData Errors
        {
            get { return response.GetGSData("error"); }
        }
    }

    public class LogEventResponse : GSResponse
    {
        internal LogEventResponse(GSData response) : base(response)
        {
        }

        public GSData ScriptData
        {
            get { return response.GetGSData("scriptData"); }
        }

        public string JSONString
        {
            get { return response.JSON; }
        }
    }

    public class AuthenticationResponse : GSResponse
    {
        internal AuthenticationResponse(GSData response) : base(response)
        {
        }

        public string DisplayName
        {
            get { return response.GetString("displayName"); }
        }
    }

    public class LeaderboardDataResponse : GSResponse
    {
        public class _LeaderboardData
        {
            public long? Rank { get; internal set; }
            public string UserName { get; internal set; }
            public string UserId { get; internal set; }
            public IDictionary<string, object> JSONData { get; internal set; }
        }

        internal LeaderboardDataResponse(GSData response, List<_LeaderboardData> data) : base(response)
        {
            Data = data;
        }

        public IEnumerable<_LeaderboardData> Data { get; private set; }
    }
}

namespace GameSparks.Api.Messages
{
    // The scripts only import this namespace; no message reaches them here.
    public class ScriptMessage
    {
    }
}

namespace GameSparks.Platforms
{
    public interface IGameSparksTimer
    {
    }

    public interface IGameSparksWebSocket
    {
    }
}
