/*
 * Registers EF6 services for the System.Data.SqlClient provider. These are a migration SQL
 * generator that makes primary keys nonclustered, a per-request choice of execution strategy, and
 * an optional telemetry interceptor.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework
{
    public class EFCustomConfiguration : DbConfiguration
    {
        public EFCustomConfiguration()
        {
            // The strategy factory is evaluated when EF asks for a strategy, so the Suspend flag
            // is read at that moment rather than once at startup.
            SetMigrationSqlGenerator("System.Data.SqlClient",
                                     () => new NonClusteredPrimaryKeySqlMigrationSqlGenerator());

            // While SuspendableSqlAzureExecutionStrategy.Suspend is set (inside its own retrying run,
            // or around a user-initiated transaction), operations run once without retrying.
            SetExecutionStrategy(
                "System.Data.SqlClient", () => SuspendableSqlAzureExecutionStrategy.Suspend
                    ? (IDbExecutionStrategy)new DefaultExecutionStrategy()
                    : new SelvovelSqlAzureExecutionStrategy());

            // The Application Insights interceptor is added only when its settings report being
            // configured; otherwise EF commands run without it.
            if (ApplicationInsightsSettings.Instance.IsConfigured)
            {
                AddInterceptor(new Application.Insights.EntityFramework.ApplicationInsightsDbInterceptor());
            }
        }
    }
}
