/*
 * Groups a named list of package parts. Disposing the container disposes the Parts collection,
 * which is created empty at construction and can't be replaced from outside the class.
 */
using Eldatix.AP.Common.Collections;

namespace Eldatix.AP.Common.Compression
{
    public class CompressedPackageContainer : Disposable
    {
        public string Name { get; set; }

        public DisposableCollection<CompressedPackagePart> Parts { get; private set; }

        public CompressedPackageContainer()
        {
            Parts = new DisposableCollection<CompressedPackagePart>();
        }

        protected override void DisposeManagedResources()
        {
            if (Parts != null)
            {
                Parts.Dispose();
            }
            base.DisposeManagedResources();
        }
    }
}
