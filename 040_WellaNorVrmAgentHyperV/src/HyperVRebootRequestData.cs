/*
 * Reboot data reuses shutdown data: the machine plus how long to wait for shutdown.
 */
using System;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVRebootRequestData : HyperVShutdownRequestData
    {
        public HyperVRebootRequestData(HyperVVirtualMachine machine, TimeSpan timeout) : base(machine, timeout)
        {
        }
    }
}
