/*
 * Plain data holder with four settable string properties; nothing here validates them, so any
 * value, null included, is kept as given.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    /// <summary>
    /// Information about Raldavik component.
    /// </summary>
    public class RaldavikComponent
    {
        public string Identifier { get; set; }

        public string Name { get; set; }

        public string ComponentType { get; set; }

        public string Status { get; set; }
    }
}
