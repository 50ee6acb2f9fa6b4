/*
 * Orders disk slots by controller key and then by unit number, so slot (1, 2) sorts before (1, 5),
 * and both sort before (2, 0).
 */
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VirtualDeviceDiskSlotComparer : IComparer<VirtualDeviceDiskSlot>
    {
        public int Compare(VirtualDeviceDiskSlot x, VirtualDeviceDiskSlot y)
        {
            int result = x.ControllerKey.CompareTo(y.ControllerKey);
            if (result != 0)
            {
                return result;
            }

            return x.UnitNumber.CompareTo(y.UnitNumber);
        }
    }
}
