using System.Runtime.CompilerServices;

// The repository tool (003, assembly Cloudutil) uses Diagnostics, ToolStrings and
// PackageHelpers.LoadPackageCreationConfigFile.
[assembly: InternalsVisibleTo("Cloudutil")]
