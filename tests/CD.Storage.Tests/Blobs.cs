using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;

namespace CD.Storage.Tests
{
    internal static class Blobs
    {
        /// <summary>
        /// The condition is passed to OpenWriteAsync, so an unmet one fails the write. The text is
        /// written as UTF-8, and disposing the stream ends the write.
        /// </summary>
        public static async Task WriteTextAsync(this ICDBlob blob, string text, CDAccessCondition condition = null, CancellationToken cancellationToken = default)
        {
            using (var stream = await blob.OpenWriteAsync(true, condition, cancellationToken))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// StreamReader decodes UTF-8 by default, which matches WriteTextAsync.
        /// </summary>
        public static async Task<string> ReadTextAsync(this ICDBlob blob, CDAccessCondition condition = null, CancellationToken cancellationToken = default)
        {
            using (var stream = await blob.OpenReadAsync(condition, cancellationToken))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
