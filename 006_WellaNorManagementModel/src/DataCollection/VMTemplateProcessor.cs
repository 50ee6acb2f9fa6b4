/*
 * Disables each enabled blueprint cloned from the given virtual machine, logging a warning for
 * each and queuing an update on the context for the caller to save.
 */
using System.Linq;
using WellaNor.Core.Common;
using WellaNor.Repository;

namespace WellaNor.ManagementModel.DataCollection
{
    public static class VMTemplateProcessor
    {
        public static void DisableVirtualMachineTemplate(ManagementModelEntities dataContext, VirtualMachine template)
        {
            // Compares the machine's ID as a string with each "__clonefromid" property value;
            // Expand loads each property's template so the Select after ToList can read it.
            var blueprints = dataContext.VirtualMachineTemplateProperties.Expand(p => p.VirtualMachineTemplate).Where(
                 vmtp =>
               (vmtp.PropertyName == "__clonefromid") &&
               (vmtp.PropertyValue == template.VirtualMachineID.ToString())).ToList().Select(vmtp => vmtp.VirtualMachineTemplate).ToList();

            if (blueprints != null)
            {
                foreach (VirtualMachineTemplate blueprint in blueprints)
                {
                    // Blueprints that are already disabled are skipped, so they get no warning and
                    // no update.
                    if (blueprint.Enabled)
                    {
                        blueprint.Enabled = false;
                        Repository.Tracking.Logs.WriteWarningFormatted(ManagementStrings.BlueprintDisabledMessage, blueprint.VirtualMachineTemplateName, template.VirtualMachineName);
                        // Only marks the blueprint changed; nothing reaches the store until
                        // SaveChanges runs.
                        dataContext.UpdateObject(blueprint);
                    }
                }
            }
        }
    }
}
