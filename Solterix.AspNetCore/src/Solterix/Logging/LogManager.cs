using Microsoft.Extensions.Logging;

namespace Solterix.Logging;

/// <summary>
/// Process-wide logger factory. Loggers made before a provider is added (such as Serilog through
/// AddSerilog) write to it as soon as it is added.
/// </summary>
public static class LogManager
{
    public static ILoggerFactory Factory { get; } = new LoggerFactory(
        Array.Empty<ILoggerProvider>(), new LoggerFilterOptions { MinLevel = LogLevel.Trace });

    public static ILogger GetLogger(Type type)
    {
        return Factory.CreateLogger(type);
    }
}
