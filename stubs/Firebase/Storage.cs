// Replacement for the Firebase Storage client: files are kept as bytes by path; reading a missing file fails.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        static FirebaseStorage instance;
        public static FirebaseStorage DefaultInstance { get { return instance ?? (instance = new FirebaseStorage()); } }

        /// <summary>Takes "gs://bucket/path" or a download URL "https://.../o/escaped-path?...".</summary>
        public StorageReference GetReferenceFromUrl(string url)
        {
            var path = Backend.StoragePathOf(url);
            if (path == null) throw new ArgumentException("Not a storage URL: " + url);
            return new StorageReference(path);
        }
    }

    public class StorageMetadata { }

    public class StorageException : Exception
    {
        public StorageException(string message) : base(message) { }
    }

    public class StorageReference
    {
        internal StorageReference(string path) { Path = string.Join("/", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)); }
        public string Path { get; private set; }

        /// <summary>
        /// Metadata, the progress handler, the cancellation token and the session URI are all
        /// ignored. The bytes are stored at once, so no progress is reported and the upload cannot
        /// be cancelled.
        /// </summary>
        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, object customMetadata = null, IProgress<object> progressHandler = null, CancellationToken cancelToken = default(CancellationToken), Uri previousSessionUri = null)
        {
            Backend.Files[Path] = (byte[])bytes.Clone();
            return Task.FromResult(new StorageMetadata());
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            if (!Backend.Files.TryGetValue(Path, out var bytes))
                return Task.FromException<byte[]>(new StorageException("Object does not exist at location: " + Path));
            if (bytes.Length > maxDownloadSizeBytes)
                return Task.FromException<byte[]>(new StorageException("The maximum allowed size was exceeded: " + Path));
            return Task.FromResult((byte[])bytes.Clone());
        }
    }
}
