/*
 * Checks password reset and password change requests for users before the user service acts on
 * them. A reset needs a user name and email; the name is given the current customer's prefix when
 * it lacks one, and the user's stored email must match. A change needs a non-empty password for an
 * existing user that meets the customer's minimum length. Every failure returns a critical result
 * with a message code, and most failures are also logged to the event source.
 */
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Crosscutting;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using System;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services.Validation
{
    public class DailyUseUserValidationService : EmptyValidationService<UserView>, IDailyUseUserValidationService
    {
        private readonly IReadOnlyUserRepository _userRepository;
        private readonly ICustomerSettingsViewRepository _customerRepository;
        private readonly ISettingsViewRepository _settingsViewRepository;
        private AccessControlEventSource _log;

        public DailyUseUserValidationService(
            IReadOnlyUserRepository userRepository,
            ICustomerSettingsViewRepository customerRepository,
            ISettingsViewRepository settingsViewRepository,
            AccessControlEventSource eventSource)
        {
            _userRepository = userRepository;
            _customerRepository = customerRepository;
            _settingsViewRepository = settingsViewRepository;
            _log = eventSource;
        }

        public EntityValidationResult OnPasswordResetValidate(string userName, string userEmail)
        {
            // The customer comes from the current principal, so the prefix and the user lookup
            // always use the caller's customer.
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            if (string.IsNullOrWhiteSpace(userName))
            {
                _log.CannotProcessEmptyParameter(customerId, nameof(userName));
                return Critical("MissingUserName");
            }

            if (string.IsNullOrWhiteSpace(userEmail))
            {
                _log.CannotProcessEmptyParameter(customerId, nameof(userEmail));
                return Critical("MissingUserEmail");
            }

            var customerShortName = _customerRepository.Get().Single(x => x.CustomerId == customerId).CustomerShortName;
            // "bob" becomes "ACME\bob" when the short name is "ACME"; a name that already has the
            // prefix is kept. SingleOrDefault then throws if two users share that full name.
            var fullUserNameWithdomain = userName.Contains($@"{customerShortName}\")
                ? userName
                : $@"{customerShortName}\{userName}";

            var user = _userRepository.Get().SingleOrDefault(x => x.Name == fullUserNameWithdomain);
            if (user == null)
            {
                _log.MissingUserWithName(customerId, fullUserNameWithdomain);

                // An unknown user and a wrong email both return the same code, so the caller
                // cannot tell them apart; only the log entries differ.
                return Critical("NonExistingUserEmailCombination");
            }

            if (!userEmail.Equals(user.Email, StringComparison.OrdinalIgnoreCase))
            {
                _log.NonExistingUserEmailCombination(customerId, fullUserNameWithdomain, userEmail);
                return Critical("NonExistingUserEmailCombination");
            }
            return Ok();
        }

        public EntityValidationResult OnPasswordChangeValidate(string id, string password)
        {
            var user = _userRepository.Get().Where(x => x.Id == id).SingleOrDefault();

            // The password is checked before the user exists check, so an empty password gives
            // MissingPassword even for an unknown id.
            if (string.IsNullOrEmpty(password))
            {
                _log.CannotHaveUserWithoutPassword(user, Operation.Update);
                return Critical("MissingPassword");
            }

            if (user == null)
            {
                return Critical("NonExistingUser");
            }

            var settings = _settingsViewRepository.Get().Where(x => x.CustomerId == user.CustomerId)
                .FirstOrDefault();

            // The lifted comparison is false when the settings or MinPasswordLength are null, so
            // no minimum applies then. Example: a minimum of 8 and a 5-character password gives
            // PasswordTooShort, with %LENGTH% set to "8".
            if (password.Length < settings?.MinPasswordLength)
            {
                return Critical("PasswordTooShort", new System.Collections.Generic.Dictionary<string, string>
                {
                    { "%LENGTH%", settings.MinPasswordLength.ToString() }
                });
            }

            return Ok();
        }
    }
}
