/*
 * Carries only the prefix to use for a machine name.
 */
namespace WellaNor.ManagementModel.Common.Requests
{
    public class MachineNameRequest
    {
        public string MachinePrefix { get; set; }
    }
}
