// Stand-in for the Facebook Unity SDK (FB, FBResult, its delegates, Facebook.HttpMethod): signs in the user the settings name and answers the Graph calls the game makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Facebook;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public string Text;
    public string Error;
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; }
    public static string AccessToken { get; private set; }
    public static DateTime AccessTokenExpiresAt { get; private set; }

    static string Setting(string name) => Environment.GetEnvironmentVariable(name) ?? "";

    /// <summary>
    /// onHideUnity is never called here, while the SDK calls it when Facebook's interface covers or
    /// uncovers the game on Canvas; onInitComplete runs at once.
    /// </summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse = null)
    {
        IsInitialized = true;
        Debug.Log("FB.Init done");
        onInitComplete?.Invoke();
    }

    // Signs in the user named by FB_USER_ID; with none set the login is cancelled.
    public static void Login(string scope, FacebookDelegate callback)
    {
        // No login dialog is shown and scope is only logged, whereas the SDK asks the player to
        // grant those permissions.
        var id = Setting("FB_USER_ID");
        if (id == "")
        {
            Debug.Log("FB.Login cancelled: no FB_USER_ID");
            callback(new FBResult { Text = Json(new Dictionary<string, object> { ["is_logged_in"] = false, ["cancelled"] = true }) });
            return;
        }
        UserId = id;
        AccessToken = Guid.NewGuid().ToString("N");
        AccessTokenExpiresAt = DateTime.UtcNow.AddDays(60);
        IsLoggedIn = true;
        Debug.Log("FB.Login as " + id + " (" + scope + ")");
        callback(new FBResult { Text = Json(new Dictionary<string, object> { ["is_logged_in"] = true, ["user_id"] = id, ["access_token"] = AccessToken }) });
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData = null)
    {
        string error = null;
        object answer = null;
        var parts = query.Split('?', 2);
        var args = (parts.Length > 1 ? parts[1] : "").Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(a => a.Split('=', 2)).ToDictionary(a => a[0], a => Uri.UnescapeDataString(a.Length > 1 ? a[1] : ""));
        if (!IsLoggedIn)
            error = "An active access token must be used to query information about the current user.";
        else if (parts[0] == "me" && method == HttpMethod.GET)
        {
            var me = new Dictionary<string, object>();
            foreach (var field in args.GetValueOrDefault("fields", "id,name").Split(',').Select(f => f.Trim()))
            {
                if (field == "id") me["id"] = UserId;
                else if (field == "name") me["name"] = UserName;
                else if (field == "picture") me["picture"] = new { data = new { url = "https://graph.facebook.com/" + UserId + "/picture" } };
                else error = "(#100) Tried accessing nonexisting field (" + field + ")";
            }
            answer = me;
        }
        else if (parts[0] == "me/friends" && method == HttpMethod.GET)
        {
            // Friends come from FB_FRIEND_IDS, each named Friend plus its id rather than by the
            // name Facebook holds.
            var ids = Setting("FB_FRIEND_IDS").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            int limit = int.Parse(args.GetValueOrDefault("limit", "25")), offset = int.Parse(args.GetValueOrDefault("offset", "0"));
            var paging = new Dictionary<string, object>();
            if (offset + limit < ids.Length)
                paging["next"] = "https://graph.facebook.com/me/friends?limit=" + limit + "&offset=" + (offset + limit);
            answer = new Dictionary<string, object>
            {
                ["data"] = ids.Skip(offset).Take(limit).Select(f => new { id = f, name = "Friend " + f }),
                ["paging"] = paging
            };
        }
        else if (parts[0] == "me/photos" && method == HttpMethod.POST)
        {
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (formData?.binaryData == null || !formData.binaryData.AsSpan().StartsWith(png))
                error = "(#324) Requires upload file";
            else
            {
                // Nothing is uploaded and the id is random, whereas Graph stores the photo and
                // returns the id it gave it.
                answer = new { id = System.Random.Shared.NextInt64(100000000000000, 999999999999999).ToString() };
                Debug.Log("FB photo posted: " + formData.binaryData.Length + " bytes, message \"" + formData.fields.GetValueOrDefault("message") + "\"");
            }
        }
        else
            error = "Unknown path components: /" + parts[0] + " (" + method + ")";

        Debug.Log("FB.API " + method + " " + query + (error == null ? " ok" : " error: " + error));
        callback(error == null ? new FBResult { Text = Json(answer) }
                               : new FBResult { Error = error, Text = Json(new { error = new { message = error } }) });
    }

    static string UserName => Environment.GetEnvironmentVariable("FB_USER_NAME") is { Length: > 0 } n ? n : "Player " + UserId;

    static string Json(object o) => JsonSerializer.Serialize(o, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
}
