/*
 * Adapts Microsoft.Extensions.Logging to the ILog interface so framework code can write into it.
 * The provider creates one logger per category, and every logger shares the same ILog and minimum
 * level. Each message is filtered by level, formatted, prefixed with its category, and passed to
 * the ILog method that matches its level. Scopes are accepted but have no effect.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Scada.Log;

/// <summary>
/// Provider of loggers based on ILog
/// </summary>
public sealed class ScadaLoggerProvider : ILoggerProvider
{
    /// <summary>
    /// Reference to the core logger
    /// </summary>
    private readonly ILog _log;

    /// <summary>
    /// Minimum level for logged messages
    /// </summary>
    private readonly LogLevel _minLevel;

    /// <summary>
    /// A null log throws at once. Without a minLevel argument, Trace and Debug messages are
    /// dropped.
    /// </summary>
    public ScadaLoggerProvider(ILog log, LogLevel minLevel = LogLevel.Information)
    {
        _log = log ?? throw new ArgumentNullException(nameof(log));
        _minLevel= minLevel;
    }

    public ILogger CreateLogger(string categoryName)
    {
        // Every call returns a new logger. Because they all write to the same ILog, messages from
        // all categories end up in one log.
        return new ScadaLogger(_log, categoryName, _minLevel);
    }

    /// <summary>
    /// Nothing is released, and the ILog passed in is left alone.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Logger instance backed by ScadaCommon ILog
    /// </summary>
    private sealed class ScadaLogger : ILogger
    {
        private readonly ILog _log;
        private readonly string _category;
        private readonly LogLevel _minLevel;

        public ScadaLogger(ILog log, string category, LogLevel minLevel)
        {
            _log = log;
            _category = category;
            _minLevel = minLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes not supported
            return NullScope.Instance;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // This relies on the LogLevel enum order. With minLevel Information, Debug is rejected
            // and Warning passes.
            return logLevel >= _minLevel;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;

            string message;
            if (formatter is not null)
            {
                message = formatter(state, exception);
            }
            else
            {
                // Without a formatter, the message is the state's ToString, or null when the state
                // is null.
                message = state?.ToString();
            }

            // if category is good, add prefix
            if (!string.IsNullOrEmpty(_category))
            {
                // For example, category "Comm" and message "started" produce "[Comm] started".
                message = $"[{_category}] {message}";
            }

            // A level that passes the filter but has no case here, such as None, writes nothing.
            switch (logLevel)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                    // Map Trace/Debug to 'Debug' in ILog
                    if (exception is not null)
                    {
                        _log.Debug(message, exception);
                    }
                    else
                    {
                        _log.Debug(message);
                    }

                    break;

                case LogLevel.Information:
                    if (exception is not null)
                    {
                        // ILog doesn't provide Info(exception); include exception text
                        _log.WriteInfo($"{message} | {exception}");
                    }
                    else
                    {
                        _log.WriteInfo(message);
                    }

                    break;

                case LogLevel.Warning:
                    if (exception is not null)
                    {
                        // As for Information, the exception's text is appended to the message.
                        _log.WriteWarning($"{message} | {exception}");
                    }
                    else
                    {
                        _log.WriteWarning(message);
                    }

                    break;

                case LogLevel.Error:
                // Error and Critical are not told apart; both go to WriteError.
                case LogLevel.Critical:
                    if (exception is not null)
                    {
                        _log.WriteError(exception, message);
                    }
                    else
                    {
                        _log.WriteError(message);
                    }

                    break;
            }
        }

        /// <summary>
        /// No-op scope implementation
        /// </summary>
        private sealed class NullScope : IDisposable
        {
            public static readonly NullScope Instance = new NullScope();

            public void Dispose()
            {
            }
        }
    }
}
