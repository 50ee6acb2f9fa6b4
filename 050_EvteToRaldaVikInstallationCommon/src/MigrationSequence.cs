/*
 * Names the sequence the script runs; Migration.InvokeSequence rejects Default.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public enum MigrationSequence
    {
        Default = 0,
        Migrate,
        Validate,
        CloneDatabase,
    }
}
