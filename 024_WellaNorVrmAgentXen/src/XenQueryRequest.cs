/*
 * Base for requests that query a server rather than act on one machine. The constructor logs on to
 * the request's endpoint through XenLogOnSlave. Subclasses can wrap server calls in
 * CallActionAndIgnoreHandleInvalid so that a HANDLE_INVALID failure is treated as no result.
 */
using System;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public abstract class XenQueryRequest<TRequestData> : XenRequest<TRequestData>
        where TRequestData : HypervisorQueryRequestData
    {
        #region Private Interface

        protected void CallActionAndIgnoreHandleInvalid(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Failure ex)
            {
                // Only a Failure whose first error description entry is HANDLE_INVALID is
                // swallowed. Other failures, and exceptions of any other type, propagate.
                if (ex.ErrorDescription != null && ex.ErrorDescription.Count > 0 && ex.ErrorDescription[0] == "HANDLE_INVALID")
                {
                    return;
                }
                throw;
            }
        }
        #endregion

        #region Constructor(s)

        protected XenQueryRequest(TRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
			{
				Func<Session> func = delegate
				{
					var request = new XenLogOnSlave(GenericData.Username, GenericData.Password, RequestData.ManagementEndpoint);
					return request.LogOn();
				};
				LogOn(func);
			}
        }

        #endregion
    }
}
