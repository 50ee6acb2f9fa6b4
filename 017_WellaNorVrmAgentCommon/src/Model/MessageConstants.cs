namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Keys for machine custom properties. Lookups match the exact string, so changing a value
    /// stops existing properties from being found.
    /// </summary>
    public class VMPropertyNames
    {
        /// <summary>
        /// name of the VM.
        /// </summary>
        public const string VMName = "VirtualMachine.Admin.Name";

        /// <summary>
        /// VM owner.
        /// </summary>
        public const string Owner = "VirtualMachine.Admin.Owner";

        /// <summary>
        /// VM approver.
        /// </summary>
        public const string Approver = "VirtualMachine.Admin.Approver";

        /// <summary>
        /// VM ntoes.
        /// </summary>
        public const string Notes = "VirtualMachine.Admin.Description";

        /// <summary>
        /// VM host name.
        /// </summary>
        public const string Hostname = "VirtualMachine.Admin.Hostname";

        /// <summary>
        /// VM total disk usage.
        /// </summary>
        public const string TotalDiskUsage = "VirtualMachine.Admin.TotalDiskUsage";
        
        /// <summary>
        /// The UUID
        /// </summary>
        public const string UUID = "VirtualMachine.Admin.UUID";

        /// <summary>
        /// These administrative keys share the "VirtualMachine.Admin." prefix.
        /// </summary>
        public const string AgentID = "VirtualMachine.Admin.AgentID";
        public const string Email = "VirtualMachine.Admin.AdministratorEmail";
        public const string ClusterName = "VirtualMachine.Admin.ClusterName";
        /// <summary>
        /// The constant name differs from its key: PhysicalMachine reads "ForceHost".
        /// </summary>
        public const string PhysicalMachine = "VirtualMachine.Admin.ForceHost";
        /// <summary>
        /// Resource lease duration (time a shared datastore is locked so it is only used by one provisioning job at a time). 
        /// This setting is only used when MachineSelectionPolicy is set to “ResourceLease”.
        /// </summary>
        public const string ResourceLeaseDurationSec = "VirtualMachine.Admin.Datastore.Cluster.ResourceLeaseDurationSec";
        /// <summary>
        /// The constant is MachineSelectionPolicy, but its key is "HostSelectionPolicy".
        /// ResourceLeaseDurationSec applies only when this is "ResourceLease".
        /// </summary>
        public const string MachineSelectionPolicy = "VirtualMachine.Admin.HostSelectionPolicy";
        public const string ApplicationID = "VirtualMachine.Admin.ApplicationID";
        /// <summary>
        /// The constant is PasswordsEncrypted, but its key reads "EncryptPasswords".
        /// </summary>
        public const string PasswordsEncrypted = "VirtualMachine.Admin.EncryptPasswords";
        public const string AddMachineOwnerToAdmins = "VirtualMachine.Admin.AddOwnerToAdmins";
        public const string AllowLogin = "VirtualMachine.Admin.AllowLogin";

        /// <summary>
        /// These agent keys share the "VirtualMachine.Agent." prefix.
        /// </summary>
        public const string CopyToDisk = "VirtualMachine.Agent.CopyToDisk";
        public const string AgentGuiRunOnce = "VirtualMachine.Agent.GuiRunOnce";
        public const string AgentReboot = "VirtualMachine.Agent.Reboot";
        /// <summary>
        /// vRa 5.1
        /// </summary>
        public const string AgentPEReboot = "VirtualMachine.Agent.PEReboot";
        
        /// <summary>
        /// memeory size in mb
        /// </summary>
        public const string Memory = "VirtualMachine.Memory.Size";

        /// <summary>
        /// count of cpu
        /// </summary>
        public const string CPUCount = "VirtualMachine.CPU.Count";

        /// <summary>
        /// storage path
        /// </summary>
        public const string StoragePath = "VirtualMachine.Storage.Name";

        /// <summary>
        /// attach cdrom
        /// </summary>
        public const string Attachcdrom = "VirtualMachine.CDROM.Attach";

        /// <summary>
        /// Size of the 0th disk
        /// </summary>
        public const string disksize0 = "VirtualMachine.Disk0.Size";
        
        
        /// <summary>
        /// name of the network 0
        /// </summary>
        public const string Network0Name = "VirtualMachine.Network0.Name";

        /// <summary>
        /// ip address of the network 0
        /// </summary>
        public const string Network0Ipaddress = "VirtualMachine.Network0.Address";

        /// <summary>
        /// subnet mask of network 0
        /// </summary>
        public const string Network0SubnetMask = "VirtualMachine.Network0.SubnetMask";
        
        /// <summary>
        /// default gateway ping
        /// </summary>
        public const string Network0DefaultGateway = "VirtualMachine.Network0.Gateway";
        
        /// <summary>
        /// Network0 keys use the names Gateway, PrimaryDns and PrimaryWins. Network1 keys use
        /// DefaultGateway, DnsServer1 and WinsServer1, so swapping the index number does not turn
        /// one key into the other.
        /// </summary>
        public const string Network0DnsSuffix = "VirtualMachine.Network0.DnsSuffix";
        
        /// <summary>
        /// Network0 keeps all its search suffixes under one key, while Network1 splits them across
        /// two keys.
        /// </summary>
        public const string Network0DnsSearchDomains = "VirtualMachine.Network0.DnsSearchSuffixes";
        
        public const string Network0DnsServer1 = "VirtualMachine.Network0.PrimaryDns";
        
        public const string Network0DnsServer2 = "VirtualMachine.Network0.SecondaryDns";
        
        public const string Network0WinsServer1 = "VirtualMachine.Network0.PrimaryWins";
        
        public const string Network0WinsServer2 = "VirtualMachine.Network0.SecondaryWins";

        /// <summary>
        /// The MAC type is a separate key from the MAC address itself.
        /// </summary>
        public const string MacAddress0Type = "VirtualMachine.Network0.MacAddressType";
        
        public const string MacAddress0 = "VirtualMachine.Network0.MacAddress";


        /// <summary>
        /// Network1 keys do not mirror the Network0 naming. Compare Ipaddress here with Address on
        /// Network0.
        /// </summary>
        public const string Network1Name = "VirtualMachine.Network1.Name";
        
        /// <summary>
        /// The key ends in "Ipaddress", while Network0 uses "Address".
        /// </summary>
        public const string Network1Ipaddress = "VirtualMachine.Network1.Ipaddress";
       
        public const string Network1SubnetMask = "VirtualMachine.Network1.SubnetMask";
        
        public const string Network1DefaultGateway = "VirtualMachine.Network1.DefaultGateway";
        
        public const string Network1DnsSuffix = "VirtualMachine.Network1.DnsSuffix";
        
        public const string Network1DnsSearchDomain1 = "VirtualMachine.Network1.DnsSearchDomain1";
        
        public const string Network1DnsSearchDomain2 = "VirtualMachine.Network1.DnsSearchDomain2";
       
        public const string Network1DnsServer1 = "VirtualMachine.Network1.DnsServer1";
        
        public const string Network1DnsServer2 = "VirtualMachine.Network1.DnsServer2";
        
        public const string Network1WinsServer1 = "VirtualMachine.Network1.WinsServer1";
        
        public const string Network1WinsServer2 = "VirtualMachine.Network1.WinsServer2";
      
        /// <summary>
        /// This mirrors MacAddress0Type, using index 1.
        /// </summary>
        public const string MacAddress1Type = "VirtualMachine.Network1.MacAddressType";

        /// <summary>
        /// The mac address1
        /// </summary>
        public const string MacAddress1 = "VirtualMachine.Network1.MacAddress";
        
        /// <summary>
        /// path to the vmx file for cloning and also the name of the vm if no CloneSpec
        /// </summary>
        public const string CloneFrom = "CloneFrom";

        /// <summary>
        /// The clone specification
        /// </summary>
        public const string CloneSpec = "CloneSpec";

        /// <summary>
        /// The resource pool
        /// </summary>
        public const string ResourcePool = "Infrastructure.ResourcePool.Name";

        #region imaging properties
        /// <summary>
        /// The machine object ou
        /// </summary>
        public const string MachineObjectOU = "Infrastructure.Admin.MachineObjectOU";

        /// <summary>
        /// The default domain
        /// </summary>
        public const string DefaultDomain = "Infrastructure.Admin.DefaultDomain";

        /// <summary>
        /// The ad user
        /// </summary>
        public const string ADUser = "Infrastructure.Admin.ADUser";

        /// <summary>
        /// The ad password
        /// </summary>
        public const string ADPassword = "Infrastructure.Admin.ADPassword";

        /// <summary>
        /// The image path
        /// </summary>
        public const string ImagePath = "Image.WIM.Path";

        /// <summary>
        /// The image file
        /// </summary>
        public const string ImageFile = "Image.WIM.Name";

        /// <summary>
        /// The image index
        /// </summary>
        public const string ImageIndex = "Image.WIM.Index";

        /// <summary>
        /// The user
        /// </summary>
        public const string ImagedUser = "Image.Network.User";

        /// <summary>
        /// The password
        /// </summary>
        public const string ImagedPassword = "Image.Network.Password";

        /// <summary>
        /// The letter
        /// </summary>
        public const string ImagedLetter = "Image.Network.Letter";

        /// <summary>
        /// The name of the image.
        /// </summary>
        public const string ImageName = "Image.ISO.Name";

        /// <summary>
        /// The image store location.
        /// </summary>
        public const string ImageStoreLocation = "Image.ISO.Location";

        #endregion

        /// <summary>
        /// The sys prep key
        /// </summary>
        public const string SysPrepKey = "Sysprep.SectionName.Key";

        #region evteto properties

        /// <summary>
        /// The scsi type
        /// </summary>
        public const string scsitype = "EvteTo.SCSI.Type";

        /// <summary>
        /// The scsi sharing
        /// </summary>
        public const string scsisharing = "EvteTo.SCSI.Sharing";



        /// <summary>
        /// The diskmode
        /// </summary>
        public const string diskmode = "EvteTo.Disk.Mode";

        #endregion

        #region Model specific properties

        /// <summary>
        /// The msvs_bustype
        /// </summary>
        public const string msvs_bustype = "Msvs.Bus.Type";

        #endregion

        #region vs properties
        /// <summary>
        /// The constant is named for the folder, with a "EvteTo.VirtualCenter." key prefix.
        /// </summary>
        public const string EvteToFolder = "EvteTo.VirtualCenter.Folder";

        #endregion
        #region vc properties

        /// <summary>
        /// This key sits under "EvteTo.Memory.", apart from VirtualMachine.Memory.Size.
        /// </summary>
        public const string MemoryReservation = "EvteTo.Memory.Reservation";
        /// <summary>
        /// This key shares the VirtualCenter prefix with the folder key above.
        /// </summary>
        public const string EvteToOperatingSystem = "EvteTo.VirtualCenter.OperatingSystem";

        /// <summary>
        /// The vm ware network type.
        /// This is an optional parameter
        ///  available after vcac 6.1.1 
        /// </summary>
        public const string EvteToNetworkType = "EvteTo.Network.Type";

        #endregion

        /// <summary>
        /// The name of the template we created (make sure the machine MANAGED bit is CLEAR!!)
        /// </summary>
        public const string TemplateName = "VirtualMachine.Template.Name";
        /// <summary>
        /// the template property has one of three valid values, 0 = not a template, 1 = temporary template, 2 = permanent template
        /// </summary>
        public const string IsTemplate = "VirtualMachine.IsTemplate";

        /// <summary>
        /// HypervisorOsType as reported by VirtualCenter  1 == Windows, 2 == Linux  
        /// </summary>
        public const string GuestFamily = "VirtualMachine.GuestFamily";

        /// <summary>
        /// Guest operating system specification for newly created machine based on template   ie. "Windows 2008" or "Linux CentOS 4"
        /// </summary>
        public const string GuestFullName = "VirtualMachine.OS.Name";

        /// <summary>
        /// The MANAGED flag for the machine, if true, the machine is believed to be managed by VRM and certain operations may be denied by VRM
        /// </summary>
        public const string VrmManaged = "VirtualMachine.VrmManaged";

        /// <summary>
        /// The state of the virtual machine - must be one of Suspended, Running, Off
        /// </summary>
        public const string State = "VirtualMachine.State";

        /// <summary>
        /// The name of the datastore
        /// </summary>
        public const string DataStore = "VirtualMachine.DataStore";

        /// <summary>
        /// The host reservation name.
        /// </summary>
        public const string HostReservationName = "VirtualMachine.HostReservationName";

        /// <summary>
        /// For differencing disks, this is the path to the parent disk
        /// </summary>
        public const string MsvsDifferencingParentPath = "VirtualMachine.Disk0.ParentPath";
    }

    /// <summary>
    /// Provisioning Manager HostPropertyNames
    /// </summary>
    public class HostPropertyNames
    {
        /// <summary>
        /// This key equals ReservationPropertyNames.HostName. Mixing both sets in one dictionary
        /// would make the two collide.
        /// </summary>
        public const string Name = "HostName";

        /// <summary>
        /// The key starts with a lowercase letter, so exact-match lookups must keep that case.
        /// </summary>
        public const string DataCenterName = "dataCenterName";

        /// <summary>
        /// this is the guid
        /// </summary>
        public const string UUID = "UUID";

        /// <summary>
        /// This is a dotted path under HostSystem. The shorter UUID key below is a separate entry.
        /// </summary>
        public const string HostUuid = "HostSystem.hardware.systemInfo.uuid";

        /// <summary>
        /// The key is a bare name with no prefix.
        /// </summary>
        public const string IsCluster = "IsCluster";

        public const string Vendor = "Vendor";

        public const string Model = "Model";

        public const string VMotionEnabled = "VMotionEnabled";

        /// <summary>
        /// The key "Memory.Size" differs from the VM key "VirtualMachine.Memory.Size".
        /// </summary>
        public const string MemorySize = "Memory.Size";

        public const string OsName = "OS.Name";

        public const string OsVendor = "OS.Vendor";

        public const string OsVersion = "OS.Version";

        public const string CpuModel = "Cpu.Model";

        /// <summary>
        /// The cpu clock
        /// </summary>
        public const string CpuClock = "Cpu.Clock";

        /// <summary>
        /// The cpu count
        /// </summary>
        public const string CpuCount = "Cpu.Count";

        /// <summary>
        /// The cpu cores
        /// </summary>
        public const string CpuCores = "Cpu.Cores";

        /// <summary>
        /// The name of the entitlement group this machine belongs to (if any)
        /// </summary>
        public const string GroupName = "GroupName";

        /// <summary>
        /// The enterprise admin group name for this machine
        /// </summary>
        public const string EnterpriseAdminGroup = "EnterpriseAdminGroup";

        /// <summary>
        /// The cost profile for this machines
        /// </summary>
        public const string CostProfile = "CostProfile";

        /// <summary>
        /// The description of this machine
        /// </summary>
        public const string Description = "HostDescription";


        /// <summary>
        /// The name of the proxy agent to use when managing this machine
        /// </summary>
        public const string ProxyAgent = "ProxyAgent";
    }

    /// <summary>
    /// Reservation keys. HostReservationName maps to just "Name", and Path maps to "StoragePath".
    /// </summary>
    public class ReservationPropertyNames
    {
        public const string DiskSize = "DiskSize";
        public const string Enabled = "Enabled";
        /// <summary>
        /// This is the same string as HostPropertyNames.GroupName.
        /// </summary>
        public const string GroupName = "GroupName";
        public const string HostName = "HostName";
        public const string HostReservationName = "Name";
        public const string MemorySize = "MemorySize";
        /// <summary>
        /// The lowercase "n" is part of the key and must match exactly.
        /// </summary>
        public const string Networkname = "Networkname";
        public const string Path = "StoragePath";
        public const string Priority = "Priority";
        public const string ResourcePool = "ResourcePool";
        public const string VirtualMachineQuota = "VirtualMachineQuota";
    }
}
