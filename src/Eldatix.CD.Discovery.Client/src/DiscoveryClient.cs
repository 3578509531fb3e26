using System;
using System.Net;
using System.Linq;
using System.Net.Http;
using Eldatix.CD.Discovery.Contracts;
using Eldatix.CD.Module.Context;
using System.Threading.Tasks;

namespace Eldatix.CD.Discovery.Client
{
	/// <summary>
	/// Client compies with Discovery Service API for local modules.
	/// </summary>
	public sealed class DiscoveryClient : IDisposable
	{
		private readonly HttpClient _httpClient = new HttpClient();
		/// <summary>
		/// Captured once, when the instance is constructed. A null context leaves both properties
		/// unset.
		/// </summary>
		private readonly CDModuleContext _context = CDModuleContext.Current;

		/// <summary>
		/// Address of discovery service.
		/// </summary>
		public Uri DiscoveryServiceUri { get; set; }

		/// <summary>
		/// Partition id of discovery service.
		/// </summary>
		public string PartitionId { get; set; }

		/// <summary>
		/// Initializes a new instance of a <see cref="DiscoveryClient"/>, using context associated with current thread.
		/// </summary>
		public DiscoveryClient()
		{
			if (_context != null)
			{
				string uri = _context.Settings["discovery.uri"];
				// An empty setting leaves the URI null, so the error only surfaces on the first
				// request.
				if (!String.IsNullOrEmpty(uri))
					DiscoveryServiceUri = new Uri(uri);

				PartitionId = _context.Settings["discovery.partition"];
			}
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DiscoveryClient"/> with specified discovery service URL and partitionId.
		/// </summary>
		public DiscoveryClient(Uri uri, string partitionId = null)
			: this()
		{
			// The default constructor has already applied the module settings, and only non-null
			// arguments override them.
			if (uri != null)
				DiscoveryServiceUri = uri;
			if (partitionId != null)
				PartitionId = partitionId;
		}

		/// <inheritDoc />
		public void Dispose()
		{
			// Any request made through this instance after disposal throws.
			_httpClient.Dispose();
		}

		/// <summary>
		/// Registers a service.
		/// </summary>
		public async Task<ServiceInfo> RegisterServiceAsync(ServiceInfo info)
		{
			if (info == null)
				throw new ArgumentNullException(nameof(info));

			// The resolved partition is written back into the caller's object and travels in the
			// request body.
			info.PartitionId = info.PartitionId ?? PartitionId;

			if (info.PartitionId == null)
				throw PartitionIdNotSpecified();

			// Registration posts to the services root, so the partition is not part of the path.
			Uri uri = GetServiceUri();

			using (HttpResponseMessage response = await _httpClient.PostAsJsonAsync(uri, info))
			{
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsAsync<ServiceInfo>();
			}
		}

		/// <summary>
		/// Removes a service.
		/// </summary>
		public async Task UnregisterServiceAsync(string serviceId, string partitionId = null)
		{
			if (serviceId == null)
				throw new ArgumentNullException(nameof(serviceId));

			partitionId = partitionId ?? PartitionId;
			if (partitionId == null)
				throw PartitionIdNotSpecified();

			Uri uri = GetServiceUri(partitionId, serviceId);

			using (HttpResponseMessage response = await _httpClient.DeleteAsync(uri))
				response.EnsureSuccessStatusCode();
		}

		/// <summary>
		/// Returns true if service exists.
		/// </summary>
		public async Task<bool> CheckIfExistsAsync(string serviceId, string partitionId = null)
		{
			// Only 200 counts as existing. Any other status, server errors included, yields false
			// instead of throwing.
			using (HttpResponseMessage response = await GetServiceCore(serviceId, partitionId))
				return response.StatusCode == HttpStatusCode.OK;
		}

		/// <summary>
		/// Returns a service instance.
		/// </summary>
		public async Task<ServiceInfo> GetServiceAsync(string serviceId, string partitionId = null)
		{
			using (HttpResponseMessage response = await GetServiceCore(serviceId, partitionId))
			{
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsAsync<ServiceInfo>();
			}
		}

		/// <summary>
		/// Returns a service instance, or null if it cannot be retrieved.
		/// </summary>
		public async Task<ServiceInfo> TryGetServiceAsync(string serviceId, string partitionId = null)
		{
			// A non-success status yields null, but transport and deserialization failures still
			// throw.
			using (HttpResponseMessage response = await GetServiceCore(serviceId, partitionId))
				return !response.IsSuccessStatusCode ? null : await response.Content.ReadAsAsync<ServiceInfo>();
		}

		private Task<HttpResponseMessage> GetServiceCore(string serviceId, string partitionId)
		{
			// Only null counts as missing, so an empty serviceId or partition goes into the URL as
			// an empty segment.
			if (serviceId == null)
				throw new ArgumentNullException(nameof(serviceId));

			partitionId = partitionId ?? PartitionId;
			if (partitionId == null)
				throw PartitionIdNotSpecified();

			Uri uri = GetServiceUri(partitionId, serviceId);
			return _httpClient.GetAsync(uri);
		}

		private Uri GetServiceUri(params string[] chunks)
		{
			if (DiscoveryServiceUri == null)
				throw new InvalidOperationException("DiscoveryServiceUri cannot be null. " +	"If running inside of a CD module, make sure the discovery.uri module setting is specified. Otherwise, set the DiscoveryClient.DiscoveryServiceUri property directly.");
			
			UriBuilder builder = new UriBuilder(DiscoveryServiceUri);
			//Concat url parts and get rid of leading and trailing slashes
			builder.Path = String.Join("/", new[] { builder.Path, "v1.0/services" }.Concat(chunks).Select(chunk => chunk.Trim('/')));

			return builder.Uri;
		}

		private Exception PartitionIdNotSpecified()
		{
			return new ArgumentException("PartitionId not specified. " + "If running inside of a CD module, you can specify the discovery.partition module setting as a default value. Otherwise, you must either set DiscoveryClient.PartitionId property, or provide a partitionId for each call.");
		}
	}
}
