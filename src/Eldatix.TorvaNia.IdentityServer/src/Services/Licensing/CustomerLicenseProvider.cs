/*
 * Loads and checks the customer license for IdentityServer on top of CustomerLicenseProviderBase.
 * It supplies the signature key from settings, a search root above the running assembly, and
 * ILogger output for each event the base reports through its hooks. Validation compares the
 * license's customer ID, secret and brand with settings before deferring to the base checks. The
 * interface methods forward to the base GetLicense and GetLicenseAsync.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.Licensing;
using Eldatix.TorvaNia.Licensing.Data;

namespace Eldatix.TorvaNia.IdentityServer.Services.Licensing;

/// <summary>
/// Provides customer licenses for IdentityServer.
/// </summary>
public sealed class CustomerLicenseProvider : CustomerLicenseProviderBase, ICustomerLicenseProvider
{
    private readonly ILogger<CustomerLicenseProvider> _logger;
    /// <summary>
    /// Supplies every value compared here: signature key, customer ID, secret and brand list.
    /// </summary>
    private readonly IIdentityServerModuleSettings _settings;

    /// <inheritdoc/>
    protected override string LicenseSignatureKey => _settings.Security.LicenseSignatureKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomerLicenseProvider"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="settings">The settings.</param>
    public CustomerLicenseProvider(
        ILogger<CustomerLicenseProvider> logger,
        IIdentityServerModuleSettings settings) : base()
    {
        _logger = logger;
        _settings = settings;
    }

    /// <inheritdoc/>
    protected override string? GetCDRoot()
    {
        // Appends six parent steps to the running assembly's folder without normalizing them, so
        // C:\x\1\2\3\4\5\6 gives C:\x\1\2\3\4\5\6\..\..\..\..\..\..\, which resolves to C:\x\.
        return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "..\\..\\..\\..\\..\\..\\");
    }

    /// <inheritdoc/>
    protected override void OnLogInvalidHardwareKey(string hardwareKey, string licenseHardwareKey)
    {
        // Every hook override calls its base version first, so the base handling of the event
        // still happens before the message is logged.
        base.OnLogInvalidHardwareKey(hardwareKey, licenseHardwareKey);

        _logger.LogWarning("Invalid hardware key '{HardwareKey}' for license with hardware key '{LicenseHardwareKey}'.", hardwareKey, licenseHardwareKey);
    }

    /// <inheritdoc/>
    protected override void OnLogLicenseNotFound(string licenseFilePath)
    {
        base.OnLogLicenseNotFound(licenseFilePath);

        _logger.LogWarning("License file not found at path '{LicenseFilePath}'.", licenseFilePath);
    }

    /// <inheritdoc/>
    protected override void OnLogLoadingLicenseFileFailed(System.Exception exception)
    {
        base.OnLogLoadingLicenseFileFailed(exception);

        _logger.LogWarning(exception, "Failed to load license file.");
    }

    /// <inheritdoc/>
    protected override void OnLogObtainingHardwareKeyFailed(System.Exception exception)
    {
        base.OnLogObtainingHardwareKeyFailed(exception);

        _logger.LogWarning(exception, "Failed to obtain hardware key.");
    }

    /// <inheritdoc/>
    protected override void OnLogPathNotFound(string path)
    {
        base.OnLogPathNotFound(path);

        // Logged at information level, as are the log-folder and latest-log-file hooks, while the
        // failure hooks log warnings.
        _logger.LogInformation("Path '{Path}' not found. Looking for alternative location for license.", path);
    }

    /// <inheritdoc/>
    protected override void OnLogLogFolderNotFound(string logFolderPath)
    {
        base.OnLogLogFolderNotFound(logFolderPath);

        _logger.LogInformation("Log folder not found at path '{LogFolderPath}'.", logFolderPath);
    }

    /// <inheritdoc/>
    protected override void OnLogCheckingLogFilesFailed(System.Exception exception)
    {
        base.OnLogCheckingLogFilesFailed(exception);

        _logger.LogWarning(exception, "Failed to check log files for latest log files.");
    }

    /// <inheritdoc/>
    protected override void OnLogLatestLogFileFound(string filePath, System.DateTimeOffset? lastWriteTime)
    {
        base.OnLogLatestLogFileFound(filePath, lastWriteTime);

        _logger.LogInformation("Latest log file found at '{FilePath}' with last write time: {LastWriteTime}.", filePath, lastWriteTime);
    }

    /// <inheritdoc/>
    protected override void OnLogLicenseDisabledDueToTimeShift()
    {
        base.OnLogLicenseDisabledDueToTimeShift();

        _logger.LogWarning("License has been disabled due to detected time shift.");
    }

    /// <inheritdoc/>
    protected override bool OnValidateLicense(CustomerLicense license)
    {
        // Checks run in the order ID, secret, brand, and the first mismatch logs a warning and
        // returns false. The ID must parse as an int, so "0042" matches a configured 42 while
        // "ABC" or null fails.
        if (!int.TryParse(license.CustomerId, out int customerId) || customerId != _settings.Security.CustomerId)
        {
            _logger.LogWarning("License validation failed: incompatible customerId in configuration: {SettingsCustomerId}  vs '{LicenseCustomerId}'.", _settings.Security.CustomerId, license.CustomerId);
            return false;
        }

        // A blank secret fails even if the configured one is blank too, and neither secret value
        // is written to the log.
        if (string.IsNullOrWhiteSpace(license.CustomerSecret) || license.CustomerSecret != _settings.Security.CustomerSecret)
        {
            _logger.LogWarning("License validation failed: incompatible customer secret in configuration.");
            return false;
        }

        // Single() throws InvalidOperationException unless exactly one brand is configured, so
        // that exception escapes instead of a false result.
        if (license.BrandId != _settings.Security.Brands.Single())
        {
            _logger.LogWarning("License validation failed: incompatible customer brand in configuration: '{SettingsCustomerBrand}' vs '{LicenseCustomerBrand}'.", _settings.Security.Brands.Single(), license.BrandId);
            return false;
        }

        // Only a license that passes all three local checks reaches the base validation.
        return base.OnValidateLicense(license);
    }

    /// <summary>
    /// Interface calls are forwarded to the base class's loading logic.
    /// </summary>
    CustomerLicense ICustomerLicenseProvider.GetLicense()
    {
        return base.GetLicense();
    }

    Task<CustomerLicense> ICustomerLicenseProvider.GetLicenseAsync()
    {
        return base.GetLicenseAsync();
    }
}
