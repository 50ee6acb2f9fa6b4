namespace EvteTo.Cafe.Client.Setup
{
    using System;

    /// <summary>
    /// A Endpoint Object used for configuring endpoints from outside the repository
    /// </summary>
    public class EndpointObject
    {
        /// <summary>
        /// Gets or sets the Id of the endpoint. Contextual knowledge of how this will be used is required.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the Name of the endpoint.
        /// This is the display name, for references within Content.
        /// Do not use this as an Id, it can/should be changed by the end user.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the EndpointType of the common API endpoint.
        /// </summary>
        public string EndpointType { get; set; }

        /// <summary>
        /// Gets or sets the ManagementEndpointType of the common Management API endpoint.
        /// </summary>
        public string ManagementEndpointType { get; set; }

        /// <summary>
        /// Gets or sets the Address of the endpoint.  This is the physical routing endpoint, for service calls.
        /// </summary>
        public string Address { get; set; }
    }
}
