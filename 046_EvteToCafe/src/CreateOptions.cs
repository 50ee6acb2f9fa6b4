using System;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Specifies options that can be associated with client creation and other initialization methods.
    /// </summary>
    [Flags]
    public enum CreateOptions
    {
        /// <summary>
        /// Specifies there are no special initialization options.
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies that any cached data or values should be discarded.
        /// </summary>
        BypassCache = 1,
        SkipXsdLoading = 2,
    }
}
