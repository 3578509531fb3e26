/*
 * Gives downloaded item action list ACL entries the internal keys they need before they are
 * stored. Entries are grouped by Id ignoring case. The matching stored ACLs and parent lists are
 * read from one database context per execution. Within each group, downloaded and stored entries
 * are sorted the same way and paired by position: an entry with a stored partner takes over its
 * internal ids, and one without is linked to its parent list's internal id.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Synchronization.Infrastructure;
    using Eldatix.TorvaNia.Workflows.Commands;

    /// <summary>
    ///     Fix item action list acl parent entities.
    /// </summary>
    internal class CompleteItemActionListsAclCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// Factory for the database context; invoked once per execution and disposed when the reads
        /// are done.
        /// </summary>
        private readonly Func<IDbContext> _context;
        /// <summary>
        /// Supplies the downloaded ACL entries; invoked once per execution, and its entries are the
        /// ones given internal ids.
        /// </summary>
        private readonly Func<IReadOnlyCollection<ItemActionListAcl>> _aclLists;
        private readonly Func<IReadOnlyCollection<ItemActionList>> _lists;

        public CompleteItemActionListsAclCommand(
            [NotNull] Func<IDbContext> context,
            [NotNull] Func<IReadOnlyCollection<ItemActionListAcl>> aclLists,
            [NotNull] Func<IReadOnlyCollection<ItemActionList>> lists)
        {
            _context = context;
            _aclLists = aclLists;
            _lists = lists;
        }

        protected override void OnExecute()
        {
            // Ids that differ only by case, such as "ab" and "AB", fall into one group.
            var downloadedAclLists = _aclLists.Invoke().ToLookup(x => x.Id, StringComparer.OrdinalIgnoreCase);
            var listsAclsIds = downloadedAclLists.SelectMany(x => x).Select(x => x.Id).ToHashSet(x => x);
            var listsIds = downloadedAclLists.SelectMany(x => x).Select(x => x.ItemActionListId).ToHashSet(x => x);

            using (var db = _context.Invoke())
            {
                // Under 1000 ids the Contains filter stays on the set's query; from 1000 on,
                // AsEnumerable loads every row of the set and filters it in memory.
                var dbAclLists = listsAclsIds.Count < 1000
                                     ? db.Set<ItemActionListAcl>().Where(l => listsAclsIds.Contains(l.Id)).ToArray()
                                     : db.Set<ItemActionListAcl>().AsEnumerable().Where(l => listsAclsIds.Contains(l.Id)).ToArray();

                var dbLists = listsIds.Count < 1000
                                      ? db.Set<ItemActionList>().Where(l => listsIds.Contains(l.Id)).ToArray()
                                      : db.Set<ItemActionList>().AsEnumerable().Where(l => listsIds.Contains(l.Id)).ToArray();

                foreach (var downloadedActions in downloadedAclLists)
                {
                    Token.ThrowIfCancellationRequested();

                    // False sorts before true, so live entries come first and the newest comes
                    // first within each state; stored uses the same order so index i pairs like
                    // with like.
                    var downloaded = downloadedActions.OrderBy(x => x.IsDeleted).ThenByDescending(x => x.LastModified).ToArray();

                    var stored = dbAclLists.Where(dbAction => string.Equals(dbAction.Id, downloadedActions.Key, StringComparison.OrdinalIgnoreCase))
                                        .OrderBy(x => x.IsDeleted)
                                        .ThenByDescending(x => x.LastModified)
                                        .ToArray();

                    for (int i = 0; i < downloaded.Length; i++)
                    {
                        Token.ThrowIfCancellationRequested();

                        // Example: three downloaded and two stored entries share an Id, so indexes
                        // 0 and 1 copy the stored keys and index 2 falls to the parent lookup.
                        if (i < stored.Length)
                        {
                            downloaded[i].InternalId = stored[i].InternalId;
                            downloaded[i].InternalItemActionListId = stored[i].InternalItemActionListId;
                        }
                        else
                        {
                            // A deleted parent is used only when no live list with that id was
                            // loaded.
                            var parent = dbLists.Where(x => string.Equals(x.Id, downloaded[i].ItemActionListId, StringComparison.OrdinalIgnoreCase))
                                            .OrderBy(x => x.IsDeleted)
                                            .FirstOrDefault();

                            if (parent != null)
                            {
                                downloaded[i].InternalItemActionListId = parent.InternalId;
                            }
                            else
                            {
                                // One unresolved parent aborts the whole command, and entries
                                // handled before it keep their new values.
                                throw new InvalidOperationException($"Unable to find item action list of id {downloaded[i].ItemActionListId} for ItemActionListAcl {downloaded[i]}.");
                            }
                        }
                    }
                }
            }
        }
    }
}
