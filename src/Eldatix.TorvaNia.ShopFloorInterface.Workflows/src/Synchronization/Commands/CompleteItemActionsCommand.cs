/*
 * Matches downloaded item actions to stored actions with the same Id and copies the stored
 * internal keys onto the downloaded objects. OnExecute groups the downloaded actions by Id, loads
 * the matching stored actions and lists through one context, and then pairs each group with its
 * stored rows by position after sorting both sides the same way. Nothing is written back to the
 * context; the results exist only on the downloaded instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class CompleteItemActionsCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// Called once per execution. The context factory is also called once per execution, and
        /// OnExecute disposes that context when it is done.
        /// </summary>
        private readonly Func<IReadOnlyCollection<ItemAction>> _actions;
        private readonly Func<IDailyUseSynchronizationDbContext> _context;

        public CompleteItemActionsCommand(Func<IDailyUseSynchronizationDbContext> context,
            Func<IReadOnlyCollection<ItemAction>> actions)
        {
            _context = context;
            _actions = actions;
        }

        protected override void OnExecute()
        {
            // Several downloaded records can share one Id, so each lookup group holds every copy
            // of one action.
            var completedActionLists = _actions().ToLookup(x => x.Id);
            var actionsIds = completedActionLists.Select(x => x.Key).ToHashSet(x => x);
            var listsIds = completedActionLists.SelectMany(x => x).Select(x => x.ItemActionListId).ToHashSet(x => x);

            using (var context = _context())
            {
                // With fewer than 1000 ids, the Contains filter runs inside the query. With 1000
                // or more, the whole set is enumerated and filtered in memory.
                var colletedActionLists = listsIds.Count < 1000
                    ? context.Set<ItemActionList>().Where(l => listsIds.Contains(l.Id)).ToArray()
                    : context.Set<ItemActionList>().AsEnumerable()
                        .Where(l => listsIds.Contains(l.Id))
                        .ToArray();


                var colletedActions = actionsIds.Count < 1000
                    ? context.Set<ItemAction>().Where(a => actionsIds.Contains(a.Id)).ToArray()
                    : context.Set<ItemAction>().AsEnumerable()
                        .Where(a => actionsIds.Contains(a.Id))
                        .ToArray();

                foreach (var collection in completedActionLists)
                {
                    Token.ThrowIfCancellationRequested();
                    // Both sides sort non-deleted rows first, then newest first, so the i-th
                    // downloaded copy pairs with the i-th stored row of the same rank.
                    var downloaded = collection.OrderBy(x => x.IsDeleted).ThenByDescending(x => x.LastModified).ToArray();
                    var stored = colletedActions
                        .Where(dbAction => dbAction.Id == collection.Key)
                        .OrderBy(x => x.IsDeleted).ThenByDescending(x => x.LastModified)
                        .ToArray();
                    for (var i = 0; i < downloaded.Length; i++)
                    {
                        Token.ThrowIfCancellationRequested();
                        // Example: with three downloaded copies and two stored rows, the first two
                        // copies take stored keys and the third falls to the else branch.
                        if (i < stored.Length)
                        {
                            downloaded[i].InternalId = stored[i].InternalId;
                            downloaded[i].ItemActionListInternalId = stored[i].ItemActionListInternalId;
                        }
                        else
                        {
                            // No stored row is left here, so InternalId stays unchanged and only
                            // the list key is set. A non-deleted list is preferred because false
                            // sorts before true, and a missing list aborts the whole run.
                            var list = colletedActionLists
                                .Where(x => x.Id == downloaded[i].ItemActionListId)
                                .OrderBy(x => x.IsDeleted)
                                .FirstOrDefault();
                            if (list != null)
                                downloaded[i].ItemActionListInternalId = list.InternalId;
                            else
                                throw new InvalidOperationException("Unable to find item action list of id " + downloaded[i].ItemActionListId);
                        }
                    }
                }
            }
        }
    }
}
