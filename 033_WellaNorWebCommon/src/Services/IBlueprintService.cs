/*
 * Resolves blueprints for the current user: a server-backed collection of them and a separate
 * count, the blueprint for a template and group given either by template id or by template object,
 * plus an app service blueprint, the machines a principal already holds from a blueprint, and a
 * nullable machine count across all users for a blueprint.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    public interface IBlueprintService
    {
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<Blueprint> GetUserBlueprints();
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        int GetUserBlueprintsCount();
        Blueprint GetUserBlueprintForTemplateAndGroup(Guid templateId, Guid groupId, Blueprint appServiceBlueprint);
        Blueprint GetUserBlueprintForTemplateAndGroup(VirtualMachineTemplate virtualMachineTemplate, Guid groupId, Blueprint appServiceBlueprint);
        IEnumerable<VirtualMachine> GetExistingUserMachinesFromBlueprint(Blueprint blueprint, IPrincipal user);
        int? GetAvailableMachineCountForAllUsers(Blueprint blueprint);
    }
}
