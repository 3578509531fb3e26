/*
 * Fetches the acceptable use policy text, preferring the most specific variant available.
 * GetAcceptableUsePolicyAsync builds four candidate names from brand and culture and tries each in
 * the "sspolicies" storage container. It then tries the resources for the three specific variants,
 * and finally uses the built-in AcceptableUsePolicy resource. Each helper returns null on a miss,
 * so the ?? chain stops at the first hit and skips later lookups.
 */
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.License;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Services
{
	internal sealed class LicenseService : ILicenseService
	{
		private readonly IStorageClient _storageClient;
		private readonly ILogger<LicenseService> _logger;

		private const string ContainerName = "sspolicies";
		private const string AcceptableUsePolicyName = "acceptable_use_policy";

		public LicenseService(IStorageClient storageClient, ILogger<LicenseService> logger)
		{
			_storageClient = storageClient;
			_logger = logger;
		}

		public async Task<LicenseDocument> GetAcceptableUsePolicyAsync(string cultureCode, TorvaNiaBrand brand, CancellationToken cancellationToken)
		{
			// Brand and culture are lower-cased, so culture "de-DE" gives a name ending in
			// "_de-de.txt".
			var brandLocalizedPolicyName = $"{AcceptableUsePolicyName}_{brand.ToString().ToLower()}_{cultureCode.ToLower()}.txt";
			var brandPolicyName = $"{AcceptableUsePolicyName}_{brand.ToString().ToLower()}.txt";
			var localizedPolicyName = $"{AcceptableUsePolicyName}_{cultureCode.ToLower()}.txt";
			var policyName = $"{AcceptableUsePolicyName}.txt";

			var result = await DownloadFromBlobContainerAsync(brandLocalizedPolicyName, cancellationToken)
				?? await DownloadFromBlobContainerAsync(brandPolicyName, cancellationToken)
				?? await DownloadFromBlobContainerAsync(localizedPolicyName, cancellationToken)
				?? await DownloadFromBlobContainerAsync(policyName, cancellationToken)
				?? GetFromResources(Path.GetFileNameWithoutExtension(brandLocalizedPolicyName))
				?? GetFromResources(Path.GetFileNameWithoutExtension(brandPolicyName))
				?? GetFromResources(Path.GetFileNameWithoutExtension(localizedPolicyName))
				?? new LicenseDocument
				{
					Id = policyName,
					Content = Properties.Resources.AcceptableUsePolicy
				};

			return result;
		}

		private async Task<LicenseDocument> DownloadFromBlobContainerAsync(string fileName, CancellationToken cancellationToken)
		{
			try
			{
				// Any exception from the download or read, not only a missing blob, is caught
				// below and turned into null, so the chain moves on to the next candidate.
				using (var storageStream = await _storageClient.Download(fileName, ContainerName, cancellationToken))
				{
					using (var streamReader = new StreamReader(storageStream))
					{
						return new LicenseDocument
						{
							Id = fileName,
							Content = await streamReader.ReadToEndAsync()
						};
					}
				}
			}
			catch
			{
				_logger.LogDebug("Policy '{Name}' not found in the cloud storage.", fileName);
			}

			return null;
		}

		private LicenseDocument GetFromResources(string fileName)
		{
			// An absent resource name yields null, which counts as a miss.
			var policyString = (string)Properties.Resources.ResourceManager.GetObject(Path.GetFileNameWithoutExtension(fileName));
			if (policyString == null)
			{
				_logger.LogDebug($"Policy '{{Name}}' not found in the resources", fileName);
				return null;
			}
			return new LicenseDocument
			{
				Id = fileName,
				Content = policyString
			};
		}
	}
}
