/*
 * Holds the storage account name, the container name and the blob object that together identify
 * one blob. The constructor rejects null for each of these. The lock provider joins the three
 * names to build its per-blob key.
 */
using System;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage
{
    public class BlobRef
    {
        public BlobRef(string accountName, string containerName, ICDBlob blob)
        {
            if (accountName == null)
            {
                throw new ArgumentNullException("accountName");
            }
            if (containerName == null)
            {
                throw new ArgumentNullException("containerName");
            }
            if (blob == null)
            {
                throw new ArgumentNullException("blob");
            }

            AccountName = accountName;
            ContainerName = containerName;
            Blob = blob;
        }

        public string AccountName { get; }
        public string ContainerName { get; }
        public ICDBlob Blob { get; }
        /// <summary>
        /// Comes from the blob's own Name rather than from a stored string.
        /// </summary>
        public string BlobName => Blob?.Name;
    }
}
