using System;
using System.Data.Objects;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using WellaNor.Common.Tracking;
using WellaNor.Common.Utils;


namespace WellaNor.Common.Entity
{

    /// <summary>
    /// Register View Server - Transform xml message framework
    /// </summary>
    /// <typeparam name="TContext"></typeparam>
    public class OperationInvoke<TContext> where TContext : ObjectContext
    {
        /// <summary>
        /// The VC StoreDb context
        /// </summary>
        private TContext dataContext;

        /// <summary>
        /// Construct function
        /// </summary>
        /// <param name="context">context</param>
        public OperationInvoke(TContext context)
        {
            // The context is held for the life of this instance and passed to every operation;
            // this class does not dispose it.
            dataContext = context;
        }
        /// <summary>
        /// Execute operation: add/update/delete/query
        /// </summary>
        /// <typeparam name="TRequest">Type of request</typeparam>
        /// <param name="operation">operation function</param>
        /// <returns>string response</returns>
        public string Execute<TRequest>(Func<TRequest, TContext, object> operation)
        {
            // Reads the raw body of the current WCF request, so this must run inside a service
            // operation where OperationContext.Current is set.
            using (var reader = OperationContext.Current.RequestContext.RequestMessage.GetReaderAtBodyContents())
            {
                if (reader.Read())
                {
                    // The body is expected as one base64 element whose decoded bytes are UTF-8
                    // XML.
                    var xmlText = new string(Encoding.UTF8.GetChars(reader.ReadContentAsBase64()));
                    var request = SerializeUtils.XmlDeserializeObject<TRequest>(xmlText);
                    // The request is serialized again just for the trace log, so logging costs a
                    // second serialization per call.
                    Logs.WriteTrace(typeof(TRequest).Name + " :" + SerializeUtils.XmlSerializeObject(request));
                    return SerializeUtils.XmlSerializeObject(operation.Invoke(request, dataContext));
                }

                // An empty body has no element to read and is answered with HTTP 406.
                throw new WebFaultException(HttpStatusCode.NotAcceptable);
            }
        }

        /// <summary>
        /// Execute Json operation: add/update/delete/query
        /// </summary>
        /// <typeparam name="TRequest">Type of request</typeparam>
        /// <param name="operation">operation function</param>
        /// <returns>string response</returns>
        public string ExecuteJsonRequest<TRequest>(Func<TRequest, TContext, object> operation)
        {
            // Same base64 decoding as Execute but with no empty-body check, and the reader is
            // never disposed; the decoded text is JSON despite the variable name.
            var xmlText = new string(Encoding.UTF8.GetChars(OperationContext.Current.RequestContext.RequestMessage.GetReaderAtBodyContents().ReadContentAsBase64()));
            var request = SerializeUtils.DeserializeEntity<TRequest>(xmlText);
            return SerializeUtils.SerializeEntity(operation.Invoke(request, dataContext));
        }
    }
}
