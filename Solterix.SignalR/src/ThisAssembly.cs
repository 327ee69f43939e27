#pragma warning disable 1591

using System;

[System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.4.255.64262")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
internal static class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";

    internal const string AssemblyFileVersion = "1.0.5.25531";

    internal const string AssemblyInformationalVersion = "1.0.5+bb63b0be05";

    internal const string AssemblyName = "Solterix.SignalR";

    internal const string AssemblyTitle = "Solterix.SignalR";

    internal const string AssemblyVersion = "1.0.0.0";

    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(637879678310000000, global::System.DateTimeKind.Utc);

    internal const string GitCommitId = "bb63b0be05d363356b68868b28574086d9608f70";

    internal const bool IsPrerelease = false;

    internal const bool IsPublicRelease = true;

    internal const string RootNamespace = "Solterix.SignalR";
}
