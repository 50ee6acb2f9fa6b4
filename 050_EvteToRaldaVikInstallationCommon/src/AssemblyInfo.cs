using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("050_EvteToRaldaVikInstallationCommon.Tests")]
