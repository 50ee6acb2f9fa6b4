/*
 * Builds log paths for each sequence. The base folder is made absolute once, and each sequence
 * logs to its enum name plus .log, for example Migrate.log.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System.IO;

    internal sealed class MigrationLog
    {
        private readonly string baseLocation;

        public MigrationLog(string baseLocation)
        {
            this.baseLocation = Path.GetFullPath(baseLocation);
        }

        public string GetLocation(MigrationSequence sequence)
        {
            return Path.Combine(this.baseLocation, sequence.ToString() + ".log");
        }
    }
}
