/*
 * Synchronizes received user records into the local user table while keeping login-lock and
 * password-change state that is newer locally. OnExecute reads the stored version, timestamp, lock
 * and password columns of the relevant users into a dictionary keyed by InternalId, then passes
 * deleted users and then the remaining users to AddOrUpdateUsers in the same context. That method
 * adds unknown users, updates changed ones and skips the rest, saving once per call and counting
 * each outcome through ref parameters. The counts are logged only when both passes succeed;
 * cancellation escapes the catch blocks and other errors are just logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class StoreUsersToDatabaseCommand : StoreEntitiesToDatabaseCommand<UserView>
    {
        public StoreUsersToDatabaseCommand(
            Func<IDbContext> dbContext,
            Func<IEnumerable<UserView>> entitiesProvider,
            ILoggingContext logContext,
            int customerId,
            string deviceId) :
            base(dbContext, entitiesProvider, logContext, customerId, deviceId, UpdateStrategy.Changed)
        {
        }

        protected override void OnExecute()
        {
            // A null provider result becomes an empty array, and the method then does nothing.
            var receivedModules = EntitiesProvider()?.ToArray() ?? new UserView[0];

            if (receivedModules.Length > 0)
            {
                try
                {
                    var added = 0;
                    var updated = 0;
                    var skipped = 0;

                    using (var dbContext = _dbContext())
                    {
                        dbContext.Configuration.AutoDetectChangesEnabled = false;
                        dbContext.Configuration.ValidateOnSaveEnabled = false;
                        dbContext.Configuration.ProxyCreationEnabled = false;
                        dbContext.Configuration.LazyLoadingEnabled = false;

                        // Validate that thread has NOT been cancelled
                        Token.ThrowIfCancellationRequested();

                        var query = dbContext.Set<UserView>()
                            .Select(x => new { x.InternalId, x.Version, x.LastModified, x.IsDeleted, x.LastLoginAttempt, x.InvalidLoginAttempts, x.IsLocked, x.LockedUntil, x.LastPasswordChangedOn, x.ResetPasswordDuringNextLogin, x.Password });

                        // Below ContainsQueryLimit the read is narrowed to the received ids; with
                        // more users every stored user is read instead.
                        if (receivedModules.Length < ContainsQueryLimit)
                        {
                            var ids = new HashSet<int>(receivedModules.Select(x => x.InternalId));
                            query = query.Where(x => ids.Contains(x.InternalId));
                        }

                        // The columns are fetched into anonymous objects and turned into UserView
                        // only after ToList, so the context does not track these cache entries
                        // when received users are later added or attached.
                        var cache = query
                            .ToList()
                            .ToDictionary(x => x.InternalId, x => new UserView
                            {
                                InternalId = x.InternalId,
                                Version = x.Version,
                                LastModified = x.LastModified,
                                IsDeleted = x.IsDeleted,
                                LastLoginAttempt = x.LastLoginAttempt,
                                InvalidLoginAttempts = x.InvalidLoginAttempts,
                                IsLocked = x.IsLocked,
                                LockedUntil = x.LockedUntil,
                                LastPasswordChangedOn = x.LastPasswordChangedOn,
                                ResetPasswordDuringNextLogin = x.ResetPasswordDuringNextLogin,
                                Password = x.Password
                            });

                        // Deleted users are handled before live ones; each call saves on its own,
                        // so the deleted ones are stored even if the second pass fails.
                        AddOrUpdateUsers(dbContext, cache, receivedModules.Where(x => x.IsDeleted), ref added, ref updated, ref skipped);
                        AddOrUpdateUsers(dbContext, cache, receivedModules.Where(x => !x.IsDeleted), ref added, ref updated, ref skipped);
                    }

                    _logContext.LogEntitySynchronizationResult(_customerId, _deviceId, nameof(UserView), added, updated, skipped);
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException e)
                {
                    _logContext.LogFailureEvent(e.GetMessage());
                }
                catch (Exception e) when (!e.IsOperationCanceledException())
                {
                    _logContext.LogFailureEvent(e);
                }
            }
        }

        private void AddOrUpdateUsers(IDbContext dbContext, Dictionary<int, UserView> cache, IEnumerable<UserView> dataArray, ref int added, ref int updated, ref int skipped)
        {
            foreach (var receivedmodule in dataArray)
            {
                // Validate that thread has NOT been cancelled
                Token.ThrowIfCancellationRequested();
                
                // Invalidation is announced only on a transition: the user is deleted now and was
                // either unknown locally or not yet marked deleted, so repeated syncs of a deleted
                // user send nothing.
                if (receivedmodule.IsDeleted && (!cache.ContainsKey(receivedmodule.InternalId) || !cache[receivedmodule.InternalId].IsDeleted))
                {
                    DailyUseNotificationClient.Instance.NotifyUserInvalidated(receivedmodule.Name);
                }

                if (!cache.ContainsKey(receivedmodule.InternalId))
                {
                    dbContext.Set<UserView>().Add(receivedmodule);
                    added++;
                }
                else if (receivedmodule.Version != cache[receivedmodule.InternalId].Version || receivedmodule.LastModified.CompareDownToSeconds(cache[receivedmodule.InternalId].LastModified) != 0)
                {
                    var dailyUseUser = cache[receivedmodule.InternalId];

                    // The local values are copied into the received entity before it is attached,
                    // so where they apply they win over what was sent.
                    PreserveDailyUseRetryPolicy(receivedmodule, dailyUseUser);
                    PreserveDailyUsePasswordChange(receivedmodule, dailyUseUser);

                    dbContext.AttachEntryCurrentValuesSetValues(receivedmodule, dailyUseUser.Version);
                    updated++;
                }
                else
                {
                    skipped++;
                }
            }

            dbContext.SaveChanges();
        }

        private static void PreserveDailyUseRetryPolicy(UserView apEntity, UserView dailyUseEntity)
        {
            // The lifted comparison is false when the received value is null, so local state is
            // kept if the received attempt is missing or older. Example: local 10:05 and received
            // 10:00 copies the four local fields; received 10:05 keeps its own.
            if (dailyUseEntity.LastLoginAttempt != null && !(apEntity.LastLoginAttempt >= dailyUseEntity.LastLoginAttempt))
            {
                apEntity.LastLoginAttempt = dailyUseEntity.LastLoginAttempt;
                apEntity.InvalidLoginAttempts = dailyUseEntity.InvalidLoginAttempts;
                apEntity.IsLocked = dailyUseEntity.IsLocked;
                apEntity.LockedUntil = dailyUseEntity.LockedUntil;
            }
        }

        private static void PreserveDailyUsePasswordChange(UserView apEntity, UserView dailyUseEntity)
        {
            // Same rule as the retry policy: with a local change at 10:05 and a received change at
            // 10:00 or none, the local password, reset flag and change time are kept.
            if (dailyUseEntity.LastPasswordChangedOn != null && !(apEntity.LastPasswordChangedOn >= dailyUseEntity.LastPasswordChangedOn))
            {
                apEntity.LastPasswordChangedOn = dailyUseEntity.LastPasswordChangedOn;
                apEntity.ResetPasswordDuringNextLogin = dailyUseEntity.ResetPasswordDuringNextLogin;
                apEntity.Password = dailyUseEntity.Password;
            }
        }
    }
}
