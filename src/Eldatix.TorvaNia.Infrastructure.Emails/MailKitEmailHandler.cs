using System;
using System.Linq;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace Eldatix.TorvaNia.Infrastructure.Emails
{
    /// <summary>
    /// Sends the e-mail at once over SMTP, with the server of the e-mail settings.
    /// </summary>
    public class MailKitEmailHandler : IEmailHandler
    {
        private readonly IRemoteEmailSettingsProvider _settingsProvider;

        public MailKitEmailHandler(IRemoteEmailSettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public bool HandleEmail(Email email) => HandleEmail(email, out _);

        public bool HandleEmail(Email email, out string failReason)
        {
            try
            {
                var settings = _settingsProvider.GetEmailSettingsAsync().Result;
                var message = new MimeMessage();
                message.From.Add(MailboxAddress.Parse(email.From ?? settings.From));
                if (!string.IsNullOrEmpty(email.ReplyTo))
                {
                    message.ReplyTo.Add(MailboxAddress.Parse(email.ReplyTo));
                }

                foreach (var to in email.To)
                {
                    message.To.Add(MailboxAddress.Parse(to));
                }

                message.Subject = email.Subject;
                var body = new BodyBuilder { HtmlBody = email.Body };
                foreach (var attachment in email.Attachments ?? Enumerable.Empty<EmailAttachment>())
                {
                    attachment.Stream.Position = 0;
                    body.Attachments.Add(attachment.FileName, attachment.Stream, ContentType.Parse(attachment.Type.ToString()));
                }

                message.Body = body.ToMessageBody();

                using (var client = new SmtpClient())
                {
                    var smtp = settings.Smtp;
                    client.Connect(smtp.Host, int.Parse(smtp.Port), smtp.UseSecuredConnection ? SecureSocketOptions.Auto : SecureSocketOptions.None);
                    if (!string.IsNullOrEmpty(smtp.UserName))
                    {
                        client.Authenticate(smtp.UserName, smtp.Password);
                    }

                    client.Send(message);
                    client.Disconnect(true);
                }

                failReason = null;
                return true;
            }
            catch (Exception e)
            {
                failReason = e.Message;
                return false;
            }
        }
    }
}
