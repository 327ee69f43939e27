/// <summary>
/// An auto-generated class bearing version information about the assembly it is a member of.
/// </summary>
[System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.4.220.64166")]  
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
internal static class ThisAssembly
{
    /// <summary>
    /// The version, branch and commit info for the built assembly.
    /// </summary>
    internal const string AssemblyInformationalVersion = "2.5.59+b4205d2cb0";

    /// <summary>
    /// The version number for the built assembly in source code form.
    /// </summary>
    internal const string AssemblyFileVersion = "2.5.59.8372";

    /// <summary>
    /// The default namespace appropriate for files in the containing project or directory.
    /// </summary>
    internal const string RootNamespace = "Fennedor.Client";

    /// <summary>
    /// The version number for the built assembly in source code form.
    /// </summary>
    internal const string AssemblyVersion = "2.5.0.0";

    /// <summary>
    /// The name of the built assembly.
    /// </summary>
    internal const string AssemblyName = "Fennedor.Client";

    /// <summary>
    /// The title of the built assembly.
    /// </summary>
    internal const string AssemblyTitle = "Fennedor.Client";

    /// <summary>
    /// Gets a value indicating whether this build was produced on a public build server.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// Gets a value indicating whether this build is a prerelease version.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// Gets the git commit hash of source code used to build this assembly, if available.
    /// </summary>
    internal const string GitCommitId = "b4205d2cb0efcb1c24abb717ba7b82d01386082c";

    /// <summary>
    /// Gets the UTC date of the git commit used to build this assembly.
    /// </summary>
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(637867275680000000L, global::System.DateTimeKind.Utc);

    /// <summary>
    /// The configuration of the build.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";
}
