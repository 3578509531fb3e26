using System.Collections.Generic;
using System.Linq;
using System.Net;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services
{
    /// <summary>
    /// The e-mail telling the recipients of locked-account notifications that a user was locked
    /// after too many failed logins at a device.
    /// </summary>
    public class UserRetryPolicyEmailBuilder : EmailBuilderBase
    {
        private readonly IEnumerable<string> _recipients;
        private readonly string _dateTimeFormat;
        private readonly string _timeZoneId;
        private readonly bool? _daylightAdjust;

        public UserRetryPolicyEmailBuilder(IEnumerable<string> recipients, string dateTimeFormat, string timeZoneId, bool? daylightAdjust)
        {
            _recipients = recipients;
            _dateTimeFormat = dateTimeFormat;
            _timeZoneId = timeZoneId;
            _daylightAdjust = daylightAdjust;
        }

        public Email CreateForSFI(UserView user, string deviceId, string companyName)
        {
            var userName = WebUtility.HtmlEncode(ParseUserName(user.Name));
            var lockedUntil = user.LockedUntil.GetCurrentDateTime(_timeZoneId, _daylightAdjust);
            var title = $"User account '{userName}' has been locked";
            var body = $"<p>The account of user '{userName}' has been locked after too many failed login attempts on device '{WebUtility.HtmlEncode(deviceId)}' of {WebUtility.HtmlEncode(companyName)}.</p>"
                + (lockedUntil == null
                    ? "<p>The account stays locked until an administrator unlocks it.</p>"
                    : $"<p>The account stays locked until {lockedUntil.Value.ToString(_dateTimeFormat)}.</p>");

            return new Email
            {
                To = _recipients.ToList(),
                Subject = title,
                Body = FormatBody(title, body)
            };
        }
    }

    /// <summary>
    /// The e-mail that hands a user the temporary password of a password reset.
    /// </summary>
    public class UserPasswordResetEmailBuilder : EmailBuilderBase
    {
        private readonly string _temporaryPassword;

        public UserPasswordResetEmailBuilder(string temporaryPassword)
        {
            _temporaryPassword = temporaryPassword;
        }

        /// <summary>
        /// The mail goes to the user's own address, or to the given recipient when there is one.
        /// </summary>
        public Email CreateForSFI(UserView user, string recipient)
        {
            const string title = "Your password has been reset";
            var body = $"<p>Hello {WebUtility.HtmlEncode(ParseUserName(user.Name))},</p>"
                + $"<p>your password has been reset. Your temporary password is: {WebUtility.HtmlEncode(_temporaryPassword)}</p>"
                + "<p>You will be asked to change it at your next login.</p>";

            return new Email
            {
                To = new List<string> { recipient ?? user.Email },
                Subject = title,
                Body = FormatBody(title, body)
            };
        }
    }
}
