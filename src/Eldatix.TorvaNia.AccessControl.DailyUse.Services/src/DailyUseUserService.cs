/*
 * Handles sign-in checks, login lockout, one-time key access, licence acceptance and password
 * change or reset for users of one customer, who is found from the customer short name. The user
 * repository and the settings repositories are read on each call, and every change goes back
 * through _repo.Patch. Failed logins are counted by UpdateRetryPolicy, which can lock the user and
 * email the lock notice, while a successful AuthenticateUser or one-time access clears the count
 * through Unlock. The stock client is only built the first time a lock notice needs its settings.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.AccessControl.Contracts;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Emails;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services
{
    public class DailyUseUserService : IAcceptancePolicyUserService, IDailyUseUserService
    {
        private readonly IReadOnlyUserRepository _repo;
        private readonly ICustomerSettingsViewRepository _customerSettingViewRepository;
        private readonly ISettingsViewRepository _settingsViewRepository;
        private readonly IDailyUseUserKeyService _userKeyService;
        private readonly IEmailHandler _emailHandler;
        /// <summary>
        /// Lazy, so the stock client is made on first use: only when a lock notification actually
        /// has recipients, not when the service is constructed.
        /// </summary>
        private readonly Lazy<StockDailyUseClient> _stockDailyUseClientLazy;
        private StockDailyUseClient StockDailyUseClient => _stockDailyUseClientLazy.Value;

        public DailyUseUserService(IReadOnlyUserRepository repo, IDailyUseUserKeyService userKeyService,
            ICustomerSettingsViewRepository customerSettingViewRepository, ISettingsViewRepository settingsViewRepository,
            IEmailHandler emailHandler, IStockDailyUseClientFactory stockDailyUseClientFactory)
        {
            _customerSettingViewRepository = customerSettingViewRepository;
            _settingsViewRepository = settingsViewRepository;
            _userKeyService = userKeyService;
            _repo = repo;
            _emailHandler = emailHandler;
            _stockDailyUseClientLazy = new Lazy<StockDailyUseClient>(
                () => stockDailyUseClientFactory.Create(null, null));
        }

        /// <summary>
        /// The password is hashed with SHA-1 and compared with the stored hash. The user must also
        /// not be locked. On success the lock state and failure counter are cleared and saved; a
        /// failed attempt changes nothing here.
        /// </summary>
        public bool AuthenticateUser(string userName, string password, string customerShortName, string reason = null)
        {
            var hash = Cryptography.ComputeSha1Hash(password);
            var user = GetUser(userName, customerShortName);
            var isAuthenticated = (user != null && user.Password == hash && IsRetryPolicyAcceptable(user));
            if (isAuthenticated)
            {
                CleanRetryPolicy(user);
            }
            return isAuthenticated;
        }

        private bool IsRetryPolicyAcceptable(UserView user)
        {
            if (user == null)
            {
                return false;
            }

            if (IsLocked(user))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A lock with no LockedUntil never expires on its own; with a LockedUntil it ends once
        /// that time has passed, even though the IsLocked flag is still set.
        /// </summary>
        private bool IsLocked(UserView user)
        {
            if (user.IsLocked)
            {
                if (user.LockedUntil != null)
                {
                    return user.LockedUntil > DateTimeOffset.UtcNow;
                }
                return true;
            }

            return false;
        }

        private void CleanRetryPolicy(UserView user)
        {
            if (user == null)
            {
                return;
            }

            Unlock(user);
        }

        /// <summary>
        /// Counts one failed login and locks the user once the customer's limit is reached.
        /// Example: MaxNumberOfLoginAttempts 3 and 2 earlier failures gives 3 &gt;= 3, so the user
        /// is locked, the counter goes back to 0 and the notice is sent. An unknown user, or a
        /// customer without the retry policy, gives Unlocked and nothing is saved.
        /// </summary>
        public RetryPolicyStatus UpdateRetryPolicy(string userName, string customerShortName)
        {
            var user = GetUser(userName, customerShortName);

            if (user == null)
            {
                return RetryPolicyStatus.Unlocked;
            }

            if (IsLocked(user))
            {
                return RetryPolicyStatus.Locked;
            }

            var settingsView = _settingsViewRepository.Get().Where(x => x.CustomerId == user.CustomerId).FirstOrDefault();

            if (settingsView == null || !settingsView.RetryPolicyForLogin)
            {
                return RetryPolicyStatus.Unlocked;
            }

            // Reached only when the flag is still set but LockedUntil has passed, so the expired
            // lock is dropped and counting starts again at 1.
            if (user.IsLocked)
            {
                user.IsLocked = false;
                user.InvalidLoginAttempts = 0;
            }

            user.InvalidLoginAttempts++;
            user.LastLoginAttempt = DateTimeOffset.UtcNow;

            // With no maximum set, failures are counted and saved but never lead to a lock.
            if (settingsView.MaxNumberOfLoginAttempts != null)
            {
                if (user.InvalidLoginAttempts >= settingsView.MaxNumberOfLoginAttempts.Value)
                {
                    user.IsLocked = true;
                    user.InvalidLoginAttempts = 0;
                    user.LockedUntil = CalculateDueTimeLockedPeriod(settingsView.ResetPeriod);
                    SendIsLockedNotificationEmail(user);
                }
            }

            _repo.Patch(user);

            return new RetryPolicyStatus { IsLocked = user.IsLocked };
        }

        /// <summary>
        /// A null, zero or negative reset period gives no end time, so IsLocked treats the lock as
        /// permanent until Unlock runs.
        /// </summary>
        private DateTimeOffset? CalculateDueTimeLockedPeriod(int? resetPeriod)
        {
            if (resetPeriod == null || resetPeriod <= 0)
            {
                return null;
            }

            var nowUtc = DateTimeOffset.UtcNow;
            return nowUtc.AddMinutes(resetPeriod.Value);
        }

        public LoginStatus CheckLoginStatus(string username, string customerShortName, string client)
        {
            var user = GetUser(username, customerShortName);
            if (user == null)
            {
                return LoginStatus.UserNotFound;
            }

            // IsServiceUser is true when the name lacks the "short name\" prefix. A prefixed
            // (customer) user passes this check only if IsAclGenerated is set.
            if (!IsServiceUser(user, customerShortName) && !user.IsAclGenerated)
            {
                return LoginStatus.NonExistingUserEmailCombination;
            }

            if (!user.UserGroup.HasAdministratorAccess && !user.UserGroup.HasShopFloorInterfaceAccess)
            {
                return LoginStatus.MissingUserPermissions;
            }

            // Service users skip the licence check; customer users must have accepted the licence.
            if (!user.IsLicenceAccepted && !IsServiceUser(user, customerShortName))
            {
                return LoginStatus.LicenceNotAccepted;
            }

            return LoginStatus.Ok;
        }

        public IUserCredentials TryGetUserForName(string userName, string customerShortName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (customerShortName == null)
            {
                throw new ArgumentNullException("customerShortName");
            }

            return GetUser(userName, customerShortName);
        }

        /// <summary>
        /// Looks up a user through a one-time key and password. The method out value is set from
        /// the key before any null return, and it is the enum default when no key matched. The
        /// customer short name limits the match to users of that customer.
        /// </summary>
        public IUserCredentials TryGetUserForOneTimeAccess(string key, string password, string customerShortName, out Lookups.AuthenticationMethod method)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (customerShortName == null)
            {
                throw new ArgumentNullException("customerShortName");
            }

            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            // Remove any domain specification for NFC readers, e.g. DOMAIN\0123456789ABCDEF
            var indexOfDomainSpecification = key.IndexOf("\\");
            // A key that ends in the backslash, such as "DOMAIN\", is left unchanged because
            // nothing follows the separator.
            if (indexOfDomainSpecification > -1 && key.Length > (indexOfDomainSpecification + 1))
            {
                key = key.Substring(key.IndexOf("\\") + 1);
            }

            var customerSettings = _customerSettingViewRepository.Get()
                .SingleOrDefault(x => x.CustomerShortName == customerShortName);

            // The key is consumed before the customer check, so it is used up even when the
            // customer is unknown and null is returned.
            var userKey = _userKeyService.ConsumeOneTimeAccess(key, password);
            method = userKey?.Method ?? default(Lookups.AuthenticationMethod);
            if (customerSettings == null || userKey == null)
            {
                return null;
            }

            var user = _repo.Get()
                .SingleOrDefault(x => ((x.CustomerId == customerSettings.CustomerId) && (x.Id == userKey.UserId)));

            // A locked user is still returned; only the reset of the counter and lock is skipped.
            if (IsRetryPolicyAcceptable(user))
            {
                CleanRetryPolicy(user);
            }

            return user;
        }

        private static void AddClaim(IDictionary<string, string> claims, PropertyInfo canProperty,
            AccessPermissionView accessPermissions)
        {
            if (!claims.ContainsKey(canProperty.Name))
            {
                claims.Add(canProperty.Name, ((bool)canProperty.GetValue(accessPermissions)).ToString());
            }
        }

        private static IEnumerable<PropertyInfo> GetCanProperties(AccessPermissionView accessPermissions)
        {
            return accessPermissions.GetType().GetProperties().Where(x => x.Name.StartsWith("Can") && x.PropertyType == typeof(bool));
        }


        /// <summary>
        /// Returns null for an unknown customer short name. SingleOrDefault throws if two users
        /// share the name within the customer.
        /// </summary>
        private UserView GetUser(string userName, string customerShortName)
        {
            var customerSetting = _customerSettingViewRepository.Get()
               .SingleOrDefault(u => u.CustomerShortName == customerShortName);

            if (customerSetting == null)
            {
                return null;
            }

            return _repo.Get().SingleOrDefault(existingUser =>
                existingUser.Name == userName &&
                existingUser.CustomerId == customerSetting.CustomerId);
        }

        private bool IsServiceUser(UserView user, string customerShortName)
        {
            return !user.Name.Contains($@"{customerShortName}\");
        }

        public IQueryable<UserView> Get()
        {
            return _repo.Get();
        }

        /// <summary>
        /// The customer short name is the text before the first backslash, so "ACME\bob" gives
        /// "ACME". A customer with that short name must exist, because its CustomerId is read
        /// without a null check.
        /// </summary>
        public bool AcceptForUser(string userName)
        {
            var shortName = userName.Split('\\')[0];
            var customerSettings = _customerSettingViewRepository.Get()
                .SingleOrDefault(x => x.CustomerShortName == shortName);

            // The customer claim is set before the user query, and Single throws if the full name
            // does not match exactly one user.
            Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(customerSettings.CustomerId.Value);

            var user = Get().Single(x => x.Name == userName);
            user.IsLicenceAccepted = true;
            return _repo.Patch(user);
        }

        private bool Unlock(UserView user)
        {
            user.IsLocked = false;
            user.InvalidLoginAttempts = 0;
            user.LastLoginAttempt = DateTimeOffset.UtcNow;
            user.LockedUntil = null;
            return _repo.Patch(user);
        }

        /// <summary>
        /// Does nothing when the customer has no settings or no recipients. Otherwise it blocks on
        /// the stock settings call to format the lock time in the stock date format and time zone,
        /// then hands the email to the email handler.
        /// </summary>
        public void SendIsLockedNotificationEmail(UserView user)
        {

            var settings = _settingsViewRepository.Get().Where(x => x.CustomerId == user.CustomerId).FirstOrDefault();

            if (settings?.LockedAccountsNotificationRecipients == null || settings.LockedAccountsNotificationRecipients.Count() == 0)
            {
                return;
            }

            var stockSettings = StockDailyUseClient.GetSettingsViewAsync().Result;

            var email = new UserRetryPolicyEmailBuilder(settings.LockedAccountsNotificationRecipients, stockSettings.DateTimeFormat, stockSettings.TimeZoneInfo, stockSettings.TimeZoneDaylightAdjust)
                .CreateForSFI(user, ConnectivitySettings.Instance.DeviceId, stockSettings.CompanyName);

            _emailHandler.HandleEmail(email);
        }

        /// <summary>
        /// Stores the SHA-1 hash of the new password and clears the forced reset flag. An unknown
        /// id gives false with nothing saved.
        /// </summary>
        public bool ChangePassword(string userId, string password)
        {

            var user = _repo.Get().SingleOrDefault(x => x.Id == userId);
            if (user == null)
            {
                return false;
            }

            user.Password = Cryptography.ComputeSha1Hash(password);
            user.LastPasswordChangedOn = DateTime.UtcNow;
            user.ResetPasswordDuringNextLogin = false;
            return _repo.Patch(user);
        }

        public bool ResetPassword(string userName)
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            var customerShortName = _customerSettingViewRepository.Get().Single(x => x.CustomerId == customerId).CustomerShortName;

            // A bare name is given the customer prefix: "bob" with short name "ACME" becomes
            // "ACME\bob", while "ACME\bob" is kept as it is.
            userName = userName.Contains($@"{customerShortName}\")
                ? userName
                : $@"{customerShortName}\{userName}";

            var user = _repo.Get().SingleOrDefault(x => x.Name == userName);

            if (user == null)
            {
                return false;
            }

            // The generated password is only stored as a hash, and it is emailed only after the
            // patch succeeds, so a failed save sends no mail and returns false.
            var temporaryPassword = PasswordsGenerator.GetTemporaryForUser();
            user.Password = Cryptography.ComputeSha1Hash(temporaryPassword);
            user.LastPasswordChangedOn = DateTime.UtcNow;
            user.ResetPasswordDuringNextLogin = true;
            if (_repo.Patch(user))
            {
                var email = new UserPasswordResetEmailBuilder(temporaryPassword).CreateForSFI(user, null);

                _emailHandler.HandleEmail(email);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the incoming values onto the stored user with the same Id and saves that stored
        /// user, not the object that was passed in.
        /// </summary>
        public bool Patch(UserView user)
        {
            var userEntity = _repo.Get().SingleOrDefault(x => x.Id == user.Id);

            var objectCopier = new ObjectCopier(true);
            objectCopier.CopyProperties(user, userEntity);
            return _repo.Patch(userEntity);
        }
    }
}
