/*
 * Copies stored internal ids onto downloaded item action lists so that they match rows already in
 * the database. Downloaded lists are grouped by Id, and the stored lists with those ids are read
 * once from a context created for each execution. Each group is paired with its stored rows by
 * position after both are sorted live first and newest first. Downloaded lists beyond the number
 * of stored rows keep the InternalId they arrived with.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
    using Eldatix.TorvaNia.Synchronization.Infrastructure;
    using Eldatix.TorvaNia.Workflows.Commands;

    /// <summary>
    ///     Fix item action list parent entities.
    /// </summary>
    internal class CompleteItemActionListsCommand : RetrySuccessorHandlerCommand
    {
        private readonly Func<IDailyUseSynchronizationDbContext> _context;
        private readonly Func<IReadOnlyCollection<ItemActionList>> _lists;

        public CompleteItemActionListsCommand(
            [NotNull] Func<IDailyUseSynchronizationDbContext> context,
            [NotNull] Func<IReadOnlyCollection<ItemActionList>> lists)
        {
            _context = context;
            _lists = lists;
        }

        protected override void OnExecute()
        {
            // Grouping uses default string equality, so ids differing only in case form separate
            // groups, unlike in the ACL command.
            var downloadedLists = _lists.Invoke().ToLookup(x => x.Id);
            var listsIds = downloadedLists.Select(x => x.Key).ToHashSet(a => a);

            using (var db = _context.Invoke())
            {
                // Under 1000 ids the filter stays in the query; from 1000 on, the whole set is
                // read and filtered in memory.
                var dbLists = listsIds.Count < 1000
                                         ? db.Set<ItemActionList>().Where(l => listsIds.Contains(l.Id)).ToArray()
                                         : db.Set<ItemActionList>().AsEnumerable().Where(l => listsIds.Contains(l.Id)).ToArray();

                foreach (var downloadedList in downloadedLists)
                {
                    Token.ThrowIfCancellationRequested();

                    var downloaded = downloadedList.OrderBy(x => x.IsDeleted).ThenByDescending(x => x.LastModified).ToArray();

                    // The == comparison is exact and case-sensitive.
                    var stored = dbLists.Where(dbList => dbList.Id == downloadedList.Key)
                                       .OrderBy(x => x.IsDeleted)
                                       .ThenByDescending(x => x.LastModified)
                                       .ToArray();

                    // Cancellation is checked once per group here, not once per entry.
                    for (int i = 0; i < downloaded.Length; i++)
                    {
                        // Only InternalId is copied, because a list has no parent key to resolve.
                        if (i < stored.Length)
                        {
                            downloaded[i].InternalId = stored[i].InternalId;
                        }
                    }
                }
            }
        }
    }
}
