/*
 * Provides static process helpers: the application name and file version derived from the first
 * command-line argument, resolving paths against the binary directory, changing the working
 * directory, and writing a PID file configured under App:PidFile. Version and AppName recompute
 * their values on every read.
 */
using System.Diagnostics;
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Solterix.Logging;

namespace Solterix.NetCore;

public class AppService
{
    private static readonly ILogger _log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

    public static string BinPath => AppContext.BaseDirectory;
    public static string Version => GetVersion();
    public static string AppName => GetAppName();
        
    private static string GetAppName()
    {
        // Example: "/app/MyService.dll" gives "MyService"; the directory is removed first, then
        // the extension.
        return Path.GetFileNameWithoutExtension(Path.GetFileName(Environment.GetCommandLineArgs()[0]));
    }

    private static string GetVersion()
    {
        // If the first argument is rooted, Path.Combine returns it unchanged; a relative one is
        // taken against the binary directory.
        var versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(AppContext.BaseDirectory,
            Environment.GetCommandLineArgs()[0]));
        return versionInfo.FileVersion == null ? "unknown version" : versionInfo.FileVersion;
    }
        
    public static string ResolveAbsolutePath(string physicalPath)
    {
        if(Path.IsPathRooted(physicalPath))
            return physicalPath;

        // Example: "wwwroot" with BinPath "/app/" becomes "/app/wwwroot".
        return Path.Combine(BinPath, physicalPath);
    }

    public static void ChangeWorkingDirectory(string path)
    {
        Directory.SetCurrentDirectory(path);
        _log.LogInformation("Working directory: {WorkingDirectory}", Directory.GetCurrentDirectory());
    }

    public static void WritePidFile(IConfiguration configuration)
    {
        var pidFile = configuration.GetValue<string>("App:PidFile");
        if(string.IsNullOrEmpty(pidFile))
            return;
            
        var dir = Path.GetDirectoryName(pidFile);

        // The directory is not created; if it does not exist, the PID file is silently skipped. A bare
        // file name goes to the working directory.
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) return;
        
        var id = Process.GetCurrentProcess().Id.ToString();
        // Overwrites any existing file with the process id followed by a newline.
        File.WriteAllText(pidFile, id + Environment.NewLine);
        _log.LogDebug("PID file created: {FileName}", pidFile);
    }
}
