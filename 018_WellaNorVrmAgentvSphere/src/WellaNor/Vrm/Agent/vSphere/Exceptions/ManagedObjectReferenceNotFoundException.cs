using System;
using System.Runtime.Serialization;

namespace WellaNor.Vrm.Agent.vSphere.Exceptions
{
    /// <summary>An inventory object the request names does not exist on the endpoint.</summary>
    [Serializable]
    public class ManagedObjectReferenceNotFoundException : Exception
    {
        public ManagedObjectReferenceNotFoundException(string message)
            : base(message)
        {
        }

        protected ManagedObjectReferenceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
