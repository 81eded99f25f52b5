using System;
using System.Reflection;

/// <summary>
/// Provides programmatic access to assembly metadata generated from version.json.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.4.216.537")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// The version number for this assembly.
    /// </summary>
    internal const string AssemblyVersion = "1.0.0.0";

    /// <summary>
    /// The file version for this assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "1.0.585.52043";

    /// <summary>
    /// The informational version for this assembly.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.0.585+4bcb8bd03e";

    /// <summary>
    /// The title of this assembly.
    /// </summary>
    internal const string AssemblyTitle = "WebWrapper";

    /// <summary>
    /// Whether this assembly is produced from a public, official build.
    /// </summary>
    internal const bool IsPublicRelease = false;

    /// <summary>
    /// Whether this assembly is a prerelease build.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// The configuration of the build that produced this assembly.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The HEAD commit of the git repository from which this assembly was built.
    /// </summary>
    internal const string GitCommitId = "4bcb8bd03e988c3f4e29283b6546fd4525a2ea75";

    /// <summary>
    /// The commit date of the HEAD commit.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(638136850270000000L, DateTimeKind.Utc);

    /// <summary>
    /// The name of the assembly.
    /// </summary>
    internal const string AssemblyName = "WebWrapper";

    /// <summary>
    /// The root namespace of all types in this assembly.
    /// </summary>
    internal const string RootNamespace = "WebWrapper";
}
