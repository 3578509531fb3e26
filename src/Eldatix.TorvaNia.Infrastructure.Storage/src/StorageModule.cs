/*
 * Registers StorageClient as the shared IBlobClient and one ICDBlobClient built from
 * StorageManager's configured account, which StorageClient receives through its constructor.
 */
using Autofac;
using Eldatix.CD.Storage;

namespace Eldatix.TorvaNia.Infrastructure.Storage
{
    public class StorageModule : Module
    {
        public const string BlobNameRegEx = @"[^a-zA-Z0-9\._\-]";

        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<StorageClient>().As<IBlobClient>().SingleInstance();

            // Register new storage client
            builder.Register(context =>
            {
                return StorageManager.Instance.GetAccount().CreateBlobClient();
            }).As(typeof (CD.Storage.Blob.ICDBlobClient)).SingleInstance();

            base.Load(builder);
        }
    }
}
