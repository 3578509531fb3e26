/*
 * Entity Framework 6 command interceptor that times each SQL command as an Application Insights
 * dependency. Each Executing hook starts an operation and stores its holder in the interception
 * context under the "operation" key. The matching Executed hook reads it back from that same
 * context, attaches parameters and outcome, and stops it. StopOperation does nothing when no
 * holder is found, so a command that started while TrackSqlCommands was off is never reported,
 * even if the setting changes before it finishes.
 */
namespace Eldatix.TorvaNia.Application.Insights.EntityFramework;

using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System;
using System.Linq;
using Eldatix.TorvaNia.Configuration;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System.Data.SqlClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure.Interception;

public sealed class ApplicationInsightsDbInterceptor : IDbCommandInterceptor
{
    private readonly TelemetryClient _telemetryClient;

    public ApplicationInsightsDbInterceptor()
    {
        _telemetryClient = TelemetryClientPool.GetOrAdd();
    }
    
    /// <summary>
    /// CallerMemberName supplies the hook's name, so a reader call is named like "ReaderExecuting
    /// (Container1, Container2)"; with no object contexts the parentheses are empty.
    /// </summary>
    private void StartOperation<T>(DbCommand command, DbCommandInterceptionContext<T> interceptionContext, [CallerMemberName] string method = null)
    {
        if (!ApplicationInsightsSettings.Instance.TrackSqlCommands) return;

        var contextName = string.Join(", ", interceptionContext.ObjectContexts.Select(x => x.DefaultContainerName));

        var dependencyTelemetry =
            new DependencyTelemetry
            {
                Name = $"{method} ({contextName})",
                Type = "SQL",
                Data = command.CommandText
            };

        dependencyTelemetry.Properties.Add("x-selvovel-telemetry_type", "sql-command");

        if (Activity.Current != null)
        {
            dependencyTelemetry.Context.Operation.ParentId = Activity.Current.SpanId.ToString();
        }

        var operation = _telemetryClient.StartOperation(dependencyTelemetry);

        // The user state is the only link between the two hooks; the key must match the one read
        // in StopOperation.
        interceptionContext.SetUserState("operation", operation);
    }
    
    private void StopOperation<T>(DbCommand command, DbCommandInterceptionContext<T> interceptionContext)
    {
        var operation = interceptionContext.FindUserState("operation") as IOperationHolder<DependencyTelemetry>;

        if (operation == null) return;

        if (command.Parameters != null)
        {
            var index = 0;
            foreach (DbParameter dbParameter in command.Parameters)
            {
                // Each parameter becomes, for example, "@id=5"; it is stored as a property and
                // also appended to Data as the SQL comment line "-- @id=5" under the command text.
                var logEntry = $"{dbParameter.ParameterName}={dbParameter.Value}";

                // The index keeps property keys unique, e.g. x-selvovel-sql-parameter_0, _1.
                operation.Telemetry.Properties.Add($"{"x-selvovel-sql-parameter"}_{index++}", logEntry);
                operation.Telemetry.Data += Environment.NewLine + $"-- {logEntry}";
            }
        }

        if (interceptionContext.Exception != null)
        {
            operation.Telemetry.Success = false;
            // Only SqlException supplies a result code, its error number; other failures leave
            // ResultCode unset.
            if (interceptionContext.Exception is SqlException sqlException)
            {
                operation.Telemetry.ResultCode = sqlException.Number.ToString();
            }

            // Failures are also sent as separate exception telemetry through the same client.
            _telemetryClient.TrackException(interceptionContext.Exception);
        }
        else
        {
            operation.Telemetry.Success = true;
        }

        _telemetryClient.StopOperation(operation);
    }

    public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
    {
        StopOperation(command, interceptionContext);
    }

    public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
    {
        StartOperation(command, interceptionContext);
    }

    public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
    {
        StopOperation(command, interceptionContext);
    }

    public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
    {
        StartOperation(command, interceptionContext);
    }

    public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
    {
        StopOperation(command, interceptionContext);
    }

    public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
    {
        StartOperation(command, interceptionContext);
    }
}
