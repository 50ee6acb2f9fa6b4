namespace EvteTo.RaldaVik.Management.Commands.ExecutePowerShellScript.Helper
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class CommonStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("EvteTo.RaldaVik.Management.Commands.ExecutePowerShellScript.Helper.CommonStrings", typeof(CommonStrings).Assembly);
                }

                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could not dynamically determine the vRA virtual appliance management endpoint.
        /// </summary>
        internal static string NoValidEndpointsFoundMessage
        {
            get { return ResourceManager.GetString("NoValidEndpointsFoundMessage"); }
        }
    }
}
