// Replacement for the servers behind the Firebase clients: the database tree, the stored files and the accounts,
// started from seed.json and the files under seed-storage/ (or from a data folder the host names) and saved back to
// that folder on request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Auth;
using Firebase.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase
{
    public static class Backend
    {
        public sealed class Account
        {
            public string UserId, Email, Password;
            internal FirebaseUser User() { return new FirebaseUser { UserId = UserId }; }
        }

        public static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public static readonly List<Account> Accounts = new List<Account>();
        public static readonly List<string> SentResetMails = new List<string>();
        static readonly Random ids = new Random();

        public static string SeedPath { get { return Path.Combine(AppContext.BaseDirectory, "Firebase", "seed.json"); } }

        /// <summary>Starts every server afresh: the database from the seed (or the given JSON), the seed's files, no accounts.</summary>
        public static void Reset(string databaseJson = null)
        {
            var db = FirebaseDatabase.DefaultInstance;
            db.listening.Clear();
            db.root = (JObject)FirebaseDatabase.Normalize(JToken.Parse(databaseJson ?? File.ReadAllText(SeedPath))) ?? new JObject();
            Files.Clear();
            LoadFiles(Path.Combine(AppContext.BaseDirectory, "Firebase", "seed-storage"));
            Accounts.Clear();
            SentResetMails.Clear();
        }

        /// <summary>Drops what a client session holds on the servers: its listeners.</summary>
        public static void Disconnect()
        {
            FirebaseDatabase.DefaultInstance.listening.Clear();
        }

        /// <summary>Loads what a data folder holds (database.json, accounts.json, storage/); the seed where it holds nothing.</summary>
        public static void Load(string folder)
        {
            var dbFile = Path.Combine(folder, "database.json");
            Reset(File.Exists(dbFile) ? File.ReadAllText(dbFile) : null);
            var accountsFile = Path.Combine(folder, "accounts.json");
            if (File.Exists(accountsFile)) Accounts.AddRange(JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(accountsFile)));
            LoadFiles(Path.Combine(folder, "storage"));
        }

        static void LoadFiles(string storage)
        {
            if (Directory.Exists(storage))
                foreach (var file in Directory.GetFiles(storage, "*", SearchOption.AllDirectories))
                    Files[Path.GetRelativePath(storage, file).Replace('\\', '/')] = File.ReadAllBytes(file);
        }

        public static void Save(string folder)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "database.json"), FirebaseDatabase.DefaultInstance.root.ToString(Formatting.Indented));
            File.WriteAllText(Path.Combine(folder, "accounts.json"), JsonConvert.SerializeObject(Accounts, Formatting.Indented));
            foreach (var file in Files)
            {
                var target = Path.Combine(folder, "storage", file.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllBytes(target, file.Value);
            }
        }

        /// <summary>The stored JSON at a path, for a reader outside the game.</summary>
        public static string Json(string path)
        {
            return FirebaseDatabase.Json(FirebaseDatabase.DefaultInstance.Read(FirebaseDatabase.Split(path)));
        }

        internal static string NewUserId()
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, 28).Select(_ => letters[ids.Next(letters.Length)]).ToArray());
        }

        /// <summary>The file path a storage URL names, or null for any other URL.</summary>
        public static string StoragePathOf(string url)
        {
            if (url.StartsWith("gs://", StringComparison.Ordinal))
            {
                var rest = url.Substring(5);
                var slash = rest.IndexOf('/');
                return slash < 0 ? string.Empty : rest.Substring(slash + 1);
            }
            const string marker = "firebasestorage.googleapis.com/v0/b/";
            var at = url.IndexOf(marker, StringComparison.Ordinal);
            if (at < 0) return null;
            var objectPart = url.Substring(at + marker.Length);
            var o = objectPart.IndexOf("/o/", StringComparison.Ordinal);
            if (o < 0) return null;
            var escaped = objectPart.Substring(o + 3);
            var query = escaped.IndexOf('?');
            return Uri.UnescapeDataString(query < 0 ? escaped : escaped.Substring(0, query));
        }

        /// <summary>What a download of the URL answers: the stored file's bytes, or null.</summary>
        public static byte[] Download(string url)
        {
            var path = StoragePathOf(url);
            return path != null && Files.TryGetValue(path, out var bytes) ? bytes : null;
        }
    }
}
