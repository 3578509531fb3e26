/*
 * Checks a support-contact request before a support email is sent. The checks run in a fixed
 * order, and the first one that fails is logged to the daily-use event source and returned as a
 * Critical result with a message key. The local checks come first: the request content, the
 * customer identity, rules that depend on whether the installation is on-premise, the screenshot
 * input, whether the device exists, and the contact address. Only after those pass are the remote
 * email settings loaded, to confirm that the brand has a valid support address and that an SMTP
 * host is set.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.Domain.Model.Validation;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.Infrastructure.Emails;
    using Eldatix.TorvaNia.Stock.Contracts.Validation;
    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

    public sealed class SupportValidationService : EntityValidationServiceBase, ISupportValidationService
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IRemoteEmailSettingsProvider _remoteEmailSettingsProvider;

        public SupportValidationService(IDeviceRepository deviceRepository, IRemoteEmailSettingsProvider remoteEmailSettingsProvider)
        {
            _deviceRepository = deviceRepository;
            _remoteEmailSettingsProvider = remoteEmailSettingsProvider;
        }

        public async Task<EntityValidationResult> ValidateBeforeSendSupportEmailAsync(
            SupportContact data,
            Stream image,
            string imageMediaType)
        {
            // A request needs a non-blank problem description, AttachLogs set to true or
            // AttachScreenshot set to true. A null data fails here, because all three parts then
            // count as missing.
            if (string.IsNullOrWhiteSpace(data?.ProblemDesc) && data?.AttachLogs != true && data?.AttachScreenshot != true)
            {
                StockEventSource.DailyUseInstanceLog.MissingMandatoryFieldForSendingSupportEmail(data);
                return Critical("SupportEmailMissingMandatoryInformation");
            }

            // Any one of these customer fields missing rejects the request. Brand is also the key
            // used later to find the support address.
            if (string.IsNullOrEmpty(data?.Brand) || string.IsNullOrEmpty(data?.ShortName) || data?.CustomerId == null)
            {
                StockEventSource.DailyUseInstanceLog.MissingSecurityForSendingSupportEmail(data);
                return Critical("SupportEmailMissingCustomerInformation");
            }

            // On-premise installations must name a device. Elsewhere the device id is optional.
            if (ConnectivitySettings.Instance.IsOnPremise && string.IsNullOrEmpty(data?.DeviceId))
            {
                StockEventSource.DailyUseInstanceLog.DeviceIdMustBeProviderForSendingSupportEmailOnPremise(data);
                return Critical("SupportEmailMissingDeviceIdForOnPremise");
            }

            // Logs can only be attached on-premise. For example, a cloud installation with
            // AttachLogs true returns SupportEmailUnableToAttachLogsInCloud.
            if (!ConnectivitySettings.Instance.IsOnPremise && (data?.AttachLogs ?? false))
            {
                StockEventSource.DailyUseInstanceLog.CannotCollectLogsForSupportEmailInCloud(data);
                return Critical("SupportEmailUnableToAttachLogsInCloud");
            }

            // A requested screenshot needs both the stream and its media type, so a stream without
            // a type also fails.
            if ((data?.AttachScreenshot ?? false) && (image == null || imageMediaType == null))
            {
                StockEventSource.DailyUseInstanceLog.CannotSendImageInSupportEmailNotProvider(data);
                return Critical("SupportEmailMissingImage");
            }

            // A device id, when given, must resolve through the repository. A null lookup result
            // means the device is unknown.
            if (!string.IsNullOrEmpty(data?.DeviceId) && _deviceRepository.Get(data.DeviceId) == null)
            {
                StockEventSource.DailyUseInstanceLog.MissingDeviceForSendingSupportEmail(data);
                return Critical("SupportEmailProvidedDeviceDoesNotExist");
            }

            if (!EmailHelper.IsEmailValid(data.EmailContact))
            {
                StockEventSource.DailyUseInstanceLog.ContactEmailIsInvalid(data);
                return Critical("ContactEmailIsInvalid");
            }

            // The remote call is made only after every local check has passed, so requests that
            // are already rejected never reach it.
            var emailSettings = await _remoteEmailSettingsProvider.GetEmailSettingsAsync().ConfigureAwait(false);
            // Fails when the settings are absent, have no SupportEmails map, or lack the brand.
            // Comparing with true turns the null from the null-conditional chain into a failure.
            if (emailSettings == null || emailSettings.SupportEmails?.ContainsKey(data?.Brand) != true)
            {
                StockEventSource.DailyUseInstanceLog.SupportEmailIsNotAvailableForRequiredBrand(data, emailSettings);
                return Critical("SupportEmailNotConfiguredForCurrentBrand");
            }

            // The brand's configured address must pass the same email check as the contact
            // address.
            if (!EmailHelper.IsEmailValid(emailSettings.SupportEmails[data?.Brand]))
            {
                StockEventSource.DailyUseInstanceLog.SupportEmailIsInvalidForRequiredBrand(data, emailSettings);
                return Critical("SupportEmailIsInvalid");
            }

            // An SMTP host must be set. Only after this check passes does the method return Ok.
            if (string.IsNullOrEmpty(emailSettings?.Smtp?.Host))
            {
                StockEventSource.DailyUseInstanceLog.SmtpServerIsNotSpecified(data, emailSettings);
                return Critical("SupportEmailMissingSmtpServerAddress");
            }

            return Ok();
        }
    }
}
