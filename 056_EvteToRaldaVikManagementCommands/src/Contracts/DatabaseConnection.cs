/*
 * Carries the settings for one database connection: host, database name, credentials, pooling flag
 * and limit, multiple-result-set flag and timeout, with pool size and timeout held as strings.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Contracts
{
    public class DatabaseConnection
    {
        public string DatabaseHostName { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool Pooling { get; set; }
        public string MaxPoolSize { get; set; }
        public bool MultipleActiveResultSets { get; set; }
        public string ConnectTimeout { get; set; }
    }
}
