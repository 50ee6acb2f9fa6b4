using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Common.Constants.Repository
{
    /// <summary>
    /// Constants for repository-related errors returned directly by SQL.
    /// </summary>
    public static class SqlErrorConstants
    {
        /// <summary>
        /// Constant representing any snapshot violations.
        /// </summary>
        public const int SqlSnapshotViolationCode = 3960;

        /// <summary>
        /// Constand representing a deadlock victim. 1205 deadlock.
        /// </summary>
        public const int SqlDeadlockVictimCode = 1205;
    }
}
