namespace WellaNor.Generic.Messaging.Model
{
    /// <summary>
    /// The hypervisor endpoint an agent reports in its ping report: identity, product, version and licence.
    /// </summary>
    public class Endpoint
    {
        public string ExternalReferenceId { get; set; }
        public string ProductName { get; set; }
        public string Version { get; set; }
        public string LicenseName { get; set; }
    }
}
