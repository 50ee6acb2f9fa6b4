using System;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Names the component-registry endpoint type a client talks to, e.g.
    /// [EndpointTypeId("com.evteto.csp.cafe.event.broker.api")]; the client factory reads it to
    /// find the client's endpoint.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class EndpointTypeIdAttribute : Attribute
    {
        public EndpointTypeIdAttribute(string endpointTypeId)
        {
            this.EndpointTypeId = endpointTypeId;
        }

        public string EndpointTypeId { get; private set; }
    }
}
