/*
 * Builds Xen virtual machines on top of the shared machine factory and adds Xen-specific settings
 * read from a property bag. Full creation also applies the Viridian platform flag. Minimal
 * creation adds disks after the base minimal machine is built.
 */
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenVirtualMachineFactory : MachineFactory<XenVirtualMachine, XenDisk, XenNetworkInterfaceCard>
    {
        public XenVirtualMachineFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
        {
        }

        private void SetViridianPlatform(XenVirtualMachine machine)
        {
            // When the key is absent, IsViridianPlatform is not touched. A value that bool.Parse
            // cannot read throws FormatException.
            if (PropertyBagHelper.KeyExists("Xen.Platform.Viridian"))
            {
                machine.IsViridianPlatform = bool.Parse(PropertyBagHelper.GetPropertyValue("Xen.Platform.Viridian"));
            }
        }

        public override XenVirtualMachine CreateMachine()
        {
            var machine = base.CreateMachine();

            SetViridianPlatform(machine);

            return machine;
        }

        public override XenVirtualMachine CreateMinimalMachine()
        {
            var machine = base.CreateMinimalMachine();

            CreateDisks(machine);

            return machine;
        }
    }
}
