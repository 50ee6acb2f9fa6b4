/*
 * Registers the "migrate-node" add-in command, passing its name and the Migrate sequence to the
 * shared migration base class.
 */
using System.AddIn;
using EvteTo.RaldaVik.Installation.Common;

namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    [AddIn("migrate-node", Version = "7.6.0.16195")]
    public class MigrateNodeCommand : MigrationCommandBase
    {
        public MigrateNodeCommand()
            : base("migrate-node", MigrationSequence.Migrate)
        {
        }
    }
}
