using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("048_EvteToRaldaVikComponentMetrics.Tests")]
