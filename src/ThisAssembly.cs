using System;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.3.37.35081")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyVersion = "1.4.2.46098";
    internal const string AssemblyFileVersion = "1.4.2.46098";
    internal const string AssemblyInformationalVersion = "1.4.2+12b4e31d1e";
    internal const string AssemblyName = "Ixdalin.Security.SmartSec.KeyHandling";
    internal const string AssemblyTitle = "Ixdalin.Security.SmartSec.KeyHandling";
    internal const string AssemblyConfiguration = "Release";
    internal const string GitCommitId = "12b4e31d1eb368580b6e845502d1f53d46dc240c";
    internal const bool IsPublicRelease = true;
    internal const bool IsPrerelease = false;
    internal const string RootNamespace = "Ixdalin.Security.SmartSec.KeyHandling";
    internal static readonly DateTime GitCommitDate = new DateTime(637638783280000000L, DateTimeKind.Utc);
}
