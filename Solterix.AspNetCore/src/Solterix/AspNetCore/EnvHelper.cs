/*
 * Reports the hosting environment by reading ASPNETCORE_ENVIRONMENT on every call and comparing it
 * with fixed names.
 */
namespace Solterix.AspNetCore;

public static class EnvHelper
{
    public static bool IsDevelopment()
    {
        return IsEnvironment("Development");
    }

    public static bool IsStaging()
    {
        return IsEnvironment("Staging");
    }

    public static bool IsQA()
    {
        return IsEnvironment("QA");
    }

    public static bool IsProduction()
    {
        return IsEnvironment("Production");
    }

    public static bool IsEnvironment(string env)
    {
        // The comparison is ordinal and case-sensitive, so "development" does not match
        // "Development", and an unset variable (null) matches none of the named checks.
        return env == GetEnvironment();
    }

    public static string? GetEnvironment()
    {
        return Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
    }
}
