/*
 * Pairs a part name with its content stream. Disposing the part also disposes that stream, so the
 * part owns whatever stream is assigned to Content.
 */
using System.IO;

namespace Eldatix.AP.Common.Compression
{
    public class CompressedPackagePart : Disposable
    {
        public string Name { get; set; }

        public Stream Content { get; set; }

        protected override void DisposeManagedResources()
        {
            if (Content != null)
            {
                Content.Dispose();
            }
            base.DisposeManagedResources();
        }
    }
}
