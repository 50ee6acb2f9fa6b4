using System.ServiceProcess;

namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    /// <summary>
    /// Utility class to handle all service operations
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// Lists all services registered on the machine
        /// </summary>
        /// <returns>ServiceController for each windows service registered</returns>
        public static ServiceController[] ListAllServices()
        {
            return ServiceController.GetServices();
        }

        /// <summary>
        /// Stops a specific windows service 
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        public static void StopService(string serviceName)
        {
            // Matching is exact and case-sensitive; an unknown name does nothing.
            ServiceController[] allServices = ServiceController.GetServices();
            foreach (ServiceController serviceController in allServices)
            {
                if (serviceController.ServiceName == serviceName)
                {
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        // Stop only requests the stop and does not wait, so the service may still
                        // be running on return.
                        serviceController.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Starts a specific windows service
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        public static void StartService(string serviceName)
        {
            ServiceController[] allServices = ServiceController.GetServices();
            foreach (ServiceController serviceController in allServices)
            {
                if (serviceController.ServiceName == serviceName)
                {
                    // Any non-running status, including StopPending, triggers Start, which then
                    // can throw.
                    if (serviceController.Status != ServiceControllerStatus.Running)
                    {
                        serviceController.Start();
                    }
                }
            }
        }
    }
}
