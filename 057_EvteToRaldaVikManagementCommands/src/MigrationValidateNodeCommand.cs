/*
 * Binds the migration-validate-node command to the Validate migration sequence, reusing
 * MigrationCommandBase for parsing, execution and error reporting.
 */
namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    using System.AddIn;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Implementation of the migration-validate-node Powershell ICommand interface.
    /// </summary>
    [AddIn("migration-validate-node", Version = "7.6.0.16195")]
    public class MigrationValidateNodeCommand : MigrationCommandBase
    {
        public MigrationValidateNodeCommand() : base("migration-validate-node", MigrationSequence.Validate)
        {
        }
    }
}
