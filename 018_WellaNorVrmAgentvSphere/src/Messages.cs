namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>Messages of the vSphere agent that are not in its resources.</summary>
    internal static class Messages
    {
        public const string NetworkNameOrPortgroupIDsEmpty = "A network adapter needs a network name or at least one port group ID.";

        public const string GuestOSPropertyInvalid = "The guest operating system (EvteTo.VirtualCenter.OperatingSystem) is not valid for this host.";

        public const string ExceptionMessageDeletingVMReconfigureRequests = "Could not delete the reconfigure requests of the machine.";
    }
}
