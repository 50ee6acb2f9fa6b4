/*
 * Shared base for all Hyper-V requests. It holds the WMI manager service created by LogOn and
 * lazily builds the image, virtual network and virtual system services on the manager's scope.
 * Each service is built once and reused for the request's lifetime. Subclass constructors must
 * call LogOn before any service or ManagementScope is read, because each one derives from the
 * manager service. Execute runs the subclass's ExecuteImpl, and Dispose releases only the lazy
 * services that were built. Separate CIMV2 scopes are opened for host hardware queries such as the
 * host UUID.
 */
using System;
using System.IO;
using WellaNor.Common.Execution;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV
{
    public abstract class HyperVRequest<TRequestData> : GenericRequest<TRequestData, HyperVHypervisorData>, IDisposable
    {
        /// <summary>
        /// Set only by LogOn and null until then; every other service and ManagementScope are
        /// derived from it.
        /// </summary>
        private WmiManagerService _managerService;

        private WmiImageManagementService _wmiImageManagementService;

        private WmiVirtualNetworkManagerService _wmiVirtualNetworkManagerService;

        private WmiVirtualSystemManagementService _wmiVirtualSystemManagementService;

        /// <summary>
        /// Exceptions from ExecuteImpl propagate unchanged, with their original stack trace.
        /// </summary>
        public override void Execute()
        {
            try
            {
                ExecuteImpl();
            }
            catch(Exception)
            {
                throw;
            }
        }

        protected abstract void ExecuteImpl();

        public WmiManagerService ManagerService
        {
            get
            {
                return _managerService;
            }
        }
        
        /// <summary>
        /// Reading this before LogOn throws, because the manager service is still null.
        /// </summary>
        public ManagementScope ManagementScope
        {
            get
            {
                return ManagerService.ManagementScope;
            }
        }
        
        protected string FormManagementPath(string hostname, string wmiNamespace)
        {
            // Example: host "hv01" and namespace "ns" give "\\hv01\ns".
            return string.Format(@"\\{0}\{1}", hostname, wmiNamespace);
        }
        
        private WmiImageManagementService GetCachedWmiImageManagementService()
        {
            // Created on first use from the manager's scope and reused afterwards; a null field
            // tells Dispose that it was never built.
            if (_wmiImageManagementService == null)
            {
                _wmiImageManagementService = new WmiImageManagementService(ManagerService.ManagementScope);
            }
            return _wmiImageManagementService;
        }

        public WmiImageManagementService ImageService
        {
            get
            {
                return GetCachedWmiImageManagementService();
            }
        }

        private WmiVirtualNetworkManagerService GetCachedWmiVirtualNetworkManagerService()
        {
            if (_wmiVirtualNetworkManagerService == null)
            {
                _wmiVirtualNetworkManagerService = new WmiVirtualNetworkManagerService(ManagerService.ManagementScope);
            }
            return _wmiVirtualNetworkManagerService;
        }

        public WmiVirtualNetworkManagerService VirtualNetworkService
        {
            get
            {
                return GetCachedWmiVirtualNetworkManagerService();
            }
        }

        private WmiVirtualSystemManagementService GetCachedWmiVirtualSystemManagementService()
        {
            if (_wmiVirtualSystemManagementService == null)
            {
                _wmiVirtualSystemManagementService = new WmiVirtualSystemManagementService(ManagerService.ManagementScope);
            }
            return _wmiVirtualSystemManagementService;
        }

        public WmiVirtualSystemManagementService VirtualSystemService
        {
            get
            {
                return GetCachedWmiVirtualSystemManagementService();
            }
        }
        
        protected string GetHostIdentity(ManagementEndpoint managementEndpoint)
        {
            string name = managementEndpoint.Endpoints[0];
            
            ComputerSystemProduct.ComputerSystemProductCollection ComputerSystemProductCollection = ComputerSystemProduct.GetInstances(GetCommonInformationModelManagementScope(managementEndpoint), (EnumerationOptions)null);

            string GUID = null;
            // Takes the UUID of the first product instance only and disposes it. With no
            // instances, the method returns null.
            foreach (ComputerSystemProduct ComputerSystemProductObject in ComputerSystemProductCollection)
            {
                GUID = ComputerSystemProductObject.UUID;
                ComputerSystemProductObject.Dispose();
                break;  // should be only one
            }

            return GUID;
        }

        /// <summary>
        /// Disposes only the services that were created during the life of the request.
        /// </summary>
        public virtual void Dispose()
        {
            if (_wmiImageManagementService != null)
            {
                _wmiImageManagementService.Dispose();
            }
            if (_wmiVirtualNetworkManagerService != null)
            {
                _wmiVirtualNetworkManagerService.Dispose();
            }
            if (_wmiVirtualSystemManagementService != null)
            {
                _wmiVirtualSystemManagementService.Dispose();
            }
        }
        
        protected void LogOn(string hostname)
        {
            // Connects with the hypervisor data's username, password and WMI namespace; calling it
            // again replaces the previous manager service.
            _managerService = new WmiManagerService(GenericData.Username, GenericData.Password, hostname, GenericData.WmiNamespace);
        }

        protected ManagementScope GetCommonInformationModelManagementScope(ManagementEndpoint managementEndpoint)
        {
            string name = managementEndpoint.Endpoints[0];
            // Uses the first endpoint and the common information model namespace rather than the
            // namespace LogOn connects to.
            ManagementPath managementPath = new ManagementPath(FormManagementPath(name, WmiNamespaces.CommonInformationModel));
            // ManagementScope here resolves to this class's property, so the new scope reuses the
            // connection options of the manager's scope.
            return new ManagementScope(managementPath, ManagementScope.Options);
        }

        protected HyperVRequest(TRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

    }
}
