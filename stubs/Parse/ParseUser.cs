// Stand-in for Parse's Unity SDK ParseUser and ParseFacebookUtils: users are "_User" records in the ParseStore file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        internal const string ClassName = "_User";

        public ParseUser() : base(ClassName) { }

        /// <summary>
        /// Kept only in memory here; the Parse SDK also stores the current user on disk so it
        /// survives a restart.
        /// </summary>
        public static ParseUser CurrentUser { get; internal set; }

        public static void LogOut() => CurrentUser = null;

        public static ParseQuery<ParseUser> Query => new(ClassName);

        public static Task<ParseUser> LogInAsync(string username, string password) => Task.Run(() =>
            CurrentUser = ParseStore.Use(s =>
            {
                var p = s.Class(ClassName).FirstOrDefault(u => Equals(u.Value.GetValueOrDefault("username"), username)
                                                              && Equals(u.Value.GetValueOrDefault("password"), password));
                if (p.Key == null)
                    throw new Exception("invalid login parameters");
                return (ParseUser)Load(ClassName, p.Key, p.Value);
            }));
    }

    public static class ParseFacebookUtils
    {
        // Finds the user linked to the Facebook id, or makes one (with no "name" yet), and signs it in.
        public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiresAt) => Task.Run(() =>
            ParseUser.CurrentUser = ParseStore.Use(s =>
            {
                if (string.IsNullOrEmpty(userId))
                    throw new Exception("Facebook user id is missing");
                // accessToken and expiresAt go unused here; the Parse SDK sends them to its server
                // to check.
                var users = s.Class(ParseUser.ClassName);
                var p = users.FirstOrDefault(u => Equals(u.Value.GetValueOrDefault("facebookId"), userId));
                if (p.Key == null)
                {
                    var id = ParseStore.NewId();
                    users[id] = new() { ["username"] = ParseStore.NewId(), ["facebookId"] = userId };
                    p = new(id, users[id]);
                }
                return (ParseUser)ParseObject.Load(ParseUser.ClassName, p.Key, p.Value);
            }));
    }
}
