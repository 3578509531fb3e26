/*
 * Resolves the CultureInfo for a customer and optionally a user, combining customer and user
 * profiles from the identity database with the customer's general settings fetched through
 * IApplicationApiService. Settings fetches go through a static per-customer cache of tasks, so
 * repeated or concurrent calls within 30 seconds share one request.
 */
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Services.Administration;

internal sealed class AdministrationEnvironmentService : IEnvironmentService
{
	private static readonly TimeSpan SettingsCacheValidity = TimeSpan.FromSeconds(30);

	/// <summary>
	/// Keyed by customer Id; holds the fetch start time and the fetch task itself, so callers
	/// arriving while a fetch is running await the same task. Being static, it is shared by all
	/// instances.
	/// </summary>
	private static readonly ConcurrentDictionary<int, (DateTimeOffset, Task<IIdentitySettings?>)> SettingsCache = new();
	private readonly IApplicationApiService _applicationApiService;
	private readonly IIdentityDatabaseService _databaseService;
	private readonly ILogger<AdministrationEnvironmentService> _logger;

	public AdministrationEnvironmentService(
		IApplicationApiService applicationApiService,
		IIdentityDatabaseService databaseService,
		ILogger<AdministrationEnvironmentService> logger)
	{
		_applicationApiService = applicationApiService;
		_databaseService = databaseService;
		_logger = logger;
	}

	public async Task<CultureInfo> GetCultureInfoAsync(string shortName, string? userName = null,
		CancellationToken cancellationToken = default)
	{
		IIdentityCustomerProfile? customer = _databaseService.GetCustomerProfile(shortName);
		if (customer == null)
		{
			_logger.LogWarning(
				"Obtaining of current culture info failed: customer '{ShortName}' does not exist. Fallbacking to the default culture.",
				shortName);

			return Constants.DefaultCultureInfo;
		}

		// An entry is replaced when it is older than 30 seconds or its task faulted or was
		// canceled; an entry 10 s old is reused, one 31 s old triggers a new fetch. Because
		// GetSettingsAsync returns null instead of faulting, a null result stays cached for the
		// full period. Fetches use CancellationToken.None so one caller cannot cancel the shared
		// task; WaitAsync only ends this caller's wait.
		IIdentitySettings? settings = await SettingsCache.AddOrUpdate(customer.Id,
			_ => (DateTimeOffset.UtcNow, _applicationApiService.GetSettingsAsync(customer, CancellationToken.None)),
			(_, oldValue) =>
			{
				if (DateTimeOffset.UtcNow - oldValue.Item1 > SettingsCacheValidity ||
					oldValue.Item2.IsFaulted || oldValue.Item2.IsCanceled)
				{
					return (DateTimeOffset.UtcNow, _applicationApiService.GetSettingsAsync(customer, CancellationToken.None));
				}

				_logger.LogDebug("Using cached settings for customer '{ShortName}' valid from '{DateTime}'.",
					shortName, oldValue.Item1);

				return oldValue;
			}).Item2.WaitAsync(cancellationToken);

		if (settings == null)
		{
			_logger.LogDebug("Obtaining of settings to get current culture info for customer '{ShortName}' failed.",
				shortName);
		}

		IIdentityUserProfile? user = null;

		if (userName != null)
		{
			user = _databaseService.GetUserProfile(userName, shortName);

			if (user == null)
			{
				_logger.LogWarning(
					"Obtaining of user '{UserName}' to get current culture info for customer '{ShortName}' failed.",
					userName, shortName);
			}
		}

		// Service users always get the default culture, whatever language is stored for them.
		if (user?.UserType == UserType.Service)
		{
			return Constants.DefaultCultureInfo;
		}

		// Picks the user's language first, then the customer's setting, then en-US; a missing user
		// or null settings simply skips that step.
		string cultureName = user?.Language ?? settings?.Language ?? "en-US";

		return new CultureInfo(cultureName);
	}
}
