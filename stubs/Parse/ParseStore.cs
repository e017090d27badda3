// Stands in for the Parse cloud back end: an in-process store that keeps saved objects per class
// and answers the queries of the Parse stand-in (ParseObject, ParseQuery, ParseUser); it holds the app's own Config row.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Parse
{
    public static class ParseStore
    {
        internal static readonly object Lock = new object();

        // className -> objectId -> saved fields (ParseObject values are kept as Pointer).
        static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> classes =
            new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
        // username -> (objectId, password)
        static readonly Dictionary<string, KeyValuePair<string, string>> users =
            new Dictionary<string, KeyValuePair<string, string>>();
        static int nextId;
        // className/objectId -> creation date (kept apart from the fields, as the service does)
        static readonly Dictionary<string, DateTime> created = new Dictionary<string, DateTime>();
        static DateTime lastCreated;

        // The app's own data, there before any client saves: its Config row, with the lowest
        // online (multiplayer) version of the game it lets play.
        static readonly Dictionary<string, object> Config = new Dictionary<string, object> { { "MPVersion", 101 } };

        static ParseStore()
        {
            Clear();
        }

        internal sealed class Pointer
        {
            public string ClassName;
            public string ObjectId;
        }

        public static void Clear()
        {
            lock (Lock)
            {
                classes.Clear();
                users.Clear();
                created.Clear();
                ParseUser.CurrentUser = null;
                classes["Config"] = new Dictionary<string, Dictionary<string, object>> { { "config", new Dictionary<string, object>(Config) } };
            }
        }

        internal static void Save(ParseObject obj)
        {
            lock (Lock)
            {
                var fields = new Dictionary<string, object>();
                KeyValuePair<string, object>[] current;
                lock (obj.Fields) current = obj.Fields.ToArray();
                foreach (var kv in current)
                {
                    var po = kv.Value as ParseObject;
                    if (po != null)
                    {
                        if (po.ObjectId == null) Save(po);
                        fields[kv.Key] = new Pointer { ClassName = po.ClassName, ObjectId = po.ObjectId };
                    }
                    else
                    {
                        fields[kv.Key] = kv.Value;
                    }
                }
                if (obj.ObjectId == null)
                {
                    // Ids here come from a counter written as ten hex digits, so they are
                    // sequential, unlike the service's random ten-character ids.
                    obj.ObjectId = (++nextId).ToString("x10", CultureInfo.InvariantCulture);
                    // Each object is created later than the one before, so "newer than" is never a tie.
                    lastCreated = DateTime.UtcNow > lastCreated ? DateTime.UtcNow : lastCreated.AddTicks(1);
                    obj.CreatedAt = created[obj.ClassName + "/" + obj.ObjectId] = lastCreated;
                }
                Dictionary<string, Dictionary<string, object>> table;
                if (!classes.TryGetValue(obj.ClassName, out table))
                    classes[obj.ClassName] = table = new Dictionary<string, Dictionary<string, object>>();
                table[obj.ObjectId] = fields;
            }
        }

        internal static void SignUp(ParseUser user)
        {
            lock (Lock)
            {
                // Both cases give OtherCause here. The Parse service answers a missing username
                // with UsernameMissing (200) and a missing password with PasswordMissing (201).
                if (string.IsNullOrEmpty(user.Username) || string.IsNullOrEmpty(user.Password))
                    throw new ParseException(ParseException.ErrorCode.OtherCause, "username and password are required");
                if (users.ContainsKey(user.Username))
                    throw new ParseException(ParseException.ErrorCode.UsernameTaken, "username " + user.Username + " already taken");
                Save(user);
                users[user.Username] = new KeyValuePair<string, string>(user.ObjectId, user.Password);
            }
        }

        internal static ParseUser LogIn(string username, string password)
        {
            lock (Lock)
            {
                KeyValuePair<string, string> entry;
                // A wrong name or password gives OtherCause here, while the Parse service reports
                // a failed login as ObjectNotFound (101).
                if (username == null || !users.TryGetValue(username, out entry) || entry.Value != password)
                    throw new ParseException(ParseException.ErrorCode.OtherCause, "invalid login parameters");
                return (ParseUser)Load(ParseUser.UserClassName, entry.Key, null);
            }
        }

        // Rows of a class as fresh objects; pointers under the included keys are fetched whole.
        internal static List<ParseObject> All(string className, ICollection<string> include)
        {
            lock (Lock)
            {
                Dictionary<string, Dictionary<string, object>> table;
                if (!classes.TryGetValue(className, out table))
                    return new List<ParseObject>();
                return table.Keys.Select(id => Load(className, id, include)).ToList();
            }
        }

        static ParseObject Load(string className, string objectId, ICollection<string> include)
        {
            var obj = className == ParseUser.UserClassName ? new ParseUser() : new ParseObject(className);
            obj.ObjectId = objectId;
            DateTime date;
            if (created.TryGetValue(className + "/" + objectId, out date))
                obj.CreatedAt = date;
            Dictionary<string, Dictionary<string, object>> table;
            Dictionary<string, object> fields;
            if (!classes.TryGetValue(className, out table) || !table.TryGetValue(objectId, out fields))
                return obj;
            foreach (var kv in fields)
            {
                var p = kv.Value as Pointer;
                if (p == null)
                {
                    obj.Fields[kv.Key] = kv.Value;
                }
                else if (include != null && include.Contains(kv.Key))
                {
                    obj.Fields[kv.Key] = Load(p.ClassName, p.ObjectId, null);
                }
                else
                {
                    var stub = p.ClassName == ParseUser.UserClassName ? new ParseUser() : new ParseObject(p.ClassName);
                    stub.ObjectId = p.ObjectId;
                    obj.Fields[kv.Key] = stub;
                }
            }
            return obj;
        }
    }
}
