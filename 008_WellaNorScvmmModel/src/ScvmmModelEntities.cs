namespace WellaNor.ScvmmModel
{
    using System;
    using System.Data.Services.Client;
    using System.Linq;
    using System.CodeDom.Compiler;
    using System.Data.Services.Common;
    using WellaNor.Repository;
    
    
    [GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "5.2.0.0")]
    public class ScvmmModelEntities : RepositoryServiceContext
    {
        public const string ScvmmModelEntitiesApplicationName = "ScvmmModel";
        
        public const string SelectItemsfromtheScvmmLibraryTaskName = "Select Items from the Scvmm Library";
        
        public const string FullAccessToModelTaskName = "Full Access To Model";
        
        public const string DEMAccessToModelTaskName = "DEM Access To Model";
        
        public const string ScvmmServersEntitySetName = "ScvmmServers";
        
        public const string VMTemplatesEntitySetName = "VMTemplates";
        
        public const string HardwareProfilesEntitySetName = "HardwareProfiles";
        
        public const string VirtualHardDisksEntitySetName = "VirtualHardDisks";
        
        public const string GuestOSProfilesEntitySetName = "GuestOSProfiles";
        
        public const string NetworksEntitySetName = "Networks";
        
        public const string ISOsEntitySetName = "ISOs";
        
        public ScvmmModelEntities(System.Uri serviceRoot) : 
                base(serviceRoot)
        {
        }
        
        public RepositoryServiceQuery<ScvmmServer> ScvmmServers
        {
            get
            {
                return new RepositoryServiceQuery<ScvmmServer>(this, ScvmmServersEntitySetName);
            }
        }
        
        public void AddToScvmmServers(ScvmmServer value)
        {
            this.AddObject(ScvmmServersEntitySetName, value);
        }
        
        public RepositoryServiceQuery<VMTemplate> VMTemplates
        {
            get
            {
                return new RepositoryServiceQuery<VMTemplate>(this, VMTemplatesEntitySetName);
            }
        }
        
        public void AddToVMTemplates(VMTemplate value)
        {
            this.AddObject(VMTemplatesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<HardwareProfile> HardwareProfiles
        {
            get
            {
                return new RepositoryServiceQuery<HardwareProfile>(this, HardwareProfilesEntitySetName);
            }
        }
        
        public void AddToHardwareProfiles(HardwareProfile value)
        {
            this.AddObject(HardwareProfilesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<VirtualHardDisk> VirtualHardDisks
        {
            get
            {
                return new RepositoryServiceQuery<VirtualHardDisk>(this, VirtualHardDisksEntitySetName);
            }
        }
        
        public void AddToVirtualHardDisks(VirtualHardDisk value)
        {
            this.AddObject(VirtualHardDisksEntitySetName, value);
        }
        
        public RepositoryServiceQuery<GuestOSProfile> GuestOSProfiles
        {
            get
            {
                return new RepositoryServiceQuery<GuestOSProfile>(this, GuestOSProfilesEntitySetName);
            }
        }
        
        public void AddToGuestOSProfiles(GuestOSProfile value)
        {
            this.AddObject(GuestOSProfilesEntitySetName, value);
        }
        
        public RepositoryServiceQuery<Network> Networks
        {
            get
            {
                return new RepositoryServiceQuery<Network>(this, NetworksEntitySetName);
            }
        }
        
        public void AddToNetworks(Network value)
        {
            this.AddObject(NetworksEntitySetName, value);
        }
        
        public RepositoryServiceQuery<ISO> ISOs
        {
            get
            {
                return new RepositoryServiceQuery<ISO>(this, ISOsEntitySetName);
            }
        }
        
        public void AddToISOs(ISO value)
        {
            this.AddObject(ISOsEntitySetName, value);
        }
    }
}
