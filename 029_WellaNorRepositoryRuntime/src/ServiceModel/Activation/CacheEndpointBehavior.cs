namespace WellaNor.Repository.Runtime.ServiceModel.Activation
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using WellaNor.Repository.Runtime.Common;

    /// <summary>
    /// Puts the repository cache header (the last change of every cache dependency) on each
    /// response of a model endpoint, so that clients can drop what they cached from older data.
    /// </summary>
    internal class CacheEndpointBehavior : IEndpointBehavior, IDispatchMessageInspector
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// The header goes into the outgoing properties before the operation runs; WCF copies them
        /// to the reply.
        /// </summary>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            if (RepositoryRuntime.CacheDependencyTable != null)
            {
                RepositoryRuntime.CacheDependencyTable.SetResponseHeader();
            }

            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }
}
