/*
 * Registers the task subsystem's database context, repositories and services with Autofac, each
 * one under its interface. AddScope applies a lifetime to every registration based on
 * IsPerRequest.
 */
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Tasks.Data;
using Eldatix.TorvaNia.Tasks.Data.Context;

namespace Eldatix.TorvaNia.Tasks
{
    public class TasksModule : Module
    {
        /// <summary>
        /// Must be set before the module is loaded. Every registration in Load reads it, so all of
        /// them share the same lifetime mode.
        /// </summary>
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            // When no SQL connection string is configured, the literal "TorvaNiaAdministration"
            // is passed to the context instead.
            builder.Register(x => new TasksDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaAdministration")).As<TasksDbContext>().AddScope(IsPerRequest);
            // Each repository and service is resolved through its interface, so its constructor
            // dependencies (for example, the repository that ProgressService needs) come from
            // these same registrations.
            builder.RegisterType<TasksRepository>().As<ITasksRepository>().AddScope(IsPerRequest);
            builder.RegisterType<TaskResultsRepository>().As<ITaskResultsRepository>().AddScope(IsPerRequest);
            builder.RegisterType<ProgressRepository>().As<IProgressRepository>().AddScope(IsPerRequest);
            builder.RegisterType<ScheduleRepository>().As<IScheduleRepository>().AddScope(IsPerRequest);
            builder.RegisterType<TasksService>().As<ITasksService>().AddScope(IsPerRequest);
            builder.RegisterType<TasksValidationService>().As<ITasksValidationService>().AddScope(IsPerRequest);
            builder.RegisterType<ProgressService>().As<IProgressService>().AddScope(IsPerRequest);
            builder.RegisterType<ScheduleService>().As<IScheduleService>().AddScope(IsPerRequest);
        }
    }
}
