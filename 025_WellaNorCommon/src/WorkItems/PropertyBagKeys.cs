using System;
using System.Linq;
using System.Text;

namespace WellaNor.Common.WorkItems
{
    /// <summary>Contains constant values that are use as keys in a WorkItem property bag.</summary>
    public static class PropertyBagKeys
    {
        /// <summary>The linux script that was run to determine if linux was built successfully.</summary>
        public const string LinuxExternalScriptName = "Linux.ExternalScript.Name";

        /// <summary>The name of the virtual machine.</summary>
        public const string VirtualMachineName = "VirtualMachine.Admin.Name";

        /// <summary>Determines if SysPrep should be used to customize the guest os or if we should wait for a evteto readycustom event.</summary>
        public const string UseGuestAgent = "VirtualMachine.Admin.UseGuestAgent";

        /// <summary>If the OS does not support running sysprep with guest agent method, this is how many seconds the agent waits before attempting to customize the guest OS.</summary>
        public const string CustomizeOSDelay = "VirtualMachine.Admin.CustomizeGuestOSDelay";

        /// <summary>The customer supplied description of the virtual machine.</summary>
        public const string VirtualMachineDescription = "VirtualMachine.Admin.Description";

        /// <summary>The owner of the virtual machine.</summary>
        public const string VirtualMachineOwner = "VirtualMachine.Admin.Owner";

        /// <summary>The memory size of the virtual machine in megabytes.</summary>
        public const string VirtualMachineMemoryInMegaBytes = "VirtualMachine.Memory.Size";

        /// <summary>The number of processors for the virtual machine.</summary>
        public const string VirtualMachineNumberOfProcessors = "VirtualMachine.CPU.Count";

        /// <summary>The first (lowest numbered) disk of the VM.</summary>
        public const string VirtualMachineDisk0Size = "VirtualMachine.Disk0.Size";

        /// <summary>The prefix used for disks on the VM.</summary>
        public const string VirtualMachineDiskProperty = "VirtualMachine.Disk";

        /// <summary>The total disk size of the virtual machine.</summary>
        public const string VirtualMachineTotalDiskUsage = "VirtualMachine.Admin.TotalDiskUsage";

        /// <summary>The amount of space to initially use on disk, the system disk is grown to <see cref="VirtualMachineDisk0Size"/>.</summary>
        public const string VirtualMachineInitialSpaceUsed = "VirtualMachine.Admin.InitialSpaceUsed";

        /// <summary>The VM registration id.</summary>
        public const string VirtualMachineId = "VirtualMachine.Admin.ID";

        /// <summary>The UUID of the virtual machine.</summary>
        public const string VirtualMachineIdentity = "VirtualMachine.Admin.UUID";

        /// <summary>The DNS Name of the virtual machine.</summary>
        public const string VirtualMachineDnsName = "VirtualMachine.Admin.DnsName";

        /// <summary>The UUID of the virtual machine that this virtual machine was cloned from.</summary>
        public const string VirtualMachineParentIdentity = "VirtualMachine.Admin.ParentIdentity";

        /// <summary>The name of the template used to create the virtual machine.</summary>
        public const string TemplateName = "CloneFrom";

        /// <summary>The UUID of the template used to create the virtual machine.</summary>
        public const string TemplateIdentity = "Template.Admin.Identity";

        /// <summary>The name of the ResourcePool for the VM.</summary>
        public const string ResourcePoolName = "Infrastructure.ResourcePool.Name";

        /// <summary>The name of the customization specification.</summary>
        public const string SysprepName = "CloneSpec";

        /// <summary>Whether or not to power on after customization.</summary>
        public const string CustomizePowerOn = "VirtualMachine.Sysprep.PowerOn";

        /// <summary>The UUID of the agent that will be responsible for work on the virtual machine.</summary>
        public const string AgentIdentity = "VirtualMachine.Admin.AgentID";

        /// <summary>The name of the host on which the virtual machine will run.</summary>
        public const string VirtualMachineHost = "VirtualMachine.Admin.Hostname";

        /// <summary>The pool where the virtual machine should reside.</summary>
        public const string VirtualMachinePoolName = "VirtualMachine.Admin.ClusterName";

        /// <summary>The UUID of the host on which the virtual machine will run.</summary>
        public const string HostIdentity = "VirtualMachine.Admin.HostIdentity";

        /// <summary>The UUID of the host on which the virtual machine will run.</summary>
        public const string HostUuid = "HostSystem.hardware.systemInfo.uuid";

        /// <summary>Indicates whether the build failed.</summary>
        public const string VirtualMachineFailedToBuild = "VirtualMachine.Admin.BuildFailure";

        /// <summary>Indicates whether or not this deployment is a cluster.</summary>
        public const string IsCluster = "IsCluster";

        /// <summary>A file to place on the floppy image of the VM for additional configuration.</summary>
        public const string AttachmentFile = "VirtualMachine.Admin.Attachment";

        #region Rename Vm
        /// <summary>The directory to move vm to.</summary>
        public const string RenameVmTargetDirectory = "VirtualMachine.RenameVM.TargetDirectory";

        /// <summary>The name to rename the virtual machine and directory to.</summary>
        public const string RenameVmTargetName = "VirtualMachine.RenameVM.TargetName";

        /// <summary>The most recent base/parent image of the virtual machine.</summary>
        public const string CloneImageName = "VirtualMachine.Disk.CloneImage";
        #endregion

        #region ManagementEndpoint
        /// <summary>The name of the hypervisor managing the virtual machine.</summary>
        public const string ManagementEndpointName = "VirtualMachine.ManagementEndpoint.Name";

        /// <summary>The UUID of the hypervisor managing the virtual machine.</summary>
        public const string ManagementEndpointIdentity = "VirtualMachine.ManagementEndpoint.Identity";

        /// <summary>The URI of the hypervisor managing the virtual machine.</summary>
        public const string ManagementEndpointEndpoint = "VirtualMachine.ManagementEndpoint.Endpoint";

        /// <summary>Forms ManagementEndponint.Endpoint{0} keys.</summary>
        public static string FormManagementEndpointEndpoint(int count) { return string.Format("{0}{1}", ManagementEndpointEndpoint, count); }
        #endregion

        #region Storage

        /// <summary>The name of the storage location where the virtual machine should reside.</summary>
        public const string StoragePoolName = "VirtualMachine.Storage.Name";

        /// <summary>The name of the storage location where the virtual machine will be archived.</summary>
        public const string StorageArchiveName = "VirtualMachine.Storage.ArchiveName";

        /// <summary>Indicates whether the virtual machine should be thin provisioned when built.</summary>
        /// <remarks>This is the name of a private "read write" property that isn't saved in the repository.</remarks>
        public const string ThinProvision = "VirtualMachine.Admin.ThinProvision";

        /// <summary>The amount of free space in with the target virtual machine storage pool.</summary>
        public const string StoragePoolFreeMegaBytes = "VirtualMachine.Storage.FreeCapacityMB";

        /// <summary>The amount of free space in with the used virtual machine storage pool.</summary>
        public const string UsedStoragesByVirtualMachineFreeMegaBytes = "VirtualMachine.UsedStorages.FreeCapacityMB";

        /// <summary>The amount of free space in the move target virtual machine storage pool.</summary>
        public const string StoragePoolMoveTargetFreeMegaBytes = "VirtualMachine.Storage.MoveTargetFreeCapacityMB";
        #endregion

        #region IsoImage
        /// <summary>The name of the storage location where the virtual machine's ISO image resides.</summary>
        public const string IsoImageStoragePoolName = "Image.ISO.Location";

        /// <summary>The path to the ISO image that contains the files needed to install the virtual machine's operating system.</summary>
        public const string IsoImageName = "Image.ISO.Name";
        #endregion

        #region Mount CD
        /// <summary>A flag whether or not the agent should add the virtual machine's ISO image as a virtual CD-ROM device.</summary>
        public const string AttachCdRomDeviceToVirtualMachine = "VirtualMachine.CDROM.Attach";
        #endregion

        #region Customize
        /// <summary>
        /// When using Sysprep, this key allows the workflow shell to wait for the WaitComplete work item to skip waiting until the OS is complete.
        /// </summary>
        public const string CustomizeWaitComplete = "VirtualMachine.Customize.WaitComplete";
        #endregion

        #region Connection configuration
        /// <summary>The DNS or IP address to be used for the remote console.</summary>
        public const string ConnectAddress = "VirtualMachine.Admin.ConnectAddress";
        #endregion

        #region Virtual Machine Name Completion
        /// <summary>Whether or not Name Completion is enabled for the virtual machine.</summary>
        public const string NameCompletion = "VirtualMachine.Admin.NameCompletion";
        #endregion

        /// <summary>The instance type for an EC2 instance.</summary>
        public const string AmazonInstanceType = "Amazon.EC2.InstanceType";

        /// <summary>A cryptographic key pair used to encrypt virtual machine logons.</summary>
        public const string AmazonKeyPairName = "Amazon.EC2.KeyPair";

        /// <summary>Firewall configuration to use for virtual machines.</summary>
        public const string AmazonSecurityGroup = "Amazon.EC2.SecurityGroup";

        /// <summary>External DNS name.</summary>
        public const string AmazonPublicDns = "Amazon.EC2.PublicDns";

        /// <summary>Internal DNS name.</summary>
        public const string AmazonPrivateDns = "Amazon.EC2.PrivateDns";

        #region EvteTo Virtual Role Manager specific constants
        /// <summary>Default vcenter folder for user desktops.</summary>
        public const string DefaultEvteToVirtualCenterFolder = "VRM";

        /// <summary>Default vcenter quarantine folder for quarantined desktops.</summary>
        public const string DefaultQuarantineVirtualCenterFolder = "VRMQuarantine";

        /// <summary>Virtual center folder for vm</summary>
        public const string EvteToVirtualCenterFolder = "EvteTo.VirtualCenter.Folder";

        /// <summary>Operating system type used for this vm.</summary>
        public const string EvteToOperatingSystem = "EvteTo.VirtualCenter.OperatingSystem";

        /// <summary>Virtual machine's network type. Either vmxnet3 or flexible.</summary>
        public const string EvteToNetworkType = "EvteTo.Network.Type";

        /// <summary>Virtual machine's SCSI adapter type. Either lsilogic or buslogic.</summary>
        public const string EvteToScsiAdapter = "EvteTo.SCSI.Type";

        /// <summary>Virtual machine's SCSI bus sharing mode. Enum of none, physicalSharing, virtualSharing.</summary>
        public const string EvteToScsiSharing = "EvteTo.SCSI.Sharing";

        /// <summary>Virtual machine's memory reservation in MB.</summary>
        public const string EvteToMemoryReservation = "EvteTo.Memory.Reservation";

        /// <summary>
        /// The {0} placeholder takes the attribute index, so FormEvteToAttributeName(3) yields
        /// "EvteTo.Attribute3.Name"; the template stays private so every caller goes through the
        /// two builder methods.
        /// </summary>
        private const string EvteToAttributeNameTemplate = "EvteTo.Attribute{0}.Name";
        /// <summary>
        /// Paired with the name template by index: FormEvteToAttributeValue(3) yields
        /// "EvteTo.Attribute3.Value", and a reader matches name and value by using the same offset
        /// for both.
        /// </summary>
        private const string EvteToAttributeValueTemplate = "EvteTo.Attribute{0}.Value";
        #endregion

        /// <summary>Virtual machine's vSphere virtual hardware version.</summary>
        public const string EvteToHardwareVersion = "EvteTo.Hardware.Version";

        /// <summary>Virtual machine's network type. Either vmxnet3 or flexible.</summary>
        public const string HyperVNetworkType = "HyperV.Network.Type";

        /// <summary>
        /// Specifier for virtual machine based properties which need to
        /// be saved in the property bag.
        /// This is one component in the name of the property and
        /// uniquely identifies the type (disk, nic).
        /// </summary>
        public const string VirtualMachineSpecifier = "VirtualMachine";

        /// <summary>
        /// Specifier for image based properties which need to
        /// be saved in the property bag.
        /// This is one component in the name of the property and
        /// identifies it as an image specific attribute.
        /// </summary>
        private const string ImageSpecifier = "Image";

        /// <summary>
        /// Specifier for disk-based properties which need to
        /// be saved in the property bag.
        /// This is one component in the name of the property and
        /// uniquely identifies the type (disk).
        /// </summary>
        private const string DiskType = "Disk";

        /// <summary>
        /// Specifier for network interface card-based properties which
        /// need to be saved in the property bag.
        /// This is one component in the name of the property and
        /// uniquely identifies the type (nic).
        /// </summary>
        public const string NetworkInterfaceCardType = "Network";

        /// <summary>
        /// Specifier for software profile-based properties which must be
        /// saved in the property bag.
        /// This is one component in the name of the property and
        /// uniquely identifies the type (software).
        /// </summary>
        public const string Software = "Software";
        /// <summary>
        /// Base of the property name for the size of a disk.
        /// </summary>
        public const string SizeProperty = "Size";

        /// <summary>
        /// Property name which indicates fixed (or dynamic) disk type.
        /// </summary>
        public const string IsFixedProperty = "IsFixed";

        /// <summary>
        /// Property which contains the name of the redundant storage location
        /// on which the disk will ultimately be hosted
        /// </summary>
        public const string StorageProperty = "Storage";

        /// <summary>
        /// Property which contains Storage Reservation policy which should be used
        /// to fulfill storage location for each disk
        /// </summary>
        public const string StorageReservationPolicyProperty = "StorageReservationPolicy";

        /// <summary>
        /// Property to indicate the Storage Reservation Policy Mode of any disk with a StorageReservationPolicy
        /// </summary>
        public const string StorageReservationPolicyModeProperty = "StorageReservationPolicyMode";

        /// <summary>
        /// Value to indicate of StorageReservationPolicyMode of NotExact
        /// </summary>
        public const string StorageReservationPolicyModeNotExact = "NotExact";

        /// <summary>
        /// Property name which contains name of a disk.
        /// </summary>
        public const string NameProperty = "Name";

        /// <summary>
        /// Property name which contains the UUID of a disk as it is known to the storage.
        /// </summary>
        public const string UUIDProperty = "UUID";

        /// <summary>
        /// Property name which contains the external disk UUID of a disk as it is known to storage.
        /// </summary>
        public const string ExternalIDProperty = "ExternalID";

        /// <summary>
        /// Property which is a file path to the primary created during a delta update.
        /// </summary>
        public const string DeviceIDProperty = "DeviceID";

        /// <summary>
        /// Property which is a drive letter which will be applied to the drive after creation.
        /// </summary>
        public const string LetterProperty = "Letter";

        /// <summary>
        /// Property which is a label that will be applied to the drive after creation.
        /// </summary>
        public const string LabelProperty = "Label";

        /// <summary>
        /// Property which is a filesystem type (NTFS, FAT32, EXT3, EXT4) that will be applied to the drive after creation.
        /// </summary>
        public const string FilesystemProperty = "Filesystem";

        /// <summary>
        /// Property which contains a description of the device.
        /// </summary>
        public const string DescriptionProperty = "Description";

        /// <summary>
        /// Property name which contains the ID of the software profile item which
        /// will be installed on the virtual machine.
        /// </summary>
        public const string IDProperty = "ID";

        /// <summary>
        /// Property name which contains the profile item ID of a software profile
        /// item which will be installed on the virtual machine.
        /// </summary>
        public const string ProfileItemIDProperty = "ProfileItemID";

        /// <summary>
        /// Property name which contains the path to the ISO image on which the
        /// script for the software profile item which will be installed on the
        /// virtual machine can be found.
        /// </summary>
        public const string ISOLocationProperty = "ISOLocation";

        /// <summary>
        /// Property name which contains the path to the ISO image on which the
        /// script for the software profile item which will be installed on the
        /// virtual machine can be found.
        /// </summary>
        public const string ISONameProperty = "ISOName";

        /// <summary>
        /// Property name which contains the path to the script for the software
        /// profile item which will be installed on the virtual machine.
        /// </summary>
        public const string ScriptPathProperty = "ScriptPath";

        /// <summary>
        /// Property name which contains the specified MAC address type (dynamic or static) of a network interface card.
        /// </summary>
        public const string MacAddressTypeProperty = "MacAddressType";

        /// <summary>
        /// Property name which contains the MAC address of a network interface card.
        /// </summary>
        public const string MacAddressProperty = "MacAddress";

        /// <summary>
        /// Property name which contains the IP address of a network interface card.
        /// </summary>
        public const string AddressProperty = "Address";

        /// <summary>
        /// Property name which contains the Subnet mask of a network interface card.
        /// </summary>
        public const string SubnetMaskProperty = "SubnetMask";

        /// <summary>
        /// Property name which contains the Gateway IP address of a network interface card.
        /// </summary>
        public const string GatewayProperty = "Gateway";

        /// <summary>
        /// Property name which contains the Primary DNS IP address of a network interface card.
        /// </summary>
        public const string PrimaryDnsProperty = "PrimaryDns";

        /// <summary>
        /// Property name which contains the Secondary DNS IP address of a network interface card.
        /// </summary>
        public const string SecondaryDnsProperty = "SecondaryDns";

        /// <summary>
        /// Property name which contains the Primary WINS IP address of a network interface card.
        /// </summary>
        public const string PrimaryWinsProperty = "PrimaryWins";

        /// <summary>
        /// Property name which contains the Secondary WINS IP address of a network interface card.
        /// </summary>
        public const string SecondaryWinsProperty = "SecondaryWins";

        /// <summary>
        /// Property name which contains the DNS Suffix of a network interface card.
        /// </summary>
        public const string DnsSuffixProperty = "DnsSuffix";

        /// <summary>
        /// Property name which contains the DNS Search Suffixes of a network interface card. The property should be comma delimited.
        /// </summary>
        public const string DnsSearchSuffixesProperty = "DnsSearchSuffixes";

        /// <summary>
        /// Property name which contains the Profile Name of a network interface card.
        /// </summary>
        public const string ProfileNameProperty = "ProfileName";

        /// <summary>
        /// Property name which contains the VLAN port ID of a network interface card.
        /// </summary>
        public const string PortIDProperty = "PortID";

        /// <summary>
        /// Defines type of the virtual of machine to determine which deployment worklows process this request. Typically they do so
        /// on types expressed in the corresponding VirtualMachineBase derived classes.
        /// </summary>
        public const string VdiType = "VirtualMachine.VDI.Type";

        /// <summary>
        /// Represents Active Directory server name. Used by <see cref="VirtualMachineBase.WaitForDomainPublication"/>
        /// to verify presence of a virtual machine in AD database.
        /// </summary>
        public const string VdiServerName = "VDI.Server.Name";

        /// <summary>
        /// Represents the VDI server web site.
        /// </summary>
        public const string VdiWebsite = "VDI.Server.WebSite";

        /// <summary>
        /// Contains the name of AD server group in case the group has more than one member.
        /// </summary>
        public const string VdiServerGroup = "VDI.Server.Group";

        /// <summary>
        /// Defines timeout interval in minutes for LDAP query [in ticks] used to verify presence of a virtual machine in AD  database.
        /// Used by <see cref="VirtualMachineBase.WaitForDomainPublication"/> to verify presence of a virtual machine in AD  database.
        /// </summary>
        /// <remarks>
        /// This is an optional property and it defaults to 5 minutes (default AD time-out value of 2 minutes accounts for network
        /// communication delays).
        /// </remarks>
        public const string VdiActiveDirectoryInterval = "VDI.ActiveDirectory.Interval";

        /// <summary>
        /// Defines time-out interval in minutes for LDAP query [in ticks] used to verify presence of a virtual machine in AD  database.
        /// Used by <see cref="VirtualMachineBase.WaitForDomainPublication"/> to verify presence of a virtual machine in AD  database.
        /// </summary>
        /// <remarks>
        /// This is an optional property and it defaults to 420 minutes (7 hours). This only overrides the VBA.Timeout if it is 
        /// longer than 90 minutes (1.5 hours).
        /// </remarks>
        public const string VdiActiveDirectoryTimeout = "VDI.ActiveDirectory.Timeout";

        /// <summary>
        /// Defines maximum delay time in minutes when workflow waits for domain publication.  This will
        /// start on the first check and end when AD timeout is exceeded. This parameter is optional and
        /// defaults to 7 hours (20 minutes longer than default timeout) when it is not supplied or missing in the PB.
        /// The absolute maximum delay is 3X the AD Timeout.
        /// </summary>
        public const string VdiActiveDirectoryDelay = "VDI.ActiveDirectory.Delay";

        /// <summary>
        /// Defines type of the virtual of machine to determine which deployment worklows process this request. Typically they do so
        /// on types expressed in the corresponding VirtualMachineBase derived classes.
        /// </summary>
        public const string EpiType = "VirtualMachine.EPI.Type";

        /// <summary>
        /// Represents EPI server name.
        /// </summary>
        public const string EpiServerName = "EPI.Server.Name";

        /// <summary>
        /// Represents EPI vDisk name.
        /// </summary>
        public const string EpiServerVDiskName = "EPI.Server.VDiskName";

        /// <summary>
        /// Pre-Provisioning script that will execute before the deployment workflow.
        /// </summary>
        public const string VbPreProvisioningScript = "VbScript.PreProvisioning.Name";

        /// <summary>
        /// Post-Provisioning script that will execute after the deployment workflow.
        /// </summary>
        public const string VbPostProvisioningScript = "VbScript.PostProvisioning.Name";

        /// <summary>
        /// Un-Provisioning script that will execute after the unprovision workflow.
        /// </summary>
        public const string VbUnProvisioningScript = "VbScript.UnProvisioning.Name";

        /// <summary>
        /// Represents Quest server name, for use with Quest being on a separate server from the database.
        /// </summary>
        public const string QuestServerName = "Quest.Server.Name";

        /// <summary>
        /// Booker email for package application request.
        /// </summary>
        public const string VrmPackageApplicationsRequestEmail = "Vrm.PackageApplicationsRequest.Email";

        /// <summary>
        /// Booker email for security card request.
        /// </summary>
        public const string VrmSecurityCardRequestEmail = "Vrm.SecurityCardRequest.Email";

        /// <summary>
        /// Booker email to confirm user is done with access request.
        /// </summary>
        public const string VrmConfirmDesktopEmail = "Vrm.ConfirmDesktop.Email";

        /// <summary>
        /// Booker status of users confirmation they are done with remote access request.
        /// </summary>
        public const string VrmConfirmDesktopStatus = "Vrm.ConfirmDesktop.Status";

        /// <summary>
        /// The initial lease duration in days for a vm created by the booker.
        /// </summary>
        public const string VirtualMachineInitialLeaseDurationDays = "VirtualMachine.InitialLease.DurationDays";

        /// <summary>
        /// The remaining lease duration in days for a vm created by the booker.
        /// </summary>
        public const string VirtualMachineLeaseDays = "VirtualMachine.LeaseDays";

        /// <summary>
        /// The options within diskpart's "format" command. [points to post-deployment workflow step.]
        /// If no parameter is specified, use "quick" format option.
        /// This is the name of a "write only" property used only for xml parsing of profile command object
        /// </summary>
        public const string FormatOptions = "Command.Format.Options";

        /// <summary>
        /// The options within "diskpart.exe."
        /// If no parameter is specified, use "nowait" format option.
        /// This is the name of a "write only" property used only for xml parsing of profile command object
        /// </summary>
        public const string DiskPartOptions = "Command.DiskPart.Options";

        /// <summary>
        /// path to script used for diskpart executeable.
        /// If no parameter is specified, use "&lt;virtualMachine name&gt;\script.txt".
        /// This is the name of a "write only" property used only for xml parsing of profile command object
        /// </summary>
        public const string DiskPartPathName = "Command.DiskPart.PathName";
        
        /// <summary>
        /// Describes how to boot this vm. Forces boot order on vsphere
        /// Only used in creation. Not saved in the repository. values must match boot_device enum in VirtualMachineRequest.idl
        /// </summary>
        public const string BootOrder = "VirtualMachine.Admin.BootOrder";

        /// <summary>
        /// Used to determine if we should decrypt the passwords in the property bag
        /// </summary>
        public const string PasswordsEncrypted = "VirtualMachine.Admin.EncryptPasswords";
        
        /// <summary>
        /// The identity of the NetApp management endpoint.
        /// </summary>
        public const string NetAppEndpointIdentity = "NetApp.ManagementEndpoint.Identity";
	
        /// <summary>Points to data center to which this vm is deployed.</summary>
        public const string VrmDataCenterLocation = "Vrm.DataCenter.Location";

        /// <summary> Represents command to call by Vrm.Software.Nunit </summary>
        public const string VrmSoftwareCommand = "Vrm.Software.Command";

        /// <summary> Points to directory containing software. </summary>
        public const string LoadSoftware = "LoadSoftware";

        /// <summary> Points to Uri of the Proxy Machine Agent that could be used to find VirtualMachine the Agent controls.</summary>
        public const string VrmProxyAgentUri = "Vrm.ProxyAgent.Uri";

        /// <summary>The unique identity of a snapshot.</summary>
        public const string SnapshotIdentity = "Vrm.Snapshot.GUID";

        /// <summary>The name of the snapshot.</summary>
        public const string SnapshotName = "Vrm.Snapshot.Name";

        /// <summary>The description of the snapshot.</summary>
        public const string SnapshotDescription = "Vrm.Snapshot.Description";

        /// <summary>Indication of whether the snapshot is current or not.</summary>
        public const string SnapshotActive = "Vrm.Snapshot.Active";

        /// <summary>Used to report the disk size of a snapshot.</summary>
        public const string StateReportSnapshotSize = "Vrm.Snapshot.Size";

        /// <summary>Points to the pool the vm should be added to into Atlantis after a successful build.</summary>
        public const string AtlantisPoolName = "Atlantis.Pool.Name";

        /// <summary>Points to the Citrix Server the vm is cloned from</summary>
        public const string AtlantisServerName = "Atlantis.Server.Name";

        /// <summary>Points to the Atlantis Server the pool is located in</summary>
        public const string AtlantisSAServerName = "Atlantis.SAServer.Name";

        /// <summary>Points to the username used for an Atlantis server the pool is located in</summary>
        public const string AtlantisUserName = "Atlantis.Credentials.Username";

        /// <summary>Points to the password used for an Atlantis server the pool is located in</summary>
        public const string AtlantisPassword = "Atlantis.Credentials.Password";

        /// <summary>Points whether to enable the Hyper-V Generation 2 Viridian extension.</summary>
        public const string XenPlatformViridian = "Xen.Platform.Viridian";

        /// <summary>
        /// Provides the proper specifier for a property bag key.
        /// </summary>
        /// <param name="specifier">The keys specifier. (Virtual Machine, or Image).</param>
        /// <param name="type">The type of the key. (Disk, or Network).</param>
        /// <param name="property">The special property for that key.</param>
        /// <returns></returns>
        private static string FormPropertyBagKey(string specifier, string type, string property)
        {
            // Every device key has exactly three dot-separated parts, for example
            // "VirtualMachine.Disk0.Size"; a null part is formatted as an empty string, giving a
            // key such as "VirtualMachine..Size".
            return string.Format("{0}.{1}.{2}", specifier, type, property);
        }

        /// <summary>
        /// Forms a numbered device type string for a given count.
        /// </summary>
        /// <param name="deviceType">The device type to turn into a count.</param>
        /// <param name="deviceNumber">The number (order) to attach to the device type.</param>
        /// <returns></returns>
        private static string FormNumberedDeviceType(string deviceType, int deviceNumber)
        {
            // The number is appended with no separator, so disk 0 becomes "Disk0" and NIC 12
            // becomes "Network12"; a negative number yields "Disk-1" because nothing checks the
            // range.
            return string.Format("{0}{1}", deviceType, deviceNumber);
        }

        /// <summary>
        /// Forms a specific Virtual Machine device key for the property bag from the device properties map.
        /// </summary>
        /// <param name="deviceType">The type of the device.</param>
        /// <param name="deviceProperty">The property of the device.</param>
        /// <param name="deviceNumber">The number of the device.</param>
        /// <returns></returns>
        private static string FormVirtualMachineDeviceKey(string deviceType, string deviceProperty, int deviceNumber)
        {
            // The device number belongs on the type part and not on the property part, so the key
            // is "VirtualMachine.Disk1.Label" and not "VirtualMachine.Disk.Label1".
            var numberedDeviceType = FormNumberedDeviceType(deviceType, deviceNumber);
            // The specifier is always "VirtualMachine" here, so every disk and NIC key built by
            // this class begins "VirtualMachine.".
            return FormPropertyBagKey(VirtualMachineSpecifier, numberedDeviceType, deviceProperty);
        }

        /// <summary>
        /// Forms a spefific Image device key for the property bag from the device properties map.
        /// </summary>
        /// <param name="type">The type of the device.</param>
        /// <param name="property">The property of the device</param>
        /// <returns></returns>
        private static string FormPropertyBagImageKey(string type, string property)
        {
            // Produces keys such as "Image.<type>.<property>" with no device number.
            return FormPropertyBagKey(ImageSpecifier, type, property);
        }

        /// <summary>
        /// Forms a specific disk key for the property bag from the device properties map.
        /// </summary>
        /// <param name="deviceProperty">The property of the device.</param>
        /// <param name="deviceNumber">The number of the device.</param>
        /// <returns></returns>
        private static string FormDiskDeviceKey(string deviceProperty, int deviceNumber)
        {
            // With DiskType "Disk", FormDiskDeviceKey("Size", 0) gives
            // "VirtualMachine.Disk0.Size", the same string as VirtualMachineDisk0Size; both must
            // stay in step if the format changes.
            return FormVirtualMachineDeviceKey(DiskType, deviceProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk name key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskNameKey(int deviceNumber)
        {
            return FormDiskDeviceKey(NameProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk Short Device ID key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskDeviceIDKey(int deviceNumber)
        {
            return FormDiskDeviceKey(DeviceIDProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk UUID used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskUUIDKey(int deviceNumber)
        {
            return FormDiskDeviceKey(UUIDProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk External ID used in the property bag.
        /// This devicetype is required to pass knowing which disk to delete from the NetApp on unprovision.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskExternalIDKey(int deviceNumber)
        {
            // Gives "VirtualMachine.Disk<n>.ExternalID", for example
            // "VirtualMachine.Disk2.ExternalID" for disk 2.
            return FormDiskDeviceKey(ExternalIDProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk description key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskDescriptionKey(int deviceNumber)
        {
            return FormDiskDeviceKey(DescriptionProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk size key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskSizeKey(int deviceNumber)
        {
            return FormDiskDeviceKey(SizeProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk type (Fixed or Dynamic) key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskIsFixedKey(int deviceNumber)
        {
            return FormDiskDeviceKey(IsFixedProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk's storage location name key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskStorageKey(int deviceNumber)
        {
            return FormDiskDeviceKey(StorageProperty, deviceNumber);
        }

        /// <summary>
        /// Build the key of the name of the datastore cluster a disk is on, used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskStorageClusterNameKey(int deviceNumber)
        {
            return FormDiskDeviceKey("Storage.Cluster.Name", deviceNumber);
        }

        /// <summary>
        /// Build the key of the external reference id of the datastore cluster a disk is on, used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskStorageClusterExtrnalReferenceIdKey(int deviceNumber)
        {
            return FormDiskDeviceKey("Storage.Cluster.ExternalReferenceId", deviceNumber);
        }

        /// <summary>
        /// Get/set the disk's storage reservation policy key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskStorageReservationPolicyKey(int deviceNumber)
        {
            return FormDiskDeviceKey(StorageReservationPolicyProperty, deviceNumber);
        }

        /// <summary>
        /// Get/set the disk's storage reservation policy mode key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskStorageReservationPolicyModeKey(int deviceNumber)
        {
            return FormDiskDeviceKey(StorageReservationPolicyModeProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk drive letter key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskLetterKey(int deviceNumber)
        {
            return FormDiskDeviceKey(LetterProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk drive label key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskLabelKey(int deviceNumber)
        {
            return FormDiskDeviceKey(LabelProperty, deviceNumber);
        }

        /// <summary>
        /// Build the disk filesystem key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormDiskFilesystemKey(int deviceNumber)
        {
            return FormDiskDeviceKey(FilesystemProperty, deviceNumber);
        }


        /// <summary>
        /// Build the disk's EvteTo Disk Mode key used in the property bag.
        /// Uses a hardcoded keyname (cannot be changed), which conflicts with the general pattern the other disk property bag keys follow
        /// (Disk.DiskType#.Property instead of Disk#.DiskType.Property).
        /// </summary>
        /// <param name="deviceNumber">The disk number.</param>
        /// <returns></returns>
        public static string FormEvteToDiskModeKey(int deviceNumber)
        {
            // The property part is the literal "EvteToType" and not a named constant, so disk 1
            // gives "VirtualMachine.Disk1.EvteToType"; this key name is fixed and cannot be
            // renamed.
            return FormDiskDeviceKey("EvteToType", deviceNumber);
        }

        /// <summary>
        /// Build the key from which all software profile items can be built.
        /// </summary>
        /// <returns>The key from which all software profile items can be built.</returns>
        public static string SoftwareProfileItemKeyStart()
        {
            // Returns "VirtualMachine.Software" with no number or trailing dot, so a prefix match
            // on it also matches keys for every numbered item, such as
            // "VirtualMachine.Software0.Name".
            return string.Format("{0}.{1}", VirtualMachineSpecifier, Software);
        }
        
        /// <summary>
        /// Build the software profile item script path key used in the property bag.
        /// </summary>
        /// <param name="serialOrder">The software profile item's serial order.</param>
        /// <returns>The software profile item script path key used in the property bag.</returns>
        public static string FormSoftwareProfileItemScriptPath(int serialOrder)
        {
            // The serial order becomes part of the type, so item 2 gives
            // "VirtualMachine.Software2.ScriptPath"; items are told apart only by this number.
            return FormPropertyBagKey(
                VirtualMachineSpecifier,
                FormNumberedDeviceType(Software, serialOrder),
                ScriptPathProperty);
        }
        
        /// <summary>
        /// Build the software profile item ID key used in the property bag.
        /// </summary>
        /// <param name="serialOrder">The software profile item's serial order.</param>
        /// <returns>The software profile item ID key used in the property bag.</returns>
        public static string FormSoftwareProfileItemID(int serialOrder)
        {
            return FormPropertyBagKey(
                VirtualMachineSpecifier,
                FormNumberedDeviceType(Software, serialOrder),
                ProfileItemIDProperty);
        }

        /// <summary>
        /// Build the software profile item ISO location key used in the property bag.
        /// </summary>
        /// <param name="serialOrder">The software profile item's serial order.</param>
        /// <returns>The software profile item ISO location key used in the property bag.</returns>
        public static string FormSoftwareProfileItemISOLocation(int serialOrder)
        {
            return FormPropertyBagKey(
                VirtualMachineSpecifier,
                FormNumberedDeviceType(Software, serialOrder),
                ISOLocationProperty);
        }

        /// <summary>
        /// Build the software profile item ISO name key used in the property bag.
        /// </summary>
        /// <param name="serialOrder">The software profile item's serial order.</param>
        /// <returns>The software profile item ISO name key used in the property bag.</returns>
        public static string FormSoftwareProfileItemISOName(int serialOrder)
        {
            return FormPropertyBagKey(
                VirtualMachineSpecifier,
                FormNumberedDeviceType(Software, serialOrder),
                ISONameProperty);
        }

        /// <summary>
        /// Build the software profile item name key used in the property bag.
        /// </summary>
        /// <param name="serialOrder">The software profile item's serial order.</param>
        /// <returns>The software profile item name key used in the property bag.</returns>
        public static string FormSoftwareProfileItemName(int serialOrder)
        {
            // Uses the shared NameProperty, so the software key "VirtualMachine.Software1.Name"
            // differs from a disk or NIC name key only in its middle part.
            return FormPropertyBagKey(
                VirtualMachineSpecifier,
                FormNumberedDeviceType(Software, serialOrder),
                NameProperty);
        }
        
        /// <summary>
        /// Forms a specific network adapter key for the property bag from the device properties map.
        /// </summary>
        /// <param name="deviceProperty">The property of the device.</param>
        /// <param name="deviceNumber">The number of the device.</param>
        /// <returns></returns>
        private static string FormNetworkInterfaceCardDeviceKey(string deviceProperty, int deviceNumber)
        {
            // NetworkInterfaceCardType is "Network", so NIC 0's address key is
            // "VirtualMachine.Network0.Address".
            return FormVirtualMachineDeviceKey(NetworkInterfaceCardType, deviceProperty, deviceNumber);
        }

        /// <summary>
        /// Build the key of the port group IDs (comma separated) of a network adapter, used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns></returns>
        public static string FormNetworkInterfaceCardPortgroupIDsKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey("PortgroupIDs", deviceNumber);
        }

        /// <summary>
        /// Build the network adapter name key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter name key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardNameKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(NameProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter name key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter name key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardDescriptionKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(DescriptionProperty, deviceNumber);
        }
        
        /// <summary>
        /// Build the network adapter MAC address type key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter MAC address key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardMacTypeKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(MacAddressTypeProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter MAC address key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter MAC address key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardMacAddressKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(MacAddressProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardAddressKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(AddressProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address subnet mask key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address subnet mask key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardSubnetMaskKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(SubnetMaskProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address gateway key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address gateway key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardGatewayKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(GatewayProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address primary DNS key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address primary DNS key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardPrimaryDnsKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(PrimaryDnsProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address secondary DNS key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address secondary DNS key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardSecondaryDnsKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(SecondaryDnsProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address primary WINS key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address primary WINS key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardPrimaryWinsKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(PrimaryWinsProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address secondary WINS key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address secondary WINS key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardSecondaryWinsKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(SecondaryWinsProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address DNS suffix key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address DNS suffix key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardDnsSuffixKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(DnsSuffixProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter IP address DNS search suffixes key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter IP address DNS search suffixes key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardDnsSearchSuffixesKey(int deviceNumber)
        {
            // The value stored under this key is comma delimited, as the DnsSearchSuffixesProperty
            // documentation states.
            return FormNetworkInterfaceCardDeviceKey(DnsSearchSuffixesProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter profile name key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter profile name key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardProfileNameKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(ProfileNameProperty, deviceNumber);
        }

        /// <summary>
        /// Build the network adapter port id key used in the property bag.
        /// </summary>
        /// <param name="deviceNumber">The network adapter number.</param>
        /// <returns>The network adapter profile name key used in the property bag.</returns>
        public static string FormNetworkInterfaceCardPortIDKey(int deviceNumber)
        {
            return FormNetworkInterfaceCardDeviceKey(PortIDProperty, deviceNumber);
        }

        /// <summary>
        /// Combines the given values in a string separated by '.'
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string FormKey(params string[] values)
        {
            // Joins parts with "." and never adds a leading or trailing dot: ("A","B","C") gives
            // "A.B.C", a single part gives that part, and an empty array gives "". A null array
            // throws.
            StringBuilder key = new StringBuilder();
            for (int i = 0; i < values.Length; ++i)
            {
                key.Append(values[i]);
                // The separator is appended only between parts, so the last part gets no dot after
                // it.
                if (i != values.Length - 1)
                {
                    key.Append(".");
                }
            }
            return key.ToString();
        }
        #region Clone Management
        /// <summary>
        /// Generates property bag key to store cloned VMX path.
        /// </summary>
        /// <param name="deviceNumber">Clone number specifier.</param>
        /// <returns>Clone VMX key</returns>
        public static string FormCloneVmx(int deviceNumber)
        { 
            // Unlike the other device keys this one begins with "__" and is not built by
            // FormPropertyBagKey, so FormCloneVmx(1) gives "__VirtualMachine.Clone1.VmxName".
            return string.Format("__VirtualMachine.Clone{0}.VmxName", deviceNumber);
        }

        /// <summary>
        /// Generates property bag key to store VM name for a cloned VM .
        /// </summary>
        /// <param name="deviceNumber">Clone number specifier.</param>
        /// <returns>Clone VM name key</returns>
        public static string FormCloneName(int deviceNumber)
        {
            // Same "__" prefix as FormCloneVmx, so clone n's name and VMX keys share the
            // "__VirtualMachine.Clone<n>." stem.
            return string.Format("__VirtualMachine.Clone{0}.VmName", deviceNumber);
        }
        #endregion

        #region EvteTo Virtual Role Manager specific constants
        /// <summary>
        /// Generates a task type to store custom attribute name for a VM.
        /// </summary>
        /// <param name="offset">Attribute index to store</param>
        /// <returns>Name of the key for storage of attribute in our property bag</returns>
        public static string FormEvteToAttributeName(int offset)
        {
            return string.Format(EvteToAttributeNameTemplate, offset);
        }
        /// <summary>
        /// Generates a task type to store custom attribute value for a VM.
        /// </summary>
        /// <param name="offset">Attribute index to store</param>
        /// <returns>Name of the key for storage of attribute in our property bag</returns>
        public static string FormEvteToAttributeValue(int offset)
        {
            return string.Format(EvteToAttributeValueTemplate, offset);
        }
        #endregion
    }
}
