/*
 * Builds Hyper-V machines from a property bag. The base factory creates the machine. This class
 * then applies the optional network adapter type and decides whether a CD-ROM drive is attached
 * and whether it holds an ISO.
 */
using WellaNor.Vrm.Agent.Common.Utils;
using System;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVVirtualMachineFactory : MachineFactory<HyperVVirtualMachine, HyperVDisk, HyperVNetworkInterfaceCard>
    {
        public HyperVVirtualMachineFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
        {
        }

        public override HyperVVirtualMachine CreateMachine()
        {
            // The base factory builds the machine first; the adapter type is applied afterwards so
            // it replaces the constructor's synthetic default.
            HyperVVirtualMachine virtualMachine = base.CreateMachine();

            SetHyperVNetworkInterfaceCardType(virtualMachine);

            return virtualMachine;
        }

        protected override void CreateCdRom(HyperVVirtualMachine machine)
        {
            // No drive is added unless the attach flag is true.
            if (!PropertyBagHelper.GetPropertyValueBool("VirtualMachine.CDROM.Attach"))
            {
                return;
            }

            CdRom cdRom = new CdRom();

            // The presence of the ISO name key alone marks the CD as inserted; the location key is
            // read without its own check, and the pool name comes from it.
            if (PropertyBagHelper.KeyExists("Image.ISO.Name"))
            {
                cdRom.StoragePoolName = PropertyBagHelper.GetPropertyValue("Image.ISO.Location");
                cdRom.IsoImageName = PropertyBagHelper.GetPropertyValue("Image.ISO.Name");
                cdRom.IsCdInserted = true;
            }

            machine.CdRoms.Add(cdRom);
        }

        private void SetHyperVNetworkInterfaceCardType(HyperVVirtualMachine machine)
        {
            // A missing or empty type keeps the synthetic default set by the machine's
            // constructor.
            string type = PropertyBagHelper.GetPropertyValue("HyperV.Network.Type");

            if (string.IsNullOrEmpty(type))
            {
                return;
            }

            // Matching ignores case through ToLower, so "Legacy" selects Legacy; any other value,
            // such as "emulated", falls through to the exception below.
            switch (type.ToLower())
            {
                case "legacy":
                    machine.HyperVNetworkInterfaceCardType = HyperVNetworkInterfaceCardType.Legacy;
                    return;
                case "synthetic":
                    machine.HyperVNetworkInterfaceCardType = HyperVNetworkInterfaceCardType.Synthetic;
                    return;
            }

            string message = string.Format(Resources.InvalidNetworkInterfaceCardTypeTemplate, type.ToLower());
            throw new ArgumentException(message);
        }
    }
}
