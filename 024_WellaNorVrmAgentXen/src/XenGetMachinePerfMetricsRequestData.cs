namespace WellaNor.Vrm.Agent.Xen
{
    /// <summary>
    /// A performance query needs only the management endpoint.
    /// </summary>
    public class XenGetMachinePerfMetricsRequestData : HypervisorQueryRequestData
    {
        #region Constructors

        public XenGetMachinePerfMetricsRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint) { }

        #endregion
    }
}
