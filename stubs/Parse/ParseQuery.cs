// Stands in for the Parse SDK's ParseQuery<T>: filters, order and limit are applied to the rows
// kept by the in-process ParseStore. Each call returns a new query, as the SDK does.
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
        readonly List<Func<ParseObject, bool>> filters = new List<Func<ParseObject, bool>>();
        readonly List<string> include = new List<string>();
        string orderKey;
        int? limit;

        public ParseQuery(string className)
        {
            this.className = className;
        }

        ParseQuery<T> With(Action<ParseQuery<T>> change)
        {
            var q = new ParseQuery<T>(className) { orderKey = orderKey, limit = limit };
            q.filters.AddRange(filters);
            q.include.AddRange(include);
            change(q);
            return q;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            return With(q => q.filters.Add(o => o.ContainsKey(key) && Same(o[key], value)));
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            return With(q => q.filters.Add(o => !o.ContainsKey(key) || !Same(o[key], value)));
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value)
        {
            return With(q => q.filters.Add(o => Value(o, key) != null && Compare(Value(o, key), value) > 0));
        }

        // A field, or the creation date under the service's key "createdAt".
        static object Value(ParseObject o, string key)
        {
            // Only createdAt is read from outside Fields. Keys such as objectId or updatedAt,
            // which the service can filter and sort on, are treated as absent here.
            if (key == "createdAt")
                return o.CreatedAt;
            return o.ContainsKey(key) ? o[key] : null;
        }

        public ParseQuery<T> WhereExists(string key)
        {
            return With(q => q.filters.Add(o => o.ContainsKey(key)));
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            return With(q => q.orderKey = key);
        }

        public ParseQuery<T> Include(string key)
        {
            return With(q => q.include.Add(key));
        }

        public ParseQuery<T> Limit(int count)
        {
            return With(q => q.limit = count);
        }

        List<ParseObject> Matches()
        {
            return ParseStore.All(className, include).Where(o => filters.All(f => f(o))).ToList();
        }

        List<T> Run()
        {
            IEnumerable<ParseObject> rows = Matches();
            if (orderKey != null)
                rows = rows.OrderByDescending(o => Value(o, orderKey), Comparer<object>.Create(Compare));
            // With no Limit, every match is returned, while the Parse service caps a query at 100
            // rows by default.
            if (limit.HasValue)
                rows = rows.Take(limit.Value);
            return rows.Cast<T>().ToList();
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            return Task.Run(() => (IEnumerable<T>)Run());
        }

        public Task<T> FirstAsync()
        {
            return Task.Run(() =>
            {
                var first = Run().FirstOrDefault();
                if (first == null)
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "no results found for query");
                return first;
            });
        }

        public Task<int> CountAsync()
        {
            return Task.Run(() => Matches().Count);
        }

        static bool Same(object a, object b)
        {
            var pa = a as ParseObject;
            var pb = b as ParseObject;
            if (pa != null || pb != null)
                return pa != null && pb != null && pa.ClassName == pb.ClassName && pa.ObjectId != null && pa.ObjectId == pb.ObjectId;
            if (IsNumber(a) && IsNumber(b))
                return Compare(a, b) == 0;
            return Equals(a, b);
        }

        static bool IsNumber(object v)
        {
            return v is int || v is long || v is float || v is double || v is short || v is byte || v is uint || v is decimal;
        }

        // Missing values sort below everything else.
        static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            if (IsNumber(a) && IsNumber(b))
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            if (a is DateTime && b is DateTime)
                return ((DateTime)a).CompareTo((DateTime)b);
            return string.CompareOrdinal(a.ToString(), b.ToString());
        }
    }
}
