// Stands in for the Facebook SDK for Unity: one local player (named by FACEBOOK_NAME) signs in, the
// session and the posted score last between runs in PlayerPrefs, and the Graph calls the game makes
// are answered from them. Friends are not stood in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST
    }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public bool Cancelled
        {
            // Always false here, as no dialog is shown that could be cancelled; the SDK reports
            // true when the player backs out of a login or share dialog.
            get { return false; }
        }

        public string Error { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }

        internal static Result Answer(Dictionary<string, object> answer)
        {
            return new Result { ResultDictionary = answer, RawResult = JsonSerializer.Serialize(answer) };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            TokenString = "fb-token-" + userId;
            Permissions = permissions.ToList();
        }
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(this IEnumerable<string> list)
        {
            return string.Join(",", list);
        }
    }

    public static class FB
    {
        const string LoggedInKey = "FB_LOGGED_IN", PermissionsKey = "FB_PERMISSIONS", ScoreKey = "FB_SCORE_";
        static bool failNextLogin;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        internal static void Reset()
        {
            IsInitialized = false;
            IsLoggedIn = false;
            AccessToken.CurrentAccessToken = null;
            failNextLogin = false;
        }

        // For tests: the next login answers not logged in, with an error.
        internal static void FailNextLogin()
        {
            failNextLogin = true;
        }

        static string UserName
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("FACEBOOK_NAME");
                return string.IsNullOrEmpty(name) ? "Local Player" : name;
            }
        }

        // Derived from the name, so the same player has the same id on every run.
        static string UserId
        {
            get { return (BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(UserName))) % 1000000000000000UL).ToString(); }
        }

        // For the GameSparks stand-in: the user behind an access token, as Facebook's servers tell it.
        internal static bool TryGetUser(string token, out string id, out string name)
        {
            bool known = AccessToken.CurrentAccessToken != null && token == AccessToken.CurrentAccessToken.TokenString;
            id = known ? UserId : null;
            name = known ? UserName : null;
            return known;
        }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            // onHideUnity is never called here; the SDK calls it on platforms where its UI covers
            // or uncovers the game.
            Host.Later(() =>
            {
                IsInitialized = true;
                if (PlayerPrefs.GetInt(LoggedInKey) == 1)
                    SignIn(PlayerPrefs.GetString(PermissionsKey).Split(',', StringSplitOptions.RemoveEmptyEntries));
                onInitComplete();
            });
        }

        /// <summary>
        /// Does nothing here; the SDK logs an app activation event for the app's analytics.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        static void LogIn(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            Host.Later(() =>
            {
                if (failNextLogin)
                {
                    failNextLogin = false;
                    SignIn(null);
                    callback(new Result { Error = "Login failed" });
                    return;
                }
                IEnumerable<string> granted = IsLoggedIn ? AccessToken.CurrentAccessToken.Permissions : new string[0];
                SignIn(granted.Union(permissions));
                callback(Result.Answer(new Dictionary<string, object>
                {
                    { "user_id", UserId },
                    { "granted_permissions", AccessToken.CurrentAccessToken.Permissions.ToCommaSeparateList() }
                }));
            });
        }

        // Signs the local player in with these permissions (out when null) and keeps the session.
        static void SignIn(IEnumerable<string> permissions)
        {
            IsLoggedIn = permissions != null;
            AccessToken.CurrentAccessToken = IsLoggedIn ? new AccessToken(UserId, permissions) : null;
            PlayerPrefs.SetInt(LoggedInKey, IsLoggedIn ? 1 : 0);
            PlayerPrefs.SetString(PermissionsKey, IsLoggedIn ? AccessToken.CurrentAccessToken.Permissions.ToCommaSeparateList() : "");
            PlayerPrefs.Save();
        }

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            Host.Later(() => callback(Graph(query, method, formData)));
        }

        static Result Graph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            if (!IsLoggedIn)
                return new Result { Error = "Not logged in" };

            if (query == "/me/scores" && method == HttpMethod.POST)
            {
                if (!AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
                    return new Result { Error = "publish_actions permission required" };
                PlayerPrefs.SetInt(ScoreKey + UserId, int.Parse(formData["score"]));
                PlayerPrefs.Save();
                return Result.Answer(new Dictionary<string, object> { { "success", true } });
            }

            if (query.StartsWith("/app/scores") && method == HttpMethod.GET)
            {
                // The local player is the only one with friends' data here: one row once a score was posted.
                List<object> rows = new List<object>();
                if (PlayerPrefs.HasKey(ScoreKey + UserId))
                {
                    rows.Add(new Dictionary<string, object>
                    {
                        { "score", PlayerPrefs.GetInt(ScoreKey + UserId) },
                        { "user", new Dictionary<string, object> { { "name", UserName }, { "id", UserId } } }
                    });
                }
                return Result.Answer(new Dictionary<string, object> { { "data", rows } });
            }

            return new Result { Error = "Unsupported request: " + method + " " + query };
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
            Uri picture, string mediaSource, Action<IResult> callback)
        {
            // No share dialog opens and every link argument is ignored; the callback gets a post
            // id as if the player had shared.
            Host.Later(() => callback(Posted("postId")));
        }

        public static void AppRequest(string message, string data, string title, Action<IAppRequestResult> callback)
        {
            // No request dialog opens and the message, data and title are ignored; the SDK lets
            // the player pick friends to send the request to.
            Host.Later(() => callback(Posted("request")));
        }

        // A dialog's answer: the id of what the signed-in player posted.
        static Result Posted(string key)
        {
            if (!IsLoggedIn)
                return new Result { Error = "Not logged in" };
            return Result.Answer(new Dictionary<string, object> { { key, UserId + "_" + DateTime.UtcNow.Ticks } });
        }
    }
}
