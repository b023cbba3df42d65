// Stand-in for Parse's backend: every class's records in one JSON file (setting PARSE_STORE_FILE), locked per operation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace Parse
{
    // className -> objectId -> fields
    internal static class ParseStore
    {
        static string File => Environment.GetEnvironmentVariable("PARSE_STORE_FILE") is { Length: > 0 } f ? f : "parse-store.json";

        // Runs f on the stored records with the file locked against other threads and processes, then writes them back.
        public static T Use<T>(Func<Dictionary<string, Dictionary<string, Dictionary<string, object>>>, T> f)
        {
            FileStream fs;
            while (true)
            {
                try { fs = new FileStream(File, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); break; }
                catch (IOException) { Thread.Sleep(10); }
            }
            using (fs)
            {
                var store = fs.Length == 0 ? new() : JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, JsonElement>>>>(fs)
                    .ToDictionary(c => c.Key, c => c.Value.ToDictionary(o => o.Key, o => o.Value.ToDictionary(p => p.Key, p => Plain(p.Value))));
                var result = f(store);
                fs.SetLength(0);
                fs.Position = 0;
                JsonSerializer.Serialize(fs, store, new JsonSerializerOptions { WriteIndented = true });
                return result;
            }
        }

        static object Plain(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out var l) ? l : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Null => null,
            _ => e.Clone()
        };

        public static Dictionary<string, Dictionary<string, object>> Class(this Dictionary<string, Dictionary<string, Dictionary<string, object>>> store, string className)
        {
            if (!store.TryGetValue(className, out var c))
                store[className] = c = new();
            return c;
        }

        /// <summary>
        /// Ids here are ten hex digits taken from a new GUID, where Parse Server draws ten letters
        /// and digits.
        /// </summary>
        public static string NewId() => Guid.NewGuid().ToString("N")[..10];
    }
}
