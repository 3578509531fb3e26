/*
 * Creates and resets task-service entries for three kinds of synchronization: per-device sync,
 * matching items and policies. The non-forced variants compute the task id with
 * NumberBasedGuidGenerator, seeded by customer and device for device sync and unseeded for the
 * other two, plus the task type. ResetSynchronizeTask repeats the device-sync computation to find
 * the entry it resets. The forced variants use Guid.NewGuid, so each call adds a separate entry
 * that the reset path cannot locate. Device-sync options travel as JSON-serialized
 * SynchronizeTaskParameters in the entry's Parameter field.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Infrastructure.Generators;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Parameters;
using Eldatix.TorvaNia.Tasks.Contracts;
using RunnableTasks = Eldatix.TorvaNia.Domain.Model.Lookups.RunnableTasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    internal static class TaskServiceExtensions
    {
        public static Guid AddSynchronizeTask(this ITasksService tasksService, int customerId, string deviceId, string userName = null, DateTimeOffset? scheduledTime = null)
        {
            // Removes every "Stock.Device" occurrence and parses the rest, so "Stock.Device12"
            // gives 12; an id that does not parse, such as "Tablet-A", uses its string hash
            // instead. A null deviceId throws on Replace.
            var deviceNumber = int.TryParse(deviceId.Replace("Stock.Device", string.Empty), out var number) ? number : deviceId.GetHashCode();
            var guidGenerator = new NumberBasedGuidGenerator(customerId, deviceNumber);
            // ResetSynchronizeTask recomputes this id from the same customer, device number and
            // task type to find this entry.
            var taskId = guidGenerator.GenerateGuid((long)RunnableTasks.SynchronizeTask);
            var task = new TaskEntry
                       {
                           Id = taskId,
                           Name = RunnableTasks.SynchronizeTask.ToString(),
                           CustomerId = customerId,
                           UserName = userName ?? Thread.CurrentPrincipal.GetUserName(),
                           Parameter = JsonConvert.SerializeObject(new SynchronizeTaskParameters
                                                                   {
                                                                       DeviceId = deviceId,
                                                                       ChangesOnly = true,
                                                                       Force = false
                                                                   })
                       };
            return tasksService.CreateTask(task, scheduledTime);
        }

        /// <summary>
        /// Although userName is required, a null value still falls back to the thread principal's
        /// name. Force is always true here, while changesOnly comes from the caller.
        /// </summary>
        public static Guid AddForcedSynchronizeTask(this ITasksService tasksService, int customerId, string deviceId, string userName, bool changesOnly, DateTimeOffset scheduledTime)
        {
            var task = new TaskEntry
                       {
                           Id = Guid.NewGuid(),
                           Name = RunnableTasks.SynchronizeTask.ToString(),
                           CustomerId = customerId,
                           UserName = userName ?? Thread.CurrentPrincipal.GetUserName(),
                           Parameter = JsonConvert.SerializeObject(new SynchronizeTaskParameters
                                                                   {
                                                                       DeviceId = deviceId,
                                                                       ChangesOnly = changesOnly,
                                                                       Force = true
                                                                   })
                       };
            return tasksService.CreateTask(task, scheduledTime);
        }

        public static Guid ResetSynchronizeTask(this ITasksService tasksService, int customerId, string deviceId, string userName = null, bool? changesOnly = null, bool? force = null, DateTimeOffset? scheduledTime = null)
        {
            var deviceNumber = int.TryParse(deviceId.Replace("Stock.Device", string.Empty), out var number) ? number : deviceId.GetHashCode();
            var guidGenerator = new NumberBasedGuidGenerator(customerId, deviceNumber);
            var id = guidGenerator.GenerateGuid((long)RunnableTasks.SynchronizeTask);
            // The stored entry is read only when at least one argument is missing; if all three
            // are supplied, the reset needs no lookup.
            if (userName == null || changesOnly == null || force == null)
            {
                // Single throws InvalidOperationException when no entry, or more than one, has the
                // derived id, for example when the device was only ever scheduled through the
                // forced variant.
                var task = tasksService.Get().Single(x => x.Id == id);
                if (userName == null)
                {
                    userName = task.UserName;
                }
                // The stored JSON fills only the options the caller left null; options passed
                // explicitly win over the stored ones.
                var parameters = JsonConvert.DeserializeObject<SynchronizeTaskParameters>(task.Parameter);
                if (changesOnly == null)
                {
                    changesOnly = parameters.ChangesOnly;
                }
                if (force == null)
                {
                    force = parameters.Force;
                }
            }
            // DeviceId always comes from the argument, not from the stored parameters. The
            // fallbacks true and false match the defaults that AddSynchronizeTask writes.
            tasksService.Reset(id, scheduledTime, userName, JsonConvert.SerializeObject(new SynchronizeTaskParameters
                                                                                        {
                                                                                            DeviceId = deviceId,
                                                                                            ChangesOnly = changesOnly ?? true,
                                                                                            Force = force ?? false
                                                                                        }));
            // Returns the derived id, the same one AddSynchronizeTask produced for this customer
            // and device.
            return id;
        }

        public static Guid AddSynchronizeMatchingItemsTask(this ITasksService tasksService, bool changesOnly = false, DateTimeOffset? scheduleTime = null)
        {
            // With no seed, the id depends only on the task type, so every caller gets the same
            // matching-items id regardless of customer.
            var guidGenerator = new NumberBasedGuidGenerator();
            var taskId = guidGenerator.GenerateGuid((long)RunnableTasks.SynchronizeMatchingItems);
            return AddSynchronizeMatchingItemsTask(tasksService, taskId, changesOnly, scheduleTime);
        }

        public static Guid AddForcedSynchronizeMatchingItemsTask(this ITasksService tasksService, bool changesOnly, DateTimeOffset? scheduleTime = null)
        {
            return AddSynchronizeMatchingItemsTask(tasksService, Guid.NewGuid(), changesOnly, scheduleTime);
        }

        private static Guid AddSynchronizeMatchingItemsTask(this ITasksService tasksService, Guid id, bool changesOnly, DateTimeOffset? scheduleTime = null)
        {
            var task = new TaskEntry
                       {
                           Id = id,
                           Name = RunnableTasks.SynchronizeMatchingItems.ToString(),
                           UserName = Thread.CurrentPrincipal.GetUserName(),
                           Parameter = changesOnly ? (scheduleTime?.ToString()) : string.Empty,
                           CustomerId = 0
                       };
            return tasksService.CreateTask(task, scheduleTime);
        }

        public static Guid AddSynchronizePoliciesTask(this ITasksService tasksService, DateTimeOffset? scheduleTime = null)
        {
            // Same unseeded scheme as matching items: one policies task id shared by all callers.
            var guidGenerator = new NumberBasedGuidGenerator();
            var taskId = guidGenerator.GenerateGuid((long)RunnableTasks.SynchronizePolicies);
            return AddSynchronizePoliciesTask(tasksService, taskId, scheduleTime);
        }

        public static Guid AddForcedSynchronizePoliciesTask(this ITasksService tasksService, DateTimeOffset? scheduleTime = null)
        {
            return AddSynchronizePoliciesTask(tasksService, Guid.NewGuid(), scheduleTime);
        }

        private static Guid AddSynchronizePoliciesTask(this ITasksService tasksService, Guid id, DateTimeOffset? scheduleTime = null)
        {
            // Policies tasks carry no Parameter value and always use customer 0.
            var task = new TaskEntry
                       {
                           Id = id,
                           Name = RunnableTasks.SynchronizePolicies.ToString(),
                           UserName = Thread.CurrentPrincipal.GetUserName(),
                           CustomerId = 0
                       };
            return tasksService.CreateTask(task, scheduleTime);
        }
    }
}
