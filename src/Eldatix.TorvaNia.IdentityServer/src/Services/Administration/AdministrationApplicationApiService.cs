/*
 * Wraps the identity server's calls to the administration application's HTTP API for one customer
 * at a time. It covers user notifications, patches and password changes, login event records,
 * service user creation and legal document acceptance, and it reads retry policy, service access,
 * SAML and general settings. Every call first gets a bearer token for the admin_portal_api scope
 * through GetRequiredAccessTokenAsync, builds a request against the configured base URI, sends it
 * through the shared HttpClient and requires a success status. Methods differ only in how they
 * handle failure: some just log, PatchUserAsync returns false, GetSettingsAsync returns null, and
 * the rest rethrow or let exceptions propagate.
 */
using System.Text;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Eldatix.TorvaNia.IdentityServer.Configuration.Clients;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Services.Administration;

/// <summary>
/// Implements both IAdministrationApplicationApiService and IApplicationApiService;
/// AdministrationEnvironmentService uses the latter for GetSettingsAsync.
/// </summary>
internal sealed class AdministrationApplicationApiService(
	HttpClient httpClient,
	IApplicationApiTokenClient tokenClient,
	IIdentityServerModuleSettings settings,
	ILogger<AdministrationApplicationApiService> logger) : IAdministrationApplicationApiService, IApplicationApiService
{
	/// <summary>
	/// Shared by every call; each request gets its own Authorization header instead of a default
	/// header, because the token depends on the customer passed to each method.
	/// </summary>
	private readonly HttpClient _httpClient = httpClient;
	private readonly IApplicationApiTokenClient _tokenClient = tokenClient;
	private readonly IIdentityServerModuleSettings _settings = settings;
	private readonly ILogger<AdministrationApplicationApiService> _logger = logger;

	/// <summary>
	/// Turns a null token from the token client into an InvalidOperationException naming the scope
	/// and customer short name, so callers can always put the result into a Bearer header; inside
	/// each method's try block this exception is handled the same way as an HTTP failure.
	/// </summary>
	private async Task<string> GetRequiredAccessTokenAsync(IIdentityCustomer customer, string scope,
		CancellationToken cancellationToken)
	{
		string? accessToken = await _tokenClient.GetAccessTokenAsync(customer, IdsClient.ClientId, scope, cancellationToken);
		if (accessToken == null)
		{
			throw new InvalidOperationException($"Failed to obtain access token (scope = '{scope}') for customer '{customer.ShortName}'.");
		}
		return accessToken;
	}

	public async Task SendUserLockedEmailAsync(IIdentityCustomer customer, IIdentityUser user,
		CancellationToken cancellationToken = default)
	{
		// Any failure, whether from the token, the network or a non-success status, is logged as a
		// warning and swallowed, so a failed notification never reaches the caller.
		try
		{
			string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

			using var message = new HttpRequestMessage(HttpMethod.Post,
				$"{_settings.Connectivity.BaseUri}/AccessControl/Users/SendLockedEmail")
			{
				Content = new StringContent(JsonConvert.SerializeObject(new { userName = user.Name }),
					Encoding.UTF8, "application/json")
			};

			message.Headers.Add("Authorization", $"Bearer {accessToken}");

			_logger.LogInformation("{CustomerID}: Sending notification email about '{UserName}' being locked",
				customer.Id, user.Name);

			using HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
			// A non-2xx status throws HttpRequestException here, which sends control to the catch
			// block.
			response.EnsureSuccessStatusCode();
		}
		catch (Exception exception)
		{
			_logger.LogWarning(exception,
				"{CustomerID}: Unable to send notification email about '{UserName}' being locked",
				customer.Id, user.Name);
		}
	}

	/// <summary>
	/// Sends patchData unchanged as the JSON body of a PATCH to the user resource keyed by user.Id,
	/// e.g. Users('42'); returns true only after a success status, and false after logging on any
	/// exception.
	/// </summary>
	public async Task<bool> PatchUserAsync(IIdentityCustomer customer, IIdentityUser user, IDictionary<string, object> patchData,
		CancellationToken cancellationToken)
	{
		try
		{
			string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

			using var message = new HttpRequestMessage(HttpMethod.Patch,
				$"{_settings.Connectivity.BaseUri}/AccessControl/Users('{user.Id}')")
			{
				Content = new StringContent(JsonConvert.SerializeObject(patchData), Encoding.UTF8, "application/json")
			};

			message.Headers.Add("Authorization", $"Bearer {accessToken}");

			_logger.LogInformation("{CustomerID}: Patching user '{UserName}'", customer.Id, user.Name);

			using HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
			response.EnsureSuccessStatusCode();

			return true;
		}
		catch (Exception exception)
		{
			_logger.LogWarning(exception, "{CustomerID}: Patching user '{UserName}' failed", customer.Id, user.Name);
			return false;
		}
	}

	public async Task ResetUserPasswordAsync(IIdentityCustomer customer, string userName, string userEmail,
		 CancellationToken cancellationToken = default)
	{
		// Declared outside the try so the catch can read the body of an error reply; it stays null
		// when the failure happens before a reply arrives (token or network error), and then the
		// original exception is logged and rethrown as is.
		HttpResponseMessage? response = null;

		try
		{
			string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

			using var message = new HttpRequestMessage(HttpMethod.Post,
				$"{_settings.Connectivity.BaseUri}/AccessControl/Users/ResetPassword")
			{
				Content = new StringContent(
					JsonConvert.SerializeObject(new { userName, email = userEmail }),
					Encoding.UTF8, "application/json")
			};

			message.Headers.Add("Authorization", $"Bearer {accessToken}");

			_logger.LogInformation("{CustomerID}: Resetting password for user '{UserName}'", customer.Id, userName);

			response = await _httpClient.SendAsync(message, cancellationToken);
			response.EnsureSuccessStatusCode();
		}
		catch (Exception exception)
		{
			/*
			 * Try to expand error message from message we got from the response.
			 */
			if (response != null)
			{
				// If the error body is JSON with a Message property, its value replaces the raw
				// text: a body of {"Message":"User not found"} yields "User not found". A body
				// that is not JSON makes deserialization throw; the empty catch ignores that and
				// keeps the raw text.
				string message = await response.Content.ReadAsStringAsync(cancellationToken);

				try
				{
					message = JsonConvert.DeserializeAnonymousType(message,
						new { Message = string.Empty })?.Message ?? message;
				}
				catch
				{
					/*
					 * NOP
					 */
				}

				// An HttpRequestException from EnsureSuccessStatusCode is rebuilt with the
				// server's message, the original as inner exception and the response status code,
				// so callers can still check the status; any other exception becomes an
				// InvalidOperationException carrying only the server's message.
				exception = exception is HttpRequestException httpRequestException
					? new HttpRequestException(message, httpRequestException, response.StatusCode)
					: new InvalidOperationException(message);
			}

			_logger.LogWarning(exception,
				"Unable to reset password for user '{UserName}' with email '{Email}' for customer '{ShortName}'",
				userName, userEmail, customer.ShortName);

			// Callers therefore see the server's explanation instead of the generic status text.
			throw exception;
		}
	}

	public async Task ChangeUserPasswordAsync(IIdentityCustomer customer, IIdentityUser user, string password,
		 CancellationToken cancellationToken = default)
	{
		// Same error pattern as ResetUserPasswordAsync, except that whenever any response was
		// received, the exception is replaced by an InvalidOperationException holding the raw
		// response body, with no Message parsing, status code or inner exception.
		HttpResponseMessage? response = null;

		try
		{
			string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

			using var message = new HttpRequestMessage(HttpMethod.Post,
				$"{_settings.Connectivity.BaseUri}/AccessControl/Users/ChangePassword")
			{
				Content = new StringContent(
					JsonConvert.SerializeObject(new { userId = user.Id, password }),
					Encoding.UTF8, "application/json")
			};

			message.Headers.Add("Authorization", $"Bearer {accessToken}");

			_logger.LogInformation("{CustomerID}: Changing password for user '{UserName}'", customer.Id, user.Name);

			response = await _httpClient.SendAsync(message, cancellationToken);
			response.EnsureSuccessStatusCode();
		}
		catch (Exception exception)
		{
			/*
			 * Try to expand error message from message we got from the response.
			 */
			if (response != null)
			{
				string message = await response.Content.ReadAsStringAsync();
				exception = new InvalidOperationException(message);
			}

			_logger.LogWarning(exception,
				"Unable to change password for user '{UserName}' for customer '{ShortName}'",
				user.Name, customer.ShortName);

			throw exception;
		}
	}

	public async Task CreateLoginEventAsync(IIdentityCustomer customer, string userName, string userFullName,
		AuthenticateResult authenticateResult, CancellationToken cancellationToken = default)
	{
		// All failures are only logged, so storing the event never changes the outcome of the
		// login being recorded.
		try
		{
			// Only a failure message of exactly "WrongUserNameOrPassword" counts as an
			// authentication failure; any other message, null included, is reported as an
			// authorization failure. For a failure message "AccountLocked", eventMessage becomes
			// "Login attempt failed - authorization failed", a newline, then "Reason:
			// AccountLocked".
			string errorReason = authenticateResult.Failure?.Message == "WrongUserNameOrPassword"
				? "authentication failed"
				: $"authorization failed {Environment.NewLine}Reason: {authenticateResult.Failure?.Message}";

			string eventMessage = authenticateResult.Succeeded
				? "User logged in using username/password"
				: $"Login attempt failed - {errorReason}";

			string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

			// Everything travels in the query string with no body, so each text value is escaped
			// with Uri.EscapeDataString and null names become empty strings; isError is the
			// negated success flag, written as True or False by bool formatting.
			using var message = new HttpRequestMessage(HttpMethod.Post,
				$"{_settings.Connectivity.BaseUri}/Administration/Logs/CreateLoginEvent?isError={!authenticateResult.Succeeded}&message={Uri.EscapeDataString(eventMessage)}&username={Uri.EscapeDataString(userName ?? string.Empty)}&userFullName={Uri.EscapeDataString(userFullName ?? string.Empty)}");
			
			message.Headers.Add("Authorization", $"Bearer {accessToken}");

			_logger.LogInformation("{CustomerID}: Storing login event for '{UserName}'", customer.Id, userName);

			using HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
			response.EnsureSuccessStatusCode();
		}
		catch (Exception exception)
		{
			_logger.LogWarning(exception, "{CustomerID}: Storing login event failed for '{UserName}'",
				customer.Id, userName);
		}
	}

	public async Task CreateServiceUserAsync(string userName, string email, string givenName, string familyName,
		string language, IIdentityCustomer customer, CancellationToken cancellationToken)
	{
		// Creates a UserType.Service user under the customer, with userName used for both
		// loginName and name; failures are logged and rethrown with their original stack trace.
		try
		{
			string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

			using var message = new HttpRequestMessage(HttpMethod.Post,
				$"{_settings.Connectivity.BaseUri}/AccessControl/Customers/CreateServiceUser");

			var bytes = System.Text.Encoding.UTF8.GetBytes("secret");
			var base64PasswordHash = System.Convert.ToBase64String(
				System.Security.Cryptography.SHA1.HashData(bytes));

			message.Content = new StringContent(
				JsonConvert.SerializeObject(new
				{
					loginName = userName, name = userName, email, password = base64PasswordHash,
					type = UserType.Service, familyName, givenName, language
				}),
				Encoding.UTF8, "application/json");

			message.Headers.Add("Authorization", $"Bearer {accessToken}");

			_logger.LogInformation("Creating service user '{Email}' for customer '{ShortName}'.", email, customer.ShortName);

			using HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
			response.EnsureSuccessStatusCode();
		}
		catch (Exception exception)
		{
			_logger.LogWarning(exception, "Service user '{Email}' creation failed for customer '{ShortName}'.", email, customer.ShortName);
			throw;
		}
	}

	public async Task<IRetryPolicySettings?> GetRetryPolicySettingsAsync(IIdentityCustomer customer, CancellationToken cancellationToken)
	{
		// No try/catch here: token, HTTP and deserialization errors all reach the caller.
		string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);
		using var message = new HttpRequestMessage(HttpMethod.Get,
			$"{_settings.Connectivity.BaseUri}/AccessControl/AccessControlSettingGroup('AccessControlSettingGroup')?$expand=AccessControlSettings");

		message.Headers.Add("Authorization", $"Bearer {accessToken}");

		_logger.LogInformation("{CustomerID}: Retrieving retry policy settings for customer '{ShortName}'",
			customer.Id, customer.ShortName);

		using HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
		response.EnsureSuccessStatusCode();

		string responseString = await response.Content.ReadAsStringAsync();

		// The anonymous template sets the expected shape for DeserializeAnonymousType:
		// AccessControlSettings is read as a single object holding a bool and two nullable ints,
		// and those three values are copied into RetryPolicySettings.
		var exampleSettings = new
		{
			AccessControlSettings = new
			{
				RetryPolicyForLogin = false,
				MaxNumberOfLoginAttempts = (int?)null,
				ResetPeriod = (int?)null
			}
		};

		var settings = JsonConvert.DeserializeAnonymousType(responseString, exampleSettings);
		return new RetryPolicySettings
		{
			RetryPolicyForLogin = settings.AccessControlSettings.RetryPolicyForLogin,
			MaxNumberOfLoginAttempts = settings.AccessControlSettings.MaxNumberOfLoginAttempts,
			ResetPeriod = settings.AccessControlSettings.ResetPeriod
		};
	}

	public async Task<IServiceAccess?> GetServiceAccessUntilAsync(IIdentityCustomer customer, CancellationToken cancellationToken)
	{
		// Fetches the same setting group as GetRetryPolicySettingsAsync but reads only
		// ServiceAccessUntil, as a nullable DateTimeOffset, and returns whatever
		// ServiceUserAccessValidator.Create builds from it.
		string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);
		using var message = new HttpRequestMessage(HttpMethod.Get,
			$"{_settings.Connectivity.BaseUri}/AccessControl/AccessControlSettingGroup('AccessControlSettingGroup')?$expand=AccessControlSettings");

		message.Headers.Add("Authorization", $"Bearer {accessToken}");

		_logger.LogInformation("{CustomerID}: Retrieving service access settings for customer '{ShortName}'",
			customer.Id, customer.ShortName);

		HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
		response.EnsureSuccessStatusCode();

		string responseString = await response.Content.ReadAsStringAsync();

		var exampleSettings = new
		{
			AccessControlSettings = new
			{
				ServiceAccessUntil = (DateTimeOffset?)null
			}
		};

		var settings = JsonConvert.DeserializeAnonymousType(responseString, exampleSettings);
		return ServiceUserAccessValidator.Create(settings.AccessControlSettings.ServiceAccessUntil);
	}

	public async Task<SamlSettings?> GetSamlSettingsAsync(IIdentityCustomer customer, CancellationToken cancellationToken)
	{
		// Reads SAML single sign-on settings from their own endpoint, whose body is a flat object;
		// errors propagate, and no log line is written for this request.
		string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

		using var message = new HttpRequestMessage(
			HttpMethod.Get,
			$"{_settings.Connectivity.BaseUri}/AccessControl/AccessControlSettingGroup/SingleSignOn/Saml");

		message.Headers.Add("Authorization", $"Bearer {accessToken}");

		using HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
		response.EnsureSuccessStatusCode();

		string responseString = await response.Content.ReadAsStringAsync();

		var exampleSettings = new
		{
			IsEnabled = false,
			LoginUrl = string.Empty,
			LogoutUrl = string.Empty,
			EntityId = string.Empty,
			CertificateThumbprint = string.Empty,
			LoginConsumerUrl = string.Empty,
		};

		var settings = JsonConvert.DeserializeAnonymousType(responseString, exampleSettings);
		// IsEnabled from the response maps to IsSamlEnabled; all other fields keep their names.
		return new SamlSettings
		{
			IsSamlEnabled = settings.IsEnabled,
			LoginUrl = settings.LoginUrl,
			LogoutUrl = settings.LogoutUrl,
			CertificateThumbprint = settings.CertificateThumbprint,
			EntityId = settings.EntityId,
			LoginConsumerUrl = settings.LoginConsumerUrl
		};
	}

	public async Task<IIdentitySettings?> GetSettingsAsync(IIdentityCustomer customer,
		CancellationToken cancellationToken)
	{
		// Never throws: a TaskCanceledException, which HttpClient also raises on timeout, returns
		// null without logging, and any other failure returns null after a warning.
		try
		{
			string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

			using var message = new HttpRequestMessage(HttpMethod.Get,
				$"{_settings.Connectivity.BaseUri}/Settings/GeneralSettingGroup('GeneralSettingsGroup')?$expand=GeneralSettings");

			message.Headers.Add("Authorization", $"Bearer {accessToken}");

			_logger.LogInformation("{CustomerID}: Retrieving settings for customer '{ShortName}'",
				customer.Id, customer.ShortName);

			HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
			response.EnsureSuccessStatusCode();

			string responseString = await response.Content.ReadAsStringAsync();

			// Mirrors the nested JSON: the time zone data sits under
			// GeneralSettings.CurrentTimeZoneInfo.MomentInfo as three arrays of abbreviations,
			// offsets and until values, copied unchanged into IdentitySettings, and NewsFeedForAP
			// maps to IsNewsFeedEnabled.
			var exampleSettings = new
			{
				GeneralSettings = new
				{
					CurrentTimeZoneInfo = new
					{
						MomentInfo = new
						{
							Abbreviations = new string[0],
							Offsets = new int[0],
							Untils = new long[0],
						}
					},
					DateTimeFormat = string.Empty,
					Language = string.Empty,
					NewsFeedForAP = false,
					NewsFeedAddress = string.Empty
				}
			};

			var settings = JsonConvert.DeserializeAnonymousType(responseString, exampleSettings);

			return new IdentitySettings
			{
				Language = settings.GeneralSettings.Language,
				DateTimeFormat = settings.GeneralSettings.DateTimeFormat,
				MomentAbbreviations = settings.GeneralSettings.CurrentTimeZoneInfo.MomentInfo.Abbreviations,
				MomentOffsets = settings.GeneralSettings.CurrentTimeZoneInfo.MomentInfo.Offsets,
				MomentUntils = settings.GeneralSettings.CurrentTimeZoneInfo.MomentInfo.Untils,
				NewsFeedAddress = settings.GeneralSettings.NewsFeedAddress,
				IsNewsFeedEnabled = settings.GeneralSettings.NewsFeedForAP,
			};
		}
		catch (TaskCanceledException)
		{
			// NOP
		}
		catch (Exception exception)
		{
			_logger.LogWarning(exception, "Obtaining settings for customer '{ShortNamer}' failed",
				customer.ShortName);
		}

		return null;
	}

	public async Task AcceptLegalDocumentsAsync(IIdentityCustomer customer, string userName, string[] documentNames,
		CancellationToken cancellationToken = default)
	{
		// Posts the user name together with the whole array of document names in one request;
		// failures are logged and rethrown, so callers know the acceptance was not stored.
		try
		{
			string accessToken = await GetRequiredAccessTokenAsync(customer, "admin_portal_api", cancellationToken);

			using var message = new HttpRequestMessage(HttpMethod.Post,
				$"{_settings.Connectivity.BaseUri}/AccessControl/LegalDocuments/AcceptDocuments")
			{
				Content = new StringContent(
					JsonConvert.SerializeObject(new { userName, documentNames }),
					Encoding.UTF8, "application/json")
			};

			message.Headers.Add("Authorization", $"Bearer {accessToken}");

			_logger.LogInformation("{CustomerID}: Setting legal documents acceptance by '{UserName}'",
				customer.Id, userName);

			using HttpResponseMessage response = await _httpClient.SendAsync(message, cancellationToken);
			response.EnsureSuccessStatusCode();
		}
		catch (Exception exception)
		{
			_logger.LogWarning(exception,
				"{CustomerID}: Unable to set legal documents acceptance by '{UserName}'",
				customer.Id, userName);
			throw;
		}
	}
}
