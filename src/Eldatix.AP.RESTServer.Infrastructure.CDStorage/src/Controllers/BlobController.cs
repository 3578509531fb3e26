/*
 * Serves stored blobs over HTTP as a base for Web API controllers. Derived controllers pass a
 * BlobRef to the protected Head, Get, Put and Delete actions, which turn blob existence and the
 * request's conditional headers into status codes plus ETag and Last-Modified headers. Each action
 * holds a per-blob lock from BlobAsyncReadWriteLockProvider for its whole body: read locks for
 * Head and Get, write locks for Put and Delete. Get sends its body later through PushStreamContent
 * callbacks, which take their own read lock and obtain the data from GetBlobStream, optionally
 * transformed or buffered in memory. Virtual hooks let subclasses observe outcomes and act around
 * writes and deletes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using Eldatix.AP.RESTServer.Infrastructure.Extensions;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;
using Eldatix.CD.Storage.Client.Extensions;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage.Controllers
{
	/// <summary>
	/// Subclasses supply routing and call the protected actions; every virtual hook here does
	/// nothing unless overridden.
	/// </summary>
	public abstract class BlobController : ApiController
	{
		#region Public methods

		/// <summary>
		/// For getting metadata, e.g. length.
		/// </summary>
		protected async Task<IHttpActionResult> Head(BlobRef blobRef, string contentTypeOverride = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			// The lock is released when this using block ends, which is when the method returns.
			using (BlobAsyncReadWriteLockProvider.Instance.ReadLock(blobRef, cancellationToken))
			{
				// A missing blob yields 404 after the OnNotFound hook, before any request headers
				// are examined.
				if (!await blobRef.Blob.ExistsAsync(cancellationToken))
				{
					OnNotFound(blobRef.Blob.Name, Request);
					return NotFound();
				}

				// The request's conditional headers become a CDAccessCondition that is later
				// checked against the blob and passed to the storage calls.
				var accessConditions = Request.Headers.GetAccessConditions();

				// With checkIfExists false, FetchBlobProperties returns without fetching
				// attributes, so the checks below use whatever properties the blob object already
				// holds.
				await FetchBlobProperties(blobRef.Blob, cancellationToken, false);

				// A failed precondition on a read is answered with 304 Not Modified, raised as an
				// HttpResponseException rather than returned.
				if (!await blobRef.Blob.CheckPreconditionsAsync(accessConditions, cancellationToken))
				{
					OnNotModified(blobRef.Blob.Name, Request);
					throw new HttpResponseException(HttpStatusCode.NotModified);
				}

				var contentType = contentTypeOverride ?? blobRef.Blob.Properties.ContentType;

				// A HEAD response has no body; the empty ByteArrayContent only carries entity
				// headers such as Last-Modified and Content-Type.
				var content = new ByteArrayContent(new byte[0])
				{
					Headers =
					{
						LastModified = blobRef.Blob.Properties.LastModified
					}
				};

				// The header is set only when the blob has a stored content type; in that case the
				// override, if given, wins.
				if (blobRef.Blob.Properties.ContentType != null)
				{
					content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
				}

				var response = Request.CreateResponse(HttpStatusCode.OK);
				response.Content = content;
				if (blobRef.Blob.Properties.ETag != null)
				{
					// The ETag header needs a quoted value, which DecorateEtag supplies.
					response.Headers.ETag = new EntityTagHeaderValue(DecorateEtag(blobRef.Blob.Properties.ETag));
				}

				OnSuccess(blobRef.Blob.Name, Request);

				return ResponseMessage(response);
			}
		}

		/// <summary>
		/// For getting content.
		/// </summary>
		protected async Task<IHttpActionResult> Get(BlobRef blobRef, string contentTypeOverride = null, Action<BlobStreams> transformContent = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (BlobAsyncReadWriteLockProvider.Instance.ReadLock(blobRef, cancellationToken))
			{
				if (!await blobRef.Blob.ExistsAsync(cancellationToken))
				{
					OnNotFound(blobRef.Blob.Name, Request);
					return NotFound();
				}

				var accessConditions = Request.Headers.GetAccessConditions();

				await FetchBlobProperties(blobRef.Blob, cancellationToken, false);

				if (!await blobRef.Blob.CheckPreconditionsAsync(accessConditions, cancellationToken))
				{
					OnNotModified(blobRef.Blob.Name, Request);
					throw new HttpResponseException(HttpStatusCode.NotModified);
				}

				var contentType = contentTypeOverride ?? blobRef.Blob.Properties.ContentType;

				var response = Request.CreateResponse(HttpStatusCode.OK);
				response.Headers.ETag = new EntityTagHeaderValue(DecorateEtag(blobRef.Blob.Properties.ETag));

				var rangeHeader = Request.Headers?.Range;
				// Only the first range of a multi-range header is served; any later ranges are
				// ignored.
				if (rangeHeader?.Ranges != null && rangeHeader.Ranges.Any())
				{
					// Partial content response.

					var range = rangeHeader.Ranges.First();
					var bytesFrom = range.From;
					var bytesTo = range.To;

					// Suffix ranges such as bytes=-500 have no start value and are rejected with
					// 416.
					if (!bytesFrom.HasValue)
					{
						throw new CDStorageException("Range header value must contain range start byte!", "InvalidRange", HttpStatusCode.RequestedRangeNotSatisfiable);
					}

					// A seekable stream is requested because the callback seeks to bytesFrom, and
					// its Length is the total size used for Content-Range and open-ended ranges.
					var stream = await GetBlobStream(blobRef, transformContent, cancellationToken, accessConditions, true);
					var contentLength = stream.Length;

					response.StatusCode = HttpStatusCode.PartialContent;

					// This callback runs after the action has returned and the outer lock is gone,
					// so it takes a new read lock for the duration of the copy.
					response.Content = new PushStreamContent((outputStream, httpContent, transportContext) =>
					{
						using (BlobAsyncReadWriteLockProvider.Instance.ReadLock(blobRef, cancellationToken))
						{
							using (outputStream)
							{
								using (stream)
								{
									var buffer = new byte[BufferSize];
									int lastRead = 1;

									stream.Seek(bytesFrom.Value, SeekOrigin.Begin);
									// Range ends are inclusive: bytes=100-199 is 100 bytes. For an
									// open-ended range such as bytes=100- on a 1000-byte blob,
									// bytesLeft is 1000 - 100 = 900.
									int bytesLeft = (int)((bytesTo + 1 - bytesFrom) ?? (contentLength - bytesFrom));

									// The loop ends when the requested byte count has been written
									// or when Read returns 0 at the end of the stream.
									while (bytesLeft > 0 && lastRead > 0)
									{
										lastRead = stream.Read(buffer, 0, Math.Min(bytesLeft, buffer.Length));
										outputStream.Write(buffer, 0, lastRead);
										bytesLeft -= lastRead;
									}
								}
							}
						}
					}, new MediaTypeHeaderValue(contentType));
					// Content-Range uses inclusive ends; for bytes=100- on a 1000-byte blob this
					// reports 100-999.
					response.Content.Headers.ContentRange = new ContentRangeHeaderValue(bytesFrom.Value, bytesTo ?? contentLength - 1);
					// An attachment disposition makes clients save the body under the blob's name.
					response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
					{
						FileName = blobRef.Blob.Name
					};
					response.Content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
				}
				else
				{
					// Full content response.

					response.Content = new PushStreamContent(async (outputStream, httpContent, transportContext) =>
					{
						// As in the ranged case, the body is produced after the action returns, so
						// the read lock is taken again here.
						using (BlobAsyncReadWriteLockProvider.Instance.ReadLock(blobRef, cancellationToken))
						{
							using (outputStream)
							{
								using (var stream = await GetBlobStream(blobRef, transformContent, cancellationToken, accessConditions, false))
								{
									await stream.CopyToAsync(outputStream, BufferSize, cancellationToken);
								}
							}
						}
					}, new MediaTypeHeaderValue(contentType));
					response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
					{
						FileName = blobRef.Blob.Name
					};
					response.Content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
				}

				OnSuccess(blobRef.Blob.Name, Request);

				return ResponseMessage(response);
			}
		}

		/// <summary>
		/// Returns a stream positioned at the start of the blob's data. With a transform, the
		/// transformed output is returned as a MemoryStream. Otherwise the storage stream is
		/// returned, copied into memory first when a seekable stream is needed and the storage
		/// stream cannot seek.
		/// </summary>
		private static async Task<Stream> GetBlobStream(BlobRef blobRef, Action<BlobStreams> transformContent, CancellationToken cancellationToken, CDAccessCondition accessConditions, bool createSeekableStream)
		{
			if (transformContent != null)
			{
				using (var stream = await blobRef.Blob.OpenReadAsync(accessConditions, cancellationToken))
				{
					var target = new MemoryStream();
					// The source stream is disposed as soon as the delegate returns, so the
					// transform must finish reading inside this call.
					transformContent(new BlobStreams(stream, target));
					// Rewinding lets the caller read the transformed data from byte 0.
					target.Seek(0, SeekOrigin.Begin);
					return target;
				}
			}
			else
			{
				var stream = await blobRef.Blob.OpenReadAsync(accessConditions, cancellationToken);

				// Copy non-seekable streams to memory, e.g. for Range headers.
				if (createSeekableStream && !stream.CanSeek)
				{
					var target = new MemoryStream();
					stream.CopyTo(target);
					target.Seek(0, SeekOrigin.Begin);
					return target;
				}

				return stream;
			}
		}

		/// <summary>
		/// For putting content.
		/// </summary>
		protected async Task<IHttpActionResult> Put(BlobRef blobRef, string originalFileName = null, Action<BlobStreams> transformContent = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			// The write lock keeps readers and other writers of this blob out while the upload and
			// attribute refresh run.
			using (BlobAsyncReadWriteLockProvider.Instance.WriteLock(blobRef, cancellationToken))
			{
				// Default to the file name if original filename is not specified.
				originalFileName = originalFileName ?? blobRef.Blob.Name;

				// The creating hook runs before preconditions are checked, so it also runs for
				// uploads that are then refused.
				await OnBlobCreatingAsync(cancellationToken);

				var accessConditions = Request.Headers.GetAccessConditions();

				await FetchBlobProperties(blobRef.Blob, cancellationToken, true); // For retrieving blob information like ETag.

				// For writes, a failed precondition gives 412 Precondition Failed instead of 304.
				if (!await blobRef.Blob.CheckPreconditionsAsync(accessConditions, cancellationToken))
				{
					return StatusCode(HttpStatusCode.PreconditionFailed);
				}

				using (var requestStream = await Request.Content.ReadAsStreamAsync())
				{
					using (var stream = await blobRef.Blob.OpenWriteAsync(true, accessConditions, cancellationToken))
					{
						if (transformContent != null)
						{
							transformContent(new BlobStreams(requestStream, stream));
						}
						else
						{
							await requestStream.CopyToAsync(stream, BufferSize, cancellationToken);
						}
					}
				}

				// Attributes are fetched again after writing so that the response's ETag and
				// Last-Modified describe the new content.
				await blobRef.Blob.FetchAttributesAsync(null, cancellationToken);

				await OnBlobCreatedAsync(blobRef.Blob, originalFileName, cancellationToken);

				// The response is 201 Created with the BlobRef as its body; Location is the
				// request URL without its query string.
				var httpResponseMessage = Request.CreateResponse(HttpStatusCode.Created, blobRef);
				httpResponseMessage.Headers.Location = new Uri(Request.RequestUri.GetPathWithoutQuery());
				httpResponseMessage.Headers.ETag = new EntityTagHeaderValue(DecorateEtag(blobRef.Blob.Properties.ETag));
				httpResponseMessage.Content.Headers.LastModified = blobRef.Blob.Properties.LastModified;

				return ResponseMessage(httpResponseMessage);
			}
		}

		/// <summary>
		/// For deleting blob.
		/// </summary>
		protected async Task<IHttpActionResult> Delete(BlobRef blobRef, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (BlobAsyncReadWriteLockProvider.Instance.WriteLock(blobRef, cancellationToken))
			{
				// The deleting hook runs before the precondition check, so it also runs when the
				// delete is then refused.
				await OnBlobDeletingAsync(blobRef.Blob, cancellationToken);

				var accessConditions = Request.Headers.GetAccessConditions();

				await FetchBlobProperties(blobRef.Blob, cancellationToken, true);

				if (!await blobRef.Blob.CheckPreconditionsAsync(accessConditions, cancellationToken))
				{
					return StatusCode(HttpStatusCode.PreconditionFailed);
				}

				// DeleteIfExistsAsync returning false yields 404, and OnBlobDeletedAsync runs only
				// after an actual deletion.
				if (await blobRef.Blob.DeleteIfExistsAsync(accessConditions, cancellationToken))
				{
					await OnBlobDeletedAsync(blobRef.Blob, cancellationToken);
					return Ok();
				}

				return NotFound();
			}
		}

		#endregion

		#region Overridable hooks

		protected virtual void OnNotFound(string fileName, HttpRequestMessage request)
		{
		}

		protected virtual void OnNotModified(string fileName, HttpRequestMessage request)
		{
		}

		protected virtual void OnSuccess(string fileName, HttpRequestMessage request)
		{
		}

		protected virtual Task OnBlobCreatingAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnBlobCreatedAsync(ICDBlob blobReference, string originalFileName, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnBlobDeletingAsync(ICDBlob blobReference, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnBlobDeletedAsync(ICDBlob blobReference, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.CompletedTask;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// An action result returning the given instance with status 200 OK, or a NotFound status if the instance is null.
		/// </summary>
		protected IHttpActionResult OkOrNotFound<T>(T instance)
		{
			// A null reference (or null Nullable) gives 404; value types that are never null
			// always give 200.
			if (instance == null)
			{
				return NotFound();
			}

			return Ok(instance);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Adds only the missing double quotes, so abc becomes "abc", abc" becomes "abc", and "abc"
		/// is unchanged.
		/// </summary>
		internal static string DecorateEtag(string etag)
		{
			if (etag == null)
			{
				etag = string.Empty;
			}
			if (!etag.StartsWith("\""))
			{
				etag = "\"" + etag;
			}
			if (!etag.EndsWith("\""))
			{
				etag += "\"";
			}
			return etag;
		}

		/// <summary>
		/// Attributes are fetched only when checkIfExists is true and the blob exists; a new blob
		/// on Put therefore has no properties before the precondition check.
		/// </summary>
		private async Task FetchBlobProperties(ICDBlob blobRef, CancellationToken cancellationToken, bool checkIfExists)
		{
			// Without properties, we cannot get the access condition filled in,
			// and therefore make decisions about etags.
			if (checkIfExists && await blobRef.ExistsAsync(cancellationToken))
			{
				await blobRef.FetchAttributesAsync(null, cancellationToken);
			}
		}

		#endregion

		/// <summary>
		/// 1048576 bytes is 1 MiB, used both for the ranged read buffer and for the stream copies.
		/// </summary>
		private static readonly int BufferSize = 1048576;
	}
}
