// Stands in for the Parse SDK's ParseObject, ParseUser, ParseACL and ParseException; saves go to
// the in-process ParseStore and finish on a worker thread like the SDK's tasks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        internal readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }
        public string ObjectId { get; internal set; }
        public DateTime? CreatedAt { get; internal set; }
        /// <summary>
        /// The ACL is held only on this object. ParseStore.Save copies Fields alone, so the ACL is
        /// never stored or checked. The Parse service stores each object's ACL and refuses the
        /// reads and writes it does not grant.
        /// </summary>
        public ParseACL ACL { get; set; }

        public object this[string key]
        {
            get
            {
                lock (Fields) return Fields[key];
            }
            set
            {
                lock (Fields) Fields[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            lock (Fields) return Fields.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            return Convert<T>(this[key]);
        }

        public bool TryGetValue<T>(string key, out T result)
        {
            object value;
            lock (Fields)
            {
                if (!Fields.TryGetValue(key, out value))
                {
                    result = default(T);
                    return false;
                }
            }
            try
            {
                result = Convert<T>(value);
                return true;
            }
            catch (InvalidCastException)
            {
                result = default(T);
                return false;
            }
        }

        static T Convert<T>(object value)
        {
            if (value is T)
                return (T)value;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            throw new InvalidCastException("cannot read " + (value == null ? "null" : value.GetType().Name) + " as " + typeof(T).Name);
        }

        public Task SaveAsync()
        {
            return Task.Run(() => ParseStore.Save(this));
        }

        public static Task SaveAllAsync<T>(IEnumerable<T> objects) where T : ParseObject
        {
            var list = objects.ToList();
            return Task.Run(() =>
            {
                foreach (var o in list)
                    ParseStore.Save(o);
            });
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }
    }

    public class ParseUser : ParseObject
    {
        internal const string UserClassName = "_User";

        public ParseUser() : base(UserClassName)
        {
        }

        public static ParseUser CurrentUser { get; internal set; }

        public string Username
        {
            get
            {
                string name;
                return TryGetValue("username", out name) ? name : null;
            }
            set { this["username"] = value; }
        }

        public string Password { get; set; }

        public Task SignUpAsync()
        {
            return Task.Run(() =>
            {
                ParseStore.SignUp(this);
                CurrentUser = this;
            });
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            return Task.Run(() =>
            {
                var user = ParseStore.LogIn(username, password);
                CurrentUser = user;
                return user;
            });
        }
    }

    public class ParseACL
    {
        readonly HashSet<string> writers = new HashSet<string>();

        public bool PublicReadAccess { get; set; }
        public bool PublicWriteAccess { get; set; }

        public void SetWriteAccess(ParseUser user, bool allowed)
        {
            if (allowed)
                writers.Add(user.ObjectId);
            else
                writers.Remove(user.ObjectId);
        }
    }

    public class ParseException : Exception
    {
        /// <summary>
        /// This stub has only three codes. The SDK's enum has many more, among them UsernameMissing
        /// (200) and PasswordMissing (201).
        /// </summary>
        public enum ErrorCode
        {
            OtherCause = -1,
            ObjectNotFound = 101,
            UsernameTaken = 202
        }

        public ParseException(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        public ErrorCode Code { get; private set; }
    }
}
