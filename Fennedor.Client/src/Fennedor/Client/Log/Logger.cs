using Microsoft.Extensions.Logging;
using Serilog;

namespace Fennedor.Client.Log
{
    /// <summary>
    /// Logger factory of the FENNEDOR client; it writes to the process-wide Serilog logger.
    /// </summary>
    public static class Logger
    {
        public static ILoggerFactory Factory { get; } = new LoggerFactory().AddSerilog();
    }
}
