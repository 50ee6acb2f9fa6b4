using System;
using System.Collections.Generic;
using System.Globalization;

namespace WellaNor.Common.Constants.Core
{
    /// <summary>
    /// Class that contains common stateless helper methods for machine actions.
    /// </summary>
    public static class CommonMachineUserActionsHelper
    {
        /// <summary>
        /// Map of user actions to results.
        /// This is used in conjunction with the VendorMachine contract to determine whether or not we need to track an action.
        /// </summary>
        public static readonly IDictionary<string, MachineAction> ActionWorkflowMap = new Dictionary<string, MachineAction>
        {
            {"ChangeLease".ToLower(CultureInfo.CurrentCulture), new MachineAction("Change Lease", false)},
            {"Destroy".ToLower(CultureInfo.CurrentCulture), new MachineAction("Destroy", true)},
            {"DestroyCloud".ToLower(CultureInfo.CurrentCulture), new MachineAction("Destroy", true)},
            {"Expire".ToLower(CultureInfo.CurrentCulture), new MachineAction("Expire", false)},
            {"InstallTools".ToLower(CultureInfo.CurrentCulture), new MachineAction("InstallTools", false)},
            {"PowerOff".ToLower(CultureInfo.CurrentCulture), new MachineAction("Turn Off", true)},
            {"PowerOn".ToLower(CultureInfo.CurrentCulture), new MachineAction("Turn On", true)},
            {"Reboot".ToLower(CultureInfo.CurrentCulture), new MachineAction("Reboot", true)},
            {"Reconfigure".ToLower(CultureInfo.CurrentCulture), new MachineAction("Reconfigure", false)},
            {"RegisterVdi".ToLower(CultureInfo.CurrentCulture), new MachineAction("VdiRegister", false)},
            {"Reprovision".ToLower(CultureInfo.CurrentCulture), new MachineAction("Reprovision", false)},
            {"Reset".ToLower(CultureInfo.CurrentCulture), new MachineAction("Reset", true)},
            {"Shutdown".ToLower(CultureInfo.CurrentCulture), new MachineAction("Shutdown", true)},
            {"Suspend".ToLower(CultureInfo.CurrentCulture), new MachineAction("Suspend", false)},
            {"UnregisterVdi".ToLower(CultureInfo.CurrentCulture), new MachineAction("VdiUnregister", false)},
            {"Unregister".ToLower(CultureInfo.CurrentCulture), new MachineAction("Unregister", true)},
            {"CreateSnapshot".ToLower(CultureInfo.CurrentCulture), new MachineAction("Create Snapshot", false)},
            {"RevertSnapshot".ToLower(CultureInfo.CurrentCulture), new MachineAction("Revert to Snapshot", false)},
            {"DeleteSnapshot".ToLower(CultureInfo.CurrentCulture), new MachineAction("Delete Snapshot", false)},
            {"Relocate".ToLower(CultureInfo.CurrentCulture), new MachineAction("Migrate", true)}
        };

        /// <summary>
        /// Determines whether a given action name is a destroy action
        /// </summary>
        /// <param name="actionName">name of the action</param>
        /// <returns>true if destroy</returns>
        public static bool IsDestroyAction(string actionName)
        {
            // Unregister counts as a destroy action alongside the two Destroy variants; the match
            // ignores case, unlike the map lookup, which lowercases with the current culture.
            return string.Equals(actionName, "Destroy", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(actionName, "DestroyCloud", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(actionName, "Unregister", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns whether we should create a request for the specified machine action.
        /// </summary>
        /// <param name="actionName">Name of the machine action to check.</param>
        public static bool CreateRequestForAction(string actionName)
        {
            // Lowercases with the current culture to match how the keys were built. An unknown
            // action throws KeyNotFoundException, and a null name throws before the lookup.
            return ActionWorkflowMap[actionName.ToLower(CultureInfo.CurrentCulture)].AllowRequestCompletion;
        }
    }
}
