// Stand-in for Parse's Unity SDK ParseQuery: filters and orders the records of one class in the ParseStore file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly Func<Dictionary<string, object>, bool> filter;
        readonly string orderKey;

        internal ParseQuery(string className, Func<Dictionary<string, object>, bool> filter = null, string orderKey = null)
        {
            this.className = className;
            this.filter = filter ?? (r => true);
            this.orderKey = orderKey;
        }

        public ParseQuery<T> OrderByDescending(string key) => new(className, filter, key);

        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var wanted = values.Select(v => Text(v)).ToHashSet();
            return new(className, r => filter(r) && r.TryGetValue(key, out var v) && wanted.Contains(Text(v)), orderKey);
        }

        /// <summary>
        /// Every matching record is returned here, while Parse caps a query that sets no limit at
        /// 100 results.
        /// </summary>
        public Task<IEnumerable<T>> FindAsync() => Task.Run(() => ParseStore.Use(s =>
        {
            var found = s.Class(className).Where(p => filter(p.Value)).ToList();
            if (orderKey != null)
                found.Sort((a, b) => Compare(b.Value.GetValueOrDefault(orderKey), a.Value.GetValueOrDefault(orderKey)));
            return found.Select(p => (T)ParseObject.Load(className, p.Key, p.Value)).ToList().AsEnumerable();
        }));

        static string Text(object v) => Convert.ToString(v, CultureInfo.InvariantCulture);

        // Missing values sort lowest; strings compare as text, everything else as numbers.
        static int Compare(object a, object b) =>
            a == null || b == null ? (a == null ? 0 : 1) - (b == null ? 0 : 1)
            : a is string || b is string ? string.CompareOrdinal(Text(a), Text(b))
            : Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
    }
}
