/*
 * A Xen machine that defaults to the Viridian platform flag, derives its BIOS GUID from its
 * identity, and sorts network cards by device index. The BIOS GUID getter always recomputes from
 * Identity, while a value that is set is passed to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WellaNor.Vrm.Agent.Xen
{
    /// <summary>
    /// XenVirtualMachine
    /// </summary>
    public class XenVirtualMachine : Machine<XenDisk, XenNetworkInterfaceCard>
    {
        public XenVirtualMachine()
        {
            IsViridianPlatform = true;
        }

        public XenVirtualMachine(string name, string description, uint numberOfProcessors, ulong sizeOfMemoryInBytes) : base(name, description, numberOfProcessors, sizeOfMemoryInBytes)
        {
            IsViridianPlatform = true;
        }

        /// <summary>
        /// Byte-swaps the first three groups of a 36-character UUID string:
        /// "00112233-4455-6677-8899-aabbccddeeff" becomes "33221100-5544-7766-8899-aabbccddeeff",
        /// and the last two groups are copied unchanged; a shorter identity throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string ConvertIdentityToBiosGuid(string identity)
        {
            var biosguid = string.Empty + identity[6] + identity[7] +      // first part
                             identity[4] + identity[5] +
                             identity[2] + identity[3] +
                             identity[0] + identity[1] +
                             '-' +
                             identity[11] + identity[12] +  // second part
                             identity[9] + identity[10] +
                             '-' +                        // third part
                             identity[16] + identity[17] +
                             identity[14] + identity[15] +
                             '-' +
                             identity[19] + identity[20] +  // fourth part
                             identity[21] + identity[22] +
                             '-' +                        // finally, the rest
                             identity[24] + identity[25] +
                             identity[26] + identity[27] +
                             identity[28] + identity[29] +
                             identity[30] + identity[31] +
                             identity[32] + identity[33] +
                             identity[34] + identity[35];
            return biosguid;
        }

        public bool IsViridianPlatform { get; set; }

        public override Guid BiosGuid
        {
            get
            {
                // new Guid throws FormatException if the reordered text is not valid hex, for
                // example when Identity is not a UUID.
                return new Guid(ConvertIdentityToBiosGuid(Identity));
            }
            set
            {
                base.BiosGuid = value;
            }
        }

        public override IEnumerable<T> Order<T>(IEnumerable<T> disks)
        {
            // Only network-card sequences are reordered here, ascending by DeviceIndex; OrderBy is
            // stable, so cards with equal indexes keep their input order. Any other sequence goes
            // to the base ordering.
            if (disks is IEnumerable<XenNetworkInterfaceCard>)
            {
                var xenNetworkInterfaceCard = disks as IEnumerable<XenNetworkInterfaceCard>;
                return xenNetworkInterfaceCard.OrderBy(n => n.DeviceIndex) as IEnumerable<T>;
            }

            return base.Order(disks);
        }
    }
}
