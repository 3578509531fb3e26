/*
 * Keeps daily-use user keys alongside the master user keys and turns a presented key into a
 * one-time login credential. Writes run through UpdateEntityProperties, which links each daily-use
 * key to a master key with the same number, type and user by sharing its Id and recording the
 * master Version as LinkedEntityVersion. GetEntitiesViews merges both key sets by Id and keeps
 * whichever row is newer, and that merged view feeds credential creation and the list of
 * authentication methods. Each CreateOneTimeAccess call, successful or not, ends by posting a
 * login event to the shop floor interface, and ConsumeOneTimeAccess redeems a credential exactly
 * once.
 */
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Crosscutting;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Lookups;
using UserKeyType = Eldatix.TorvaNia.AccessControl.DailyUse.DailyUseUserKeyType;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Integration.Accessories.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Infrastructure.Fingerprint.Abstraction;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services
{
    public class DailyUseUserKeyService : UserKeyEntityService<DailyUseUserKey>, IDailyUseUserKeyService
    {
        private readonly IUserKeyRepository _userKeyRepository;
        private readonly IReadOnlyUserRepository _userRepository;
        private readonly IOneTimeCredentialRepository _oneTimeCredentialRepository;
        /// <summary>
        /// Deferred so the integration client is only created when GetAuthenticationMethods first
        /// reads Value; with the default Lazy mode an exception from Create is cached and rethrown
        /// on later reads.
        /// </summary>
        private readonly Lazy<IAccessoriesIntegrationClient> _accessoriesIntegrationClientLazy;

        public DailyUseUserKeyService(IDailyUseUserKeyRepository repository, IUserKeyRepository userKeyRepository,
            IReadOnlyUserRepository userRepository, IOneTimeCredentialRepository oneTimeCredentialRepository,
            IAccessoriesIntegrationClientFactory accessoriesIntegrationClientFactory, ObjectCopier copier) : base(repository, copier)
        {
            this._userKeyRepository = userKeyRepository;
            this._userRepository = userRepository;
            this._oneTimeCredentialRepository = oneTimeCredentialRepository;
            this._accessoriesIntegrationClientLazy = new Lazy<IAccessoriesIntegrationClient>(accessoriesIntegrationClientFactory.Create);
        }

        public DailyUseUserKey AddOrUpdate(DailyUseUserKey entity)
        {
            // Add fills in Id and LinkedEntityVersion on this same instance, so the returned
            // entity carries those values.
            this.Add(entity);
            return entity;
        }

        public IQueryable<UserKeyView> GetEntitiesIncludedViews(string deviceId)
        {
            return this.GetEntitiesViews(deviceId);
        }

        public IQueryable<UserKeyView> GetEntitiesViews(string deviceId)
        {
            // Master rows get VersionType 0 and are ordered by their own Version, so they can be
            // merged with daily-use rows that share the same anonymous shape.
            var masterUserKeys = _userKeyRepository.Get()
                .Select(x => new
                {
                    x.Id,
                    x.Version,
                    x.Number,
                    x.Type,
                    x.UserId,
                    x.CustomerId,
                    VersionType = 0,
                    OrderVersion = x.Version,
                    x.IsDeleted
                })
                .AsEnumerable();

            // Daily-use rows get VersionType 1 and are ordered by the master version they were
            // linked to. In each Id group the highest OrderVersion wins, and on a tie the
            // daily-use row wins: master Version 5 with a daily-use LinkedEntityVersion of 5 gives
            // the daily-use row, but once the master reaches 6 the master row wins again. Groups
            // whose winning row is deleted are left out.
            return this.Repository.Get()
                .Select(x => new
                {
                    x.Id,
                    x.Version,
                    x.Number,
                    x.Type,
                    x.UserId,
                    x.CustomerId,
                    VersionType = 1,
                    OrderVersion = x.LinkedEntityVersion,
                    x.IsDeleted
                })
                .Concat(masterUserKeys)
                .GroupBy(x => x.Id)
                .Select(g => new {
                        Current = g
                                    .OrderByDescending(x => x.OrderVersion)
                                    .ThenByDescending(x => x.VersionType)
                                    .FirstOrDefault(),
                        EditVersion = (g.FirstOrDefault(x => x.VersionType == 1)
                                    ?? g.FirstOrDefault()).Version
                    })
                .Where(x => !x.Current.IsDeleted)
                .Select(x => new UserKeyView()
                {
                    Id = x.Current.Id,
                    CustomerId = x.Current.CustomerId,
                    Number = x.Current.Number,
                    Type = x.Current.Type,
                    UserId = x.Current.UserId
                });
        }

        public UserKeyView Transform(DailyUseUserKey userKey)
        {
            var userKeyView = new UserKeyView();
            this.Copier.CopyProperties(userKey, userKeyView);
            return userKeyView;
        }

        public DailyUseUserKey Transform(UserKeyView view)
        {
            var userKey = new DailyUseUserKey();
            this.Copier.CopyProperties(view, userKey);
            return userKey;
        }


        public override void Add(DailyUseUserKey item)
        {
            var entity = this.UpdateEntityProperties(item);

            // An Id already in the daily-use repository means this call edits that key, so the
            // entity is updated rather than added.
            if (this.Repository.Get(entity.Id) == null)
            {
                base.Add(entity);
            }
            else
            {
                entity.Version = null;
                base.Update(entity, entity.Id);
            }
        }

        private DailyUseUserKey UpdateEntityProperties(DailyUseUserKey item)
        {
            // SingleOrDefault throws if more than one master key has the same number, type and
            // user.
            UserKey masterUserKey = _userKeyRepository.Get().SingleOrDefault(key => key.Number == item.Number && key.Type == item.Type && key.UserId == item.UserId);
            if (string.IsNullOrEmpty(item.Id))
            {
                // Reusing the master Id lets GetEntitiesViews group the daily-use key with its
                // master; a key without a master gets a fresh GUID, and a caller-supplied Id is
                // kept.
                item.Id = (masterUserKey?.Id) ?? Guid.NewGuid().ToString();
            }

            // Zero when there is no master, so any master row with that Id and a positive Version
            // would outrank this key in the merged view.
            item.LinkedEntityVersion = (masterUserKey?.Version) ?? 0;

            return item;
        }

        public OneTimeCredential CreateOneTimeAccess(string key, UserKeyType type)
        {
            OneTimeCredential oneTimeCredential = null;
            try
            {
                if (type == UserKeyType.Biometric)
                {
                    // An unavailable fingerprint library is reported as no match, not as a
                    // separate error.
                    var reader = FingerprintAdapter.GetFingerprintReaderLibrary();
                    if (!reader.IsLibraryAvailable)
                    {
                        throw new OneTimeAccessException("UserKeyNoMatchFound");
                    }

                    // ToDictionary maps template Number to UserId and throws if two biometric keys
                    // share a Number.
                    var fingerprintUserKeys = this.GetEntitiesIncludedViews(null).Where(x => x.Type == UserKeyType.Biometric).Select(x => new
                    {
                        x.UserId,
                        x.Number
                    }).ToDictionary(x => x.Number, x => x.UserId);
                    var userKeys = reader.Identify(key, fingerprintUserKeys.Keys.ToArray());

                    // Several matching templates are acceptable as long as they belong to one
                    // user: two matched fingers of the same person give a count of 1.
                    var usersCount = userKeys.Select(x => fingerprintUserKeys[x]).Distinct().Count();

                    if (usersCount > 1)
                    {
                        throw new OneTimeAccessException("FingerprintMultipleUsersIdentification");
                    }

                    if (usersCount == 1)
                    {
                        oneTimeCredential = new OneTimeCredential
                        {
                            Id = Guid.NewGuid().ToString(),
                            UserId = fingerprintUserKeys[userKeys.First()],
                            Password = Guid.NewGuid().ToString(),
                            Method = AuthenticationMethod.FingerprintReader
                        };
                    }
                    else
                    {
                        throw new OneTimeAccessException("UserKeyNoMatchFound");
                    }
                }
                else
                {
                    // Non-biometric keys need an exact match on number and type in the merged
                    // view, and the first match supplies the user.
                    var userKeyView = this.GetEntitiesIncludedViews(null)
                                      .FirstOrDefault(x => x.Number == key && x.Type == type);

                    if (userKeyView == null)
                    {
                        throw new OneTimeAccessException("UserKeyNoMatchFound");
                    }

                    // CodeReader is the default method; Cardholder and Rfid keys overwrite it with
                    // Coges and CardReader.
                    oneTimeCredential = new OneTimeCredential
                                            {
                                                Id = Guid.NewGuid().ToString(),
                                                UserId = userKeyView.UserId,
                                                Password = Guid.NewGuid().ToString(),
                                                Method = AuthenticationMethod.CodeReader
                                            };
                    if (type == UserKeyType.Cardholder)
                    {
                        oneTimeCredential.Method = AuthenticationMethod.Coges;
                    }
                    if (type == UserKeyType.Rfid)
                    {
                        oneTimeCredential.Method = AuthenticationMethod.CardReader;
                    }
                }

                _oneTimeCredentialRepository.Add(oneTimeCredential);

                return oneTimeCredential;

            }
            finally 
            {
                // Runs on success and on every thrown exception. The credential is still null when
                // an exception is thrown before it is built, which produces a failed-login event.
                // CreateLoginEvent swallows its own errors, so the outcome of this method is left
                // unchanged.
                CreateLoginEvent(oneTimeCredential, key, type);
            }
        }

        public OneTimeCredential ConsumeOneTimeAccess(string id, string password)
        {
            var credential = _oneTimeCredentialRepository.Get(id);
            // Delete only runs after the password matches, so a wrong password leaves the
            // credential usable. Once it is deleted, a second call finds nothing and gets null,
            // which makes each credential single-use.
            if (credential != null && credential.Password == password && _oneTimeCredentialRepository.Delete(id))
            {
                return credential;
            }

            return null;
        }

        public UserKeyInfo[] GetAuthenticationMethods(string deviceId, string userId)
        {
            // A null userId keeps the key types of every user.
            var currentUserKeys = this.GetEntitiesViews(deviceId)
               .Where(k => userId == null || k.UserId == userId)
               .Select(x => x.Type).ToArray();

            var userKeyInfoList = new List<UserKeyInfo>();

            UserKeyType[] types = null;
            try
            {
                // Any failure, including a fault raised through Result or by the factory, falls
                // back to an empty type list, so the method then returns an empty array.
                types = this._accessoriesIntegrationClientLazy.Value.GetLoginMethodsAsync().Result;
            }
            catch
            {
                types = Array.Empty<UserKeyType>();
            }
            foreach (var type in types)
            {
                // IsActive is true when at least one current key in the merged view has this type.
                // Example: offered types Rfid and Biometric with only an Rfid key give Rfid active
                // and Biometric inactive.
                userKeyInfoList.Add(new UserKeyInfo()
                {
                    Type = type,
                    IsActive = currentUserKeys.Contains(type)
                });
            }
            return userKeyInfoList.ToArray();
        }

        private void CreateLoginEvent(OneTimeCredential oneTimeCredential, string key, UserKeyType type)
        {
            string username = null;
            try
            {
                string userFullName = null;
                if (oneTimeCredential != null)
                {
                    // Single throws unless exactly one user has the credential's UserId; the catch
                    // below logs that like any other failure.
                    var user = _userRepository.Get().Single(x => x.Id == oneTimeCredential.UserId);
                    username = user.Name;
                    userFullName = GetFullName(user);
                }

                string accessMethod;
                // Every type other than Cardholder and Biometric, Rfid included, is logged as
                // Card/Code.
                switch (type)
                {
                    case UserKeyType.Cardholder:
                        accessMethod = "Coges key";
                        break;
                    case UserKeyType.Biometric:
                        accessMethod = "Fingerprint";
                        break;
                    default:
                        accessMethod = "Card/Code";
                        break;
                }

                var message = (oneTimeCredential == null) ? $"Login attempt failed for {accessMethod} - authentication failed" : $"User authenticated using {accessMethod}";

                using (var client = Eldatix.TorvaNia.Security.Proxy.HttpClientProxyFactory.Create())
                {
                    // The request is authorised with a bearer token for the shop floor interface
                    // API, and the DeviceId header is only added on premise.
                    var token = TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("ids_client", "shop_floor_interface_api").Result;
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

				    if (ConnectivitySettings.Instance.IsOnPremise)
				    {
					    client.DefaultRequestHeaders.Add("DeviceId", ConnectivitySettings.Instance.DeviceId);
				    }

                    // isError becomes the text True or False. Username and full name are only
                    // appended when present, so a failed attempt sends only the error flag and the
                    // message.
                    var queryString = $"isError={oneTimeCredential == null}&message={WebUtility.UrlEncode(message)}";
                    if (!String.IsNullOrWhiteSpace(username))
                    {
                        queryString += $"&username={WebUtility.UrlEncode(username)}";
                    }
                    if (!String.IsNullOrWhiteSpace(userFullName))
                    {
                        queryString += $"&userFullName={WebUtility.UrlEncode(userFullName)}";
                    }

                    // The body is empty and all data travels in the query string;
                    // EnsureSuccessStatusCode turns a non-success reply into an exception, which
                    // the catch below logs.
                    client.PostAsync($"{ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri}/StockDailyUse/Logs/CreateLoginEvent?{queryString}", null).Result
                        .EnsureSuccessStatusCode();
                }
            }
            catch (Exception e)
            {
                // Logged with the customer from the current principal and the username, which is
                // still null if the failure came before the user lookup.
                DailyUseAccessControlEventSource.Log.StoringLoginEventOnSFIFailed(
                    System.Threading.Thread.CurrentPrincipal.GetCustomerId(),
                    ConnectivitySettings.Instance.DeviceId,
                    username,
                    e.ToString());
            }
        }

        /// <summary>
        /// Get the full name from a User view
        /// </summary>
        /// <param name="user">User view from which we get the full name</param>
        /// <returns>the first name and the surname concatenated if both exist, the surname if only it exists, the login name otherwise</returns>
        private string GetFullName(UserView user)
        {
            if (!string.IsNullOrEmpty(user.UserName) && !string.IsNullOrEmpty(user.UserSurname))
            {
                return user.UserName + " " + user.UserSurname;
            }

            if (!string.IsNullOrEmpty(user.UserSurname))
            {
                return user.UserSurname;
            }
            else
            {
                // Name can itself be empty, in which case CreateLoginEvent leaves userFullName out
                // of the query string.
                return user.Name;
            }
        }
    }
}
