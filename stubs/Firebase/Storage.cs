// Replacement for the Firebase Storage client: files are kept as bytes by path; reading a missing file fails.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        static FirebaseStorage instance;
        public static FirebaseStorage DefaultInstance { get { return instance ?? (instance = new FirebaseStorage()); } }
        public StorageReference RootReference { get { return new StorageReference(string.Empty); } }
        public StorageReference GetReference(string path) { return new StorageReference(path); }

        /// <summary>Takes "gs://bucket/path" or a download URL "https://.../o/escaped-path?...".</summary>
        public StorageReference GetReferenceFromUrl(string url)
        {
            var path = Backend.StoragePathOf(url);
            if (path == null) throw new ArgumentException("Not a storage URL: " + url);
            return new StorageReference(path);
        }
    }

    public class StorageMetadata
    {
        public string Path { get; internal set; }
        public string Name { get; internal set; }
        public long SizeBytes { get; internal set; }
    }

    public class StorageException : Exception
    {
        public StorageException(int errorCode, int httpResultCode, string message) : base(message)
        {
            ErrorCode = errorCode;
            HttpResultCode = httpResultCode;
        }
        public const int ErrorObjectNotFound = -13010;
        public const int ErrorDownloadSizeExceeded = -13032;
        public int ErrorCode { get; private set; }
        public int HttpResultCode { get; private set; }
    }

    public class StorageReference
    {
        internal StorageReference(string path) { Path = string.Join("/", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)); }
        public string Path { get; private set; }
        public string Name { get { return Path.Split('/').Last(); } }
        public StorageReference Child(string path) { return new StorageReference(Path + "/" + path); }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, object customMetadata = null, IProgress<object> progressHandler = null, CancellationToken cancelToken = default(CancellationToken), Uri previousSessionUri = null)
        {
            Backend.Files[Path] = (byte[])bytes.Clone();
            return Task.FromResult(new StorageMetadata { Path = Path, Name = Name, SizeBytes = bytes.Length });
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            if (!Backend.Files.TryGetValue(Path, out var bytes))
                return Task.FromException<byte[]>(new StorageException(StorageException.ErrorObjectNotFound, 404, "Object does not exist at location: " + Path));
            if (bytes.Length > maxDownloadSizeBytes)
                return Task.FromException<byte[]>(new StorageException(StorageException.ErrorDownloadSizeExceeded, 0, "The maximum allowed size was exceeded: " + Path));
            return Task.FromResult((byte[])bytes.Clone());
        }

        public Task<Uri> GetDownloadUrlAsync()
        {
            if (!Backend.Files.ContainsKey(Path))
                return Task.FromException<Uri>(new StorageException(StorageException.ErrorObjectNotFound, 404, "Object does not exist at location: " + Path));
            return Task.FromResult(new Uri(Backend.DownloadUrlOf(Path)));
        }

        public Task DeleteAsync()
        {
            Backend.Files.Remove(Path);
            return Task.CompletedTask;
        }
    }
}
