using System;
using System.Linq;
using Autofac;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Tasks;
using Eldatix.TorvaNia.Tasks.Contracts;
using Xunit;
using TaskStatus = Eldatix.TorvaNia.Tasks.Contracts.TaskStatus;

namespace TorvaNia.Services.Tests
{
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets fresh repositories and a fresh
    /// container.
    /// </summary>
    public class TasksTests
    {
        /// <summary>
        /// The repositories are kept as fields so tests can read their contents directly, as with
        /// _schedules.Items.
        /// </summary>
        private readonly InMemoryTasksRepository _tasks = new InMemoryTasksRepository();
        private readonly InMemoryScheduleRepository _schedules = new InMemoryScheduleRepository();

        // The container as the settings and access-control container builders join it (TasksModule),
        // with the SQL Server repositories of 019 replaced by in-memory ones.
        private IContainer Build()
        {
            var builder = new ContainerBuilder();
            // The tests resolve from a plain lifetime scope, so the module is built with
            // IsPerRequest off.
            builder.RegisterModule(new TasksModule { IsPerRequest = false });
            // These are registered after the module, and Autofac's last registration wins, so they
            // replace the module's own repositories.
            builder.RegisterInstance(_tasks).As<ITasksRepository>();
            builder.RegisterInstance(new InMemoryTaskResultsRepository()).As<ITaskResultsRepository>();
            builder.RegisterInstance(new InMemoryProgressRepository()).As<IProgressRepository>();
            builder.RegisterInstance(_schedules).As<IScheduleRepository>();
            return builder.Build();
        }

        [Fact]
        public void Task_is_queued_taken_run_and_completed()
        {
            using (var container = Build())
            using (var scope = container.BeginLifetimeScope())
            using (new Principal(7))
            {
                var tasks = scope.Resolve<ITasksService>();
                var name = RunnableTasks.CheckScheduledReports.ToString();
                // Created one second in the past, so it is due. The "later" task is an hour ahead
                // and must not be taken.
                var id = tasks.CreateTask(name, "p", "tester", 7, DateTimeOffset.UtcNow.AddSeconds(-1));
                tasks.CreateTask(name, "later", "tester", 7, DateTimeOffset.UtcNow.AddHours(1));

                var batch = tasks.GetTasksForExecution(new[] { name }, 10, new int[0]);
                Assert.Equal(id, Assert.Single(batch).Id);
                var laterId = tasks.Get().Single(x => x.Parameter == "later").Id;
                // EnsureTask returns the existing task's id for the same name, parameter, creator
                // and customer instead of adding a duplicate.
                Assert.Equal(laterId, tasks.EnsureTask(name, "later", "tester", 7));

                Assert.NotNull(tasks.SetRunning(id));
                // A running task matches only the same name and customer, so customer 8 reports
                // false.
                Assert.True(tasks.IsOfTypeRunningOrReady(new TaskEntry { Name = name, CustomerId = 7 }, new string[0], new Guid[0], false));
                Assert.False(tasks.IsOfTypeRunningOrReady(new TaskEntry { Name = name, CustomerId = 8 }, new string[0], new Guid[0], false));

                var completed = tasks.SetCompleted(id, "ok");
                Assert.Equal(TaskStatus.Successful, tasks.State(id).TaskStatus);
                // GetLastCompleted returns the entry that SetCompleted produced.
                Assert.Equal(completed, tasks.GetLastCompleted(name));

                Assert.True(tasks.Delete(tasks.Get().Single(x => x.Id == id)));
                // After deletion State returns null rather than throwing.
                Assert.Null(tasks.State(id));
            }
        }

        [Fact]
        public void Cancelled_task_does_not_start_and_reset_requeues_it()
        {
            using (var container = Build())
            using (var scope = container.BeginLifetimeScope())
            using (new Principal(7))
            {
                var tasks = scope.Resolve<ITasksService>();
                var id = tasks.CreateTask("DeleteVendor", null, "tester", 7);
                tasks.Cancel(id);
                // SetRunning returns null for a cancelled task instead of starting it.
                Assert.Null(tasks.SetRunning(id));

                var at = DateTimeOffset.UtcNow.AddMinutes(5);
                // Reset returns the task to New, and the new time and parameter replace Created
                // and Parameter.
                tasks.Reset(id, at, parameter: "again");
                var entry = tasks.Get().Single(x => x.Id == id);
                Assert.Equal(TaskStatus.New, entry.Status);
                Assert.Equal(at, entry.Created);
                Assert.Equal("again", entry.Parameter);
            }
        }

        [Fact]
        public void Schedule_next_run_follows_cron_start_end_and_the_customer_time_zone()
        {
            using (var container = Build())
            using (var scope = container.BeginLifetimeScope())
            using (new Principal(7))
            {
                var schedules = scope.Resolve<IScheduleService>();
                // 08:00 UTC on 10 March is after that day's 06:00 run, so the next run is 06:00 on
                // 11 March.
                var from = new DateTimeOffset(2026, 3, 10, 8, 0, 0, TimeSpan.Zero);

                // Quartz-style fields (second, minute, hour, day, month, weekday): daily at
                // 06:00:00.
                schedules.Schedule(RunnableTasks.CheckScheduledReports, 7, "0 0 6 * * ?");
                var schedule = _schedules.Items.Single();
                schedules.Recalculate(schedule, from, TimeZoneInfo.Utc);
                Assert.Equal(new DateTimeOffset(2026, 3, 11, 6, 0, 0, TimeSpan.Zero), schedule.NextRun);

                // A start date in the future counts from the start date (inclusive).
                schedule.StartDate = new DateTimeOffset(2026, 4, 1, 6, 0, 0, TimeSpan.Zero);
                schedules.Recalculate(schedule, from, TimeZoneInfo.Utc);
                // The start date falls on a 06:00 run, so it is taken itself.
                Assert.Equal(schedule.StartDate, schedule.NextRun);

                // Past the end date, or the never-run expression, parks the schedule.
                schedule.StartDate = null;
                // The end date is 09:00, before the next 06:00 run, so no run is left.
                schedule.EndDate = from.AddHours(1);
                schedules.Recalculate(schedule, from, TimeZoneInfo.Utc);
                Assert.Equal(DateTimeOffset.MaxValue, schedule.NextRun);
                schedule.EndDate = null;
                // 31 February never occurs.
                schedule.CronExpression = "0 0 0 31 2 ?";
                schedules.Recalculate(schedule, from, TimeZoneInfo.Utc);
                Assert.Equal(DateTimeOffset.MaxValue, schedule.NextRun);

                // A changed customer time zone recalculates the 06:00 run in that zone (UTC+2 -> 04:00 UTC).
                schedule.CronExpression = "0 0 6 * * ?";
                // NextRun is set back to from, so the assertions below show the value that Update
                // computed.
                schedule.NextRun = from;
                var group = new SettingGroup { Id = GeneralSettings.SettingGroupId };
                var changed = new[] { new SettingValue { Id = "TimeZoneInfo", SettingGroupId = group.Id, Value = "Plus2" } };
                group.SettingValues = changed.ToList();
                // The changed TimeZoneInfo value makes Update recalculate the schedule in the new
                // zone.
                schedules.Update(group, changed);
                // 06:00 at +02:00 is 04:00 UTC, and the result keeps the +02:00 offset.
                Assert.Equal(4, schedule.NextRun.Value.UtcDateTime.Hour);
                Assert.Equal(TimeSpan.FromHours(2), schedule.NextRun.Value.Offset);
            }
        }
    }
}
