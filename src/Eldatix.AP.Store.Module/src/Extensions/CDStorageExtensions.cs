/*
 * Lists the blobs under a prefix and projects each one in parallel, collecting the results into a
 * list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Storage.Blob;
using Eldatix.CD.Storage.Client.Extensions;

namespace Eldatix.AP.Store.Module.Extensions
{
	internal static class CDStorageExtensions
	{
		public static async Task<List<T>> DoWithBlobsAsync<T>(this ICDBlobContainer blobContainer, string prefix, Func<ICDBlob, T> action, CancellationToken cancellationToken)
		{
			var matchingBlobs = await blobContainer.ListBlobsAsync(cancellationToken, prefix);

			var metadata = new ConcurrentStack<T>();
			// The action runs concurrently on several threads, so it must be thread-safe; ForEach
			// blocks until every blob is done.
			Parallel.ForEach(matchingBlobs, blob =>
			{
				var data = action(blob);
				metadata.Push(data);
			});

			// The stack is read in pop order, so the result order has no link to the listing
			// order.
			return metadata.ToList();
		}
	}
}
