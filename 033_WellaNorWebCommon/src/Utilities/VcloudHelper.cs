/*
 * Opens a vCloud session with API version 5.1 as user@organization, finds a VM in a vApp by
 * reference id and returns a console ticket for it, logging out afterwards; it also builds a
 * console installer address from a machine's host. The session exists only inside GetTicket, and
 * the finally block ends it on success or error once a token exists.
 */
using System;
using System.Globalization;
using System.Linq;
using WellaNor.ManagementModel;
using com.evteto.vcloud.api.rest.schema;
using com.evteto.vcloud.sdk;
using com.evteto.vcloud.sdk.utility;
using com.evteto.vcloud.sdk.constants;

namespace WellaNor.Web.Common.Utilities
{
    public static class VcloudHelper
    {
        /// <summary>
        /// Gets the ticket for the given unique id in the vapp
        /// </summary>
        public static string GetTicket(string vcdServer, string userName, string password, string organization, string vappId, string uniqueId)
        {
            vCloudClient vCloudSDK = null;
            try
            {
                // Any failure creating the client or logging in becomes a VCloudException with a
                // connect message, dropping the original exception.
                try
                {
                    vCloudSDK = new vCloudClient(vcdServer, com.evteto.vcloud.sdk.constants.Version.V5_1);
                    vCloudSDK.Login(string.Format(CultureInfo.InvariantCulture, "{0}@{1}", userName, organization), password);
                }
                catch (Exception)
                {
                    throw new VCloudException(WellaNor.Web.Common.Resources.CommonMessages.VmrcConnectErrorMessage);
                }
                var vApp = Vapp.GetVappById(vCloudSDK, vappId);

                VM vmInstance = vApp.GetChildrenVms().Where(v => v.Reference.id == uniqueId).FirstOrDefault();

                // A VM not powered on gets a VCloudException before any ticket is requested.
                if (vmInstance.GetVMStatus().Value() != VMStatus.POWERED_ON.Value())
                {
                    throw new VCloudException(WellaNor.Web.Common.Resources.CommonMessages.VmrcMachineNotPoweredOnMessage);
                }

                return vmInstance.AcquireTicket().Value;
            }
            finally
            {
                if ((null != vCloudSDK) && 
                    !string.IsNullOrEmpty(vCloudSDK.VcloudToken))
                {
                        vCloudSDK.Logout();
                }
            }
        }
        
        /// <summary>
        /// Gets the installer address param for the vmrc installer address for the cloud
        /// </summary>
        public static string GetInstallerAddress(VirtualMachine machine)
        {
            // For ManagementUri X the result is "X/cloud/vmrc/".
            return string.Format(CultureInfo.InvariantCulture, "{0}/cloud/vmrc/", machine.Host.ManagementEndpoint.ManagementUri);
        }
    }
}
