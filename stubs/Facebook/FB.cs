// Stand-in for the Facebook SDK's Facebook.Unity API (not the SDK): a plain local sign-in (fails only when env FB_STUB_LOGIN=fail) and a Graph API answered from the local photo folder (see LocalGraph.cs). Callbacks run at once.
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public DateTime ExpirationTime { get; private set; }

        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions, DateTime expirationTime)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
            ExpirationTime = expirationTime;
        }
    }

    /// <summary>One answer: the raw JSON text (or an error), with its parsed form.</summary>
    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public IList<object> ResultList { get; private set; }

        public Result(string rawResult, string error, bool cancelled = false, AccessToken token = null)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            AccessToken = token;
            var parsed = Json.Deserialize(rawResult);
            ResultDictionary = parsed as Dictionary<string, object>;
            ResultList = parsed as List<object>;
        }
    }

    public static class FB
    {
        const string UserId = "100000000000001";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// The onHideUnity and authResponse arguments are ignored here, whereas the SDK calls
        /// onHideUnity when its own dialogs hide or show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            UnityEngine.Debug.Log("FB stand-in: initialized");
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// This only logs, whereas the SDK also sends an app-activation event to Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            UnityEngine.Debug.Log("FB stand-in: app activated");
        }

        /// <summary>Logs in at once with the asked permissions; env FB_STUB_LOGIN=fail makes it fail.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Result result;
            if (!IsInitialized)
                result = new Result(null, "FB.Init() has not been called");
            else if (string.Equals(Environment.GetEnvironmentVariable("FB_STUB_LOGIN"), "fail", StringComparison.OrdinalIgnoreCase))
                result = new Result(null, "Login failed");
            else
            {
                // No login dialog appears, so every asked permission is granted and the user can
                // never cancel or decline, unlike the SDK, whose result may report Cancelled or
                // fewer permissions.
                var perms = new List<string>(permissions ?? new string[0]);
                AccessToken.CurrentAccessToken = new AccessToken("local-" + Guid.NewGuid().ToString("N"), UserId, perms, DateTime.UtcNow.AddDays(60));
                var raw = Json.Serialize(new Dictionary<string, object> {
                    { "user_id", UserId }, { "access_token", AccessToken.CurrentAccessToken.TokenString },
                    { "granted_permissions", perms } });
                result = new Result(raw, null, false, AccessToken.CurrentAccessToken);
            }
            UnityEngine.Debug.Log("FB stand-in: login " + (result.Error == null ? "succeeded" : "failed: " + result.Error));
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            UnityEngine.Debug.Log("FB stand-in: logged out");
        }

        /// <summary>Graph request answered from the local photo folder (GET only; needs a login).</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result;
            // formData is ignored and only GET is answered, whereas the SDK also sends POST and
            // DELETE requests, with formData, to the Graph API.
            if (!IsLoggedIn)
                result = new Result(null, "An active access token must be used to query information about the current user.");
            else if (method != HttpMethod.GET)
                result = new Result(null, "Unsupported request: " + method + " " + query);
            else
            {
                string error;
                var answer = LocalGraph.Get(query, UserId, out error);
                result = answer == null ? new Result(null, error) : new Result(Json.Serialize(answer), null);
            }
            if (callback != null) callback(result);
        }
    }
}
