// Stand-in for Parse's Unity SDK ParseObject: fields saved to and read from the ParseStore file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        internal readonly string className;
        internal string objectId;
        internal Dictionary<string, object> data = new();

        public ParseObject(string className) { this.className = className; }

        public object this[string key] { get => data[key]; set => data[key] = value; }

        public bool ContainsKey(string key) => data.ContainsKey(key);

        public T Get<T>(string key) => (T)Convert.ChangeType(data[key], typeof(T), CultureInfo.InvariantCulture);

        // Merges a snapshot of the fields into the stored record, giving the object an id when new.
        public Task SaveAsync()
        {
            // Every field is merged with no createdAt or updatedAt set, whereas Parse sends only
            // changed fields and its server sets both timestamps.
            var fields = new Dictionary<string, object>(data);
            return Task.Run(() => objectId = ParseStore.Use(s =>
            {
                var records = s.Class(className);
                var id = objectId ?? ParseStore.NewId();
                if (!records.TryGetValue(id, out var record))
                    records[id] = record = new();
                foreach (var p in fields)
                    record[p.Key] = p.Value;
                return id;
            }));
        }

        public static ParseQuery<ParseObject> GetQuery(string className) => new(className);

        internal static ParseObject Load(string className, string id, Dictionary<string, object> record)
        {
            var o = className == ParseUser.ClassName ? new ParseUser() : new ParseObject(className);
            o.objectId = id;
            o.data = new(record);
            return o;
        }
    }
}
