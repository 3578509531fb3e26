/*
 * Turns Microsoft.Extensions.Logging calls into entries on the provider's shared StorageQueue,
 * which the provider's background task later writes to table storage. Each logger holds only its
 * category name, and that name becomes the event source of every entry it enqueues.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.Tracing;
using System.Text;

namespace Eldatix.TorvaNia.Logging;

public class AzureTableLogger : ILogger
{
    private readonly AzureTableLoggerProvider _provider;
    private readonly string _categoryName;

    internal AzureTableLogger(AzureTableLoggerProvider provider, string categoryName)
    {
        _provider = provider;
        _categoryName = categoryName;
    }

    public IDisposable BeginScope<TState>(TState state)
    {
        return null;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    /// <summary>
    /// The call is dropped if the level is None, if the provider has no connection string, or if
    /// the formatted text is empty and there is no exception. Otherwise the exception's ToString is
    /// appended on its own line after the message.
    /// </summary>
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        if (logLevel == LogLevel.None)
        {
            return;
        }

        if (!_provider.IsEnabled)
        {
            return;
        }

        var message = formatter(state, exception);

        if (string.IsNullOrEmpty(message) && exception == null)
        {
            return;
        }

        if (exception == null)
            _provider.Queue.Enqueue(ToTracingEventLevel(logLevel), message, _categoryName);
        else
            _provider.Queue.Enqueue(ToTracingEventLevel(logLevel), new StringBuilder().AppendLine(message).AppendLine(exception.ToString()).ToString(), _categoryName);
    }


    /// <summary>
    /// Trace, Debug and any other level not listed fall through to Verbose.
    /// </summary>
    private EventLevel ToTracingEventLevel(LogLevel level)
    {
        switch (level)
        {
            case LogLevel.Critical:
                return EventLevel.Critical;
            case LogLevel.Error:
                return EventLevel.Error;
            case LogLevel.Warning:
                return EventLevel.Warning;
            case LogLevel.Information:
                return EventLevel.Informational;
            default:
                return EventLevel.Verbose;
        }
    }

}
