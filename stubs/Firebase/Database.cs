// Replacement for the Firebase Realtime Database client: the whole database is an in-memory JSON tree, read and
// written through references, with transactions, multi-path updates, server timestamps and value listeners.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public FirebaseException(string message) : base(message) { }
    }
}

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        static FirebaseDatabase instance;
        public static FirebaseDatabase DefaultInstance { get { return instance ?? (instance = new FirebaseDatabase()); } }

        internal JObject root = new JObject();
        internal readonly List<Query> listening = new List<Query>();
        long pushCounter;

        public DatabaseReference RootReference { get { return new DatabaseReference(this, new string[0]); } }
        /// <summary>
        /// Keys are not checked for the characters the service refuses in paths ('.', '#', '$',
        /// '[', ']'), so paths it would reject are accepted here.
        /// </summary>
        public DatabaseReference GetReference(string path) { return new DatabaseReference(this, Split(path)); }

        internal static string[] Split(string path) { return (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries); }

        internal JToken Read(string[] path)
        {
            JToken node = root;
            foreach (var key in path)
            {
                node = (node as JObject)?[key];
                if (node == null) return null;
            }
            return node;
        }

        /// <summary>Writes a node (null deletes it) and tells the listeners whose data changed.</summary>
        internal void Write(string[] path, JToken value)
        {
            var before = listening.Select(q => Read(q.path)?.DeepClone()).ToList();
            Put(path, value);
            var listeners = listening.ToList();
            for (int i = 0; i < listeners.Count; i++)
                if (!JToken.DeepEquals(before[i], Read(listeners[i].path))) listeners[i].Notify();
        }

        void Put(string[] path, JToken value)
        {
            if (value is JObject obj && !obj.HasValues) value = null;
            if (path.Length == 0)
            {
                root = value as JObject ?? new JObject();
                return;
            }
            var parents = new List<JObject> { root };
            JObject node = root;
            for (int i = 0; i < path.Length - 1; i++)
            {
                var next = node[path[i]] as JObject;
                if (next == null)
                {
                    if (value == null) return;
                    next = new JObject();
                    node[path[i]] = next;
                }
                node = next;
                parents.Add(node);
            }
            var last = path[path.Length - 1];
            if (value == null) node.Remove(last);
            else node[last] = value;
            for (int i = parents.Count - 1; i > 0; i--)
                if (!parents[i].HasValues) parents[i - 1].Remove(path[i - 1]);
        }

        /// <summary>The stored JSON as the SDK hands it out: objects that read as lists are written as arrays.</summary>
        internal static string Json(JToken token) { return token == null ? null : JsonConvert.SerializeObject(ToValue(token)); }

        internal string NewPushKey()
        {
            long now = ServerValue.Now();
            // Push keys here are a dash, the millisecond time and a counter in decimal. Like the
            // service's keys, they sort by creation, but the service encodes time and random
            // characters in a 64-letter alphabet.
            return "-" + now.ToString("D13", CultureInfo.InvariantCulture) + (++pushCounter).ToString("D6", CultureInfo.InvariantCulture);
        }

        internal static Task<T> Done<T>(T result) { return Task.FromResult(result); }
        internal static Task<T> Failed<T>(string message) { return Task.FromException<T>(new DatabaseException(message)); }

        /// <summary>Runs a callback on the caller's scheduler, as the SDK hands results back to the main thread.</summary>
        internal static void Later(Action action)
        {
            // Writes happen at once in this stub and every task it returns is already complete.
            // Only listener callbacks are put off to a later task.
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
        }

        // ------------------------------------------------------------ conversion
        /// <summary>Turns a value handed to a write into the stored JSON: dictionaries and lists become objects,
        /// whole numbers become integers, server timestamps become the current time, empty objects vanish.</summary>
        internal static JToken ToToken(object value)
        {
            if (value == null) return null;
            if (value is JToken token) return Normalize(token);
            if (value is string s) return new JValue(s);
            if (value is bool b) return new JValue(b);
            if (value is Enum) return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
                return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is float || value is double || value is decimal) return Number(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            if (value is IDictionary dictionary)
            {
                if (ServerValue.IsTimestamp(dictionary)) return new JValue(ServerValue.Now());
                var obj = new JObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    var child = ToToken(entry.Value);
                    if (child != null) obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = child;
                }
                return obj.HasValues ? obj : null;
            }
            if (value is IList list)
            {
                var obj = new JObject();
                for (int i = 0; i < list.Count; i++)
                {
                    var child = ToToken(list[i]);
                    if (child != null) obj[i.ToString(CultureInfo.InvariantCulture)] = child;
                }
                return obj.HasValues ? obj : null;
            }
            return Normalize(JToken.FromObject(value));
        }

        internal static JToken Normalize(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Float:
                    return Number(token.Value<double>());
                case JTokenType.Array:
                    return ToToken(((JArray)token).Cast<object>().ToList());
                case JTokenType.Object:
                    var source = (JObject)token;
                    if (source.Count == 1 && (string)source[".sv"] == "timestamp") return new JValue(ServerValue.Now());
                    var obj = new JObject();
                    foreach (var property in source.Properties())
                    {
                        var child = Normalize(property.Value);
                        if (child != null) obj[property.Name] = child;
                    }
                    return obj.HasValues ? obj : null;
                case JTokenType.Date:
                    return new JValue(token.ToString(Formatting.None).Trim('"'));
                default:
                    return token.DeepClone();
            }
        }

        static JToken Number(double d)
        {
            return d == Math.Floor(d) && Math.Abs(d) < 9e15 ? new JValue((long)d) : new JValue(d);
        }

        /// <summary>The stored JSON in the SDK's shapes: objects as dictionaries, or as lists when their keys are
        /// more than half the indexes 0..n; integers as long, other numbers as double.</summary>
        internal static object ToValue(JToken token)
        {
            if (token == null) return null;
            if (token is JObject obj)
            {
                var indexes = obj.Properties().Select(p => IsIndex(p.Name) ? int.Parse(p.Name, CultureInfo.InvariantCulture) : -1).ToList();
                if (indexes.Count > 0 && indexes.All(i => i >= 0) && 2 * indexes.Count > indexes.Max() + 1)
                {
                    var list = new List<object>(new object[indexes.Max() + 1]);
                    foreach (var p in obj.Properties()) list[int.Parse(p.Name, CultureInfo.InvariantCulture)] = ToValue(p.Value);
                    return list;
                }
                var dictionary = new Dictionary<string, object>();
                foreach (var p in obj.Properties()) dictionary[p.Name] = ToValue(p.Value);
                return dictionary;
            }
            var value = (JValue)token;
            switch (value.Type)
            {
                case JTokenType.Integer: return Convert.ToInt64(value.Value, CultureInfo.InvariantCulture);
                case JTokenType.Float: return Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean: return (bool)value.Value;
                default: return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        static bool IsIndex(string key) { return key.Length > 0 && key.Length < 10 && key.All(char.IsDigit) && (key == "0" || key[0] != '0'); }

        /// <summary>Children in the database's order: integer keys by value first, then the others by text.</summary>
        internal static IEnumerable<JProperty> Ordered(JObject obj)
        {
            return obj.Properties().OrderBy(p => IsIndex(p.Name) ? 0 : 1)
                .ThenBy(p => IsIndex(p.Name) ? long.Parse(p.Name, CultureInfo.InvariantCulture) : 0)
                .ThenBy(p => p.Name, StringComparer.Ordinal);
        }
    }

    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message) { }
    }

    public class DatabaseError
    {
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
        public DatabaseError DatabaseError { get; internal set; }
    }

    public class Query
    {
        internal readonly FirebaseDatabase db;
        internal readonly string[] path;
        EventHandler<ValueChangedEventArgs> valueChanged;
        internal Query(FirebaseDatabase db, string[] path) { this.db = db; this.path = path; }

        public Task<DataSnapshot> GetValueAsync() { return FirebaseDatabase.Done(Snapshot()); }

        internal DataSnapshot Snapshot() { return new DataSnapshot(new DatabaseReference(db, path), db.Read(path)); }

        /// <summary>Listeners hear the current value once, then every change to it.</summary>
        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add
            {
                valueChanged += value;
                if (!db.listening.Contains(this)) db.listening.Add(this);
                var snapshot = Snapshot();
                FirebaseDatabase.Later(() => value(this, new ValueChangedEventArgs { Snapshot = snapshot }));
            }
            remove
            {
                valueChanged -= value;
                if (valueChanged == null) db.listening.Remove(this);
            }
        }

        internal void Notify()
        {
            var handler = valueChanged;
            var snapshot = Snapshot();
            if (handler != null) FirebaseDatabase.Later(() => handler(this, new ValueChangedEventArgs { Snapshot = snapshot }));
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string[] path) : base(db, path) { }

        public string Key { get { return path.Length == 0 ? null : path[path.Length - 1]; } }
        public DatabaseReference Child(string pathString) { return new DatabaseReference(db, path.Concat(FirebaseDatabase.Split(pathString)).ToArray()); }
        public DatabaseReference Push() { return Child(db.NewPushKey()); }
        public override string ToString() { return "/" + string.Join("/", path); }

        public Task SetValueAsync(object value)
        {
            db.Write(path, FirebaseDatabase.ToToken(value));
            return FirebaseDatabase.Done(true);
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            JToken token;
            try { token = jsonValue == null ? null : JToken.Parse(jsonValue); }
            catch (JsonException e) { return FirebaseDatabase.Failed<bool>("Invalid JSON: " + e.Message); }
            db.Write(path, token == null ? null : FirebaseDatabase.Normalize(token));
            return FirebaseDatabase.Done(true);
        }

        /// <summary>Each key is a path below this reference; all of them are written together.</summary>
        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            // Each key is written on its own, so a listener may hear several changes for one
            // update. Unlike the service, overlapping paths are not refused, and a later key can
            // overwrite an earlier one.
            foreach (var pair in update) db.Write(path.Concat(FirebaseDatabase.Split(pair.Key)).ToArray(), FirebaseDatabase.ToToken(pair.Value));
            return FirebaseDatabase.Done(true);
        }

        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction) { return RunTransaction(transaction, true); }

        /// <summary>The handler sees the current value once; a success writes what it left in the data.</summary>
        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction, bool fireLocalEvents)
        {
            var data = new MutableData(FirebaseDatabase.ToValue(db.Read(path)));
            TransactionResult result;
            try { result = transaction(data); }
            catch (Exception e) { return Task.FromException<DataSnapshot>(e); }
            if (result == null || !result.success) return FirebaseDatabase.Failed<DataSnapshot>("Transaction aborted.");
            // What is written is the value left in the MutableData first given to the handler.
            // Whatever data was passed to Success is ignored, unlike the service, which commits
            // it.
            db.Write(path, FirebaseDatabase.ToToken(data.Value));
            return FirebaseDatabase.Done(Snapshot());
        }
    }

    public class DataSnapshot
    {
        readonly JToken token;
        internal DataSnapshot(DatabaseReference reference, JToken token)
        {
            Reference = reference;
            this.token = token;
        }
        public DatabaseReference Reference { get; private set; }
        public string Key { get { return Reference.Key; } }
        public object Value { get { return FirebaseDatabase.ToValue(token); } }
        public bool Exists { get { return token != null; } }
        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                if (!(token is JObject obj)) return new DataSnapshot[0];
                return FirebaseDatabase.Ordered(obj).Select(p => new DataSnapshot(Reference.Child(p.Name), p.Value)).ToList();
            }
        }
        public DataSnapshot Child(string path)
        {
            JToken node = token;
            foreach (var key in FirebaseDatabase.Split(path)) node = (node as JObject)?[key];
            return new DataSnapshot(Reference.Child(path), node);
        }
        public string GetRawJsonValue() { return FirebaseDatabase.Json(token); }
    }

    public class MutableData
    {
        internal MutableData(object value) { Value = value; }
        public object Value { get; set; }
    }

    public class TransactionResult
    {
        internal bool success;
        /// <summary>
        /// The resultData argument is ignored in this stub.
        /// </summary>
        public static TransactionResult Success(MutableData resultData) { return new TransactionResult { success = true }; }
        public static TransactionResult Abort() { return new TransactionResult(); }
    }

    public static class ServerValue
    {
        /// <summary>Stands for the server's clock when written.</summary>
        public static readonly object Timestamp = new Dictionary<string, object> { { ".sv", "timestamp" } };
        internal static bool IsTimestamp(IDictionary d) { return d.Count == 1 && d.Contains(".sv") && (d[".sv"] as string) == "timestamp"; }
        /// <summary>
        /// Timestamps come from the local clock in UTC milliseconds, not from the server's clock as
        /// in the service.
        /// </summary>
        internal static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
    }
}
