/*
 * Builds an HTML support request email from the contact form data and the reporting device's
 * record, can attach a screenshot and a zip of the latest log files, and passes the email to the
 * email handler. SendSupportEmailAsync runs these steps in order. Each helper that can fail logs
 * the failure with the current customer id and rethrows it as SupportEmailSendingException, with a
 * key naming the step that failed. The temporary log archive and its read stream exist only for
 * the send and are released in a finally block.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Infrastructure.LogFiles;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Services.Exceptions;

namespace Eldatix.TorvaNia.Stock.Services
{
    public sealed class SupportService : ISupportService
    {
        private readonly IEmailHandler _emailHandler;
        private readonly IRemoteEmailSettingsProvider _remoteEmailSettingsProvider;
        private readonly ILogFileIterator _logFileIterator;
        private readonly IDeviceRepository _deviceRepository;

        public SupportService(IEmailHandler emailHandler, IRemoteEmailSettingsProvider remoteEmailSettingsProvider, ILogFileIterator logFileIterator, IDeviceRepository deviceRepository)
        {
            _emailHandler = emailHandler;
            _remoteEmailSettingsProvider = remoteEmailSettingsProvider;
            _logFileIterator = logFileIterator;
            _deviceRepository = deviceRepository;
        }

        /// <summary>
        /// Sends the support email async.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="image">The image.</param>
        /// <param name="imageMediaType">Type of the media.</param>
        public async Task SendSupportEmailAsync(SupportContact data, Stream image, string imageMediaType)
        {
            string logArchivePath = null;
            Stream logArchiveStream = null;
            try
            {
                // The device is looked up only when a DeviceId is given. With none, device stays
                // null, and the null-conditional reads below leave the device lines of the body
                // empty.
                var device = !string.IsNullOrEmpty(data.DeviceId) ? _deviceRepository.Get().Single(x => x.Id == data.DeviceId) : null;

                var settings = await _remoteEmailSettingsProvider.GetEmailSettingsAsync().ConfigureAwait(false);

                var email = new Email
                {
                    From = settings.From,
                    ReplyTo = data.EmailContact,
                    To = new[] { settings.SupportEmails[data.Brand] },
                    Subject = "New SFI support request",
                    Body = "<p>" + HtmlText(data.ProblemDesc) + "</p><p>Version: " + ApplicationConfiguration.GetApplicationVersion() + "</p>"
                          + $"<p>Brand: {HtmlText(data.Brand)}<br/>Customer ID: {HtmlText(data.CustomerId)}<br/>Short name: {HtmlText(data.ShortName)}<br/>User: {HtmlText(data.User)}</p>"
                          + "<p>Device ID: " + HtmlText(device?.Id) + "<br/>Device name: " + HtmlText(device?.Name) + "<br/>Team viewer ID: " + HtmlText(device?.DeviceInformation?.RemoteControlInformation) + "<br/>OS: " + HtmlText(device?.DeviceInformation?.OperatingSystem) + "</p>"
                };

                if (!string.IsNullOrWhiteSpace(data.EmailContact))
                {
                    email.Body += "<br><br>Contact address: " + HtmlText(data.EmailContact);
                }

                // One timestamp is taken so the screenshot and log attachment names carry the same
                // time.
                var now = DateTimeOffset.UtcNow;

                if (data.AttachScreenshot)
                {
                    AttachScreenshot(email, image, imageMediaType, now);
                }

                if (data.AttachLogs)
                {
                    // The path and stream are kept in outer variables so the finally block can
                    // close the stream and delete the temporary zip even if sending throws.
                    var logInfo = await AttachLogsAsync(email, now).ConfigureAwait(false);
                    logArchivePath = logInfo.Item1;
                    logArchiveStream = logInfo.Item2;
                }

                SendEmail(email);
            }
            finally
            {
                // The stream is disposed before the file is deleted so the archive is no longer
                // held open. The image stream is not disposed here and stays with the caller.
                logArchiveStream?.Dispose();

                if (logArchivePath != null)
                {
                    File.Delete(logArchivePath);
                }
            }
        }

        /// <summary>
        /// HTML-encodes the value's text so characters such as &lt; and &amp; show as text in the
        /// body. A null value stays null and concatenates as an empty string.
        /// </summary>
        private static string HtmlText(object value)
        {
            return System.Net.WebUtility.HtmlEncode(value?.ToString());
        }

        private void AttachScreenshot(Email email, Stream image, string imageMediaType, DateTimeOffset now)
        {
            // Constructing ContentType parses imageMediaType, so a null or malformed media type
            // fails here and surfaces as the screenshot collection error.
            try
            {
                email.Attachments.Add(new EmailAttachment
                {
                    Stream = image,
                    Type = new System.Net.Mime.ContentType(imageMediaType),
                    FileName = $"Screenshot_{now:yyyy-MM-dd_HH-mm-ss}.png"
                });
            }
            catch (Exception ex)
            {
                StockEventSource.DailyUseInstanceLog.SupportEmailSendingFailed(Thread.CurrentPrincipal.GetCustomerId(), email, ex);
                throw new SupportEmailSendingException("UnableToCollectScreenshotForSupportEmail", ex);
            }
        }

        /// <summary>
        /// Returns the temporary archive path together with its open read stream. The caller owns
        /// both and must dispose the stream and delete the file.
        /// </summary>
        private async Task<(string, Stream)> AttachLogsAsync(Email email, DateTimeOffset now)
        {
            try
            {
                var logArchivePath = await GetLogFilesArchiveAsync().ConfigureAwait(false);
                var logArchiveStream = File.OpenRead(logArchivePath);
                email.Attachments.Add(new EmailAttachment
                {
                    Stream = logArchiveStream,
                    Type = new System.Net.Mime.ContentType("application/zip"),
                    FileName = $"Logs_{now:yyyy-MM-dd_HH-mm-ss}.zip"
                });

                return (logArchivePath, (Stream) logArchiveStream);
            }
            catch (Exception ex)
            {
                StockEventSource.DailyUseInstanceLog.SupportEmailSendingFailed(Thread.CurrentPrincipal.GetCustomerId(), email, ex);
                throw new SupportEmailSendingException("UnableToCollectLogsForSupportEmail", ex);
            }
        }

        private async Task<string> GetLogFilesArchiveAsync()
        {
            var logFiles = _logFileIterator.GetLatestLogsFromFolder(CDLogFiles.GetRootDirectory()).ToArray();
            var zipArchiveName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");

            // Disposing the archive at the end of this block writes the zip directory and closes
            // the file before AttachLogsAsync reopens it for reading.
            using (var archive = ZipFile.Open(zipArchiveName, ZipArchiveMode.Create))
            {
                foreach (var logFile in logFiles)
                {
                    // Each entry name is the parent folder name joined with the file name, so
                    // x.log inside a folder App is stored under App and x.log, keeping same-named
                    // logs from different folders apart.
                    var entry = archive.CreateEntry(Path.Combine(Directory.GetParent(logFile).Name, Path.GetFileName(logFile)), CompressionLevel.Optimal);
                    // Logs are opened with FileShare.ReadWrite so files that another writer still
                    // holds open can be read.
                    using (var entryStream = entry.Open())
                    using (var logStream = File.Open(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        await logStream.CopyToAsync(entryStream).ConfigureAwait(false);
                    }
                }
            }
            return zipArchiveName;
        }

        /// <summary>
        /// Failures from the email handler are logged and rethrown under the SMTP error key.
        /// </summary>
        private void SendEmail(Email email)
        {
            try
            {
                _emailHandler.HandleEmail(email);
            }
            catch (Exception ex)
            {
                StockEventSource.DailyUseInstanceLog.SupportEmailSendingFailed(Thread.CurrentPrincipal.GetCustomerId(), email, ex);
                throw new SupportEmailSendingException("SupportEmailSmtpException", ex);
            }
        }
    }
}
