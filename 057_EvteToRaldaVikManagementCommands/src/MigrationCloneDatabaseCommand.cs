/*
 * Binds the migration-clone-database command to the CloneDatabase migration sequence, inheriting
 * parameter parsing, execution and error reporting from MigrationCommandBase.
 */
namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    using System;
    using System.AddIn;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Implementation of the migration-clone-database Powershell ICommand interface.
    /// </summary>
    [AddIn("migration-clone-database", Version = "7.6.0.16195")]
    public class MigrationCloneDatabaseCommand : MigrationCommandBase
    {
        public MigrationCloneDatabaseCommand() : base("migration-clone-database", MigrationSequence.CloneDatabase)
        {
        }
    }
}
