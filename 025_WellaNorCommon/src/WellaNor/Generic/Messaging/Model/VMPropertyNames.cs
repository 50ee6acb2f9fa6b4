/*
 * Lists the attribute names for virtual machine properties: plain keys such as Owner and
 * MemoryMBs, dotted keys grouped under prefixes such as VirtualMachine.Admin, Infrastructure.Admin
 * and Image, and report keys. Several constants share text with other name classes, such as Memory
 * with the other MemoryMBs keys and CPUCount with VMTemplatePropertyNames.CPUCount. Because
 * lookups are case-sensitive, near matches such as "Datastore" and "DataStore" are different keys.
 */
using System;

namespace WellaNor.Generic.Messaging.Model
{
    public class VMPropertyNames
    {
        /// <summary>
        /// Same text as PropertyNames.Name, so both constants address one attribute.
        /// </summary>
        public const string VMName = "Name";

        //payload parameters
        public const string Owner = "Owner";
        public const string Approver = "VirtualMachine.Admin.Approver";
        public const string Notes = "VirtualMachine.Admin.Description";
        public const string Hostname = "VirtualMachine.Admin.Hostname";
        public const string TotalDiskUsage = "StorageGBs";
        public const string UUID = "VirtualMachine.Admin.UUID";
        public const string AgentID = "VirtualMachine.Admin.AgentID";
        public const string Email = "VirtualMachine.Admin.AdministratorEmail";
        public const string ClusterName = "VirtualMachine.Admin.ClusterName";
        public const string PhysicalMachine = "VirtualMachine.Admin.ForceHost";
        public const string ApplicationID = "VirtualMachine.Admin.ApplicationID";
        public const string PasswordsEncrypted = "VirtualMachine.Admin.EncryptPasswords";
        public const string AddMachineOwnerToAdmins = "VirtualMachine.Admin.AddOwnerToAdmins";
        public const string AllowLogin = "VirtualMachine.Admin.AllowLogin";
        public const string CopyToDisk = "VirtualMachine.Agent.CopyToDisk";
        public const string Memory = "MemoryMBs";
        /// <summary>
        /// The # sign is part of the key text.
        /// </summary>
        public const string CPUCount = "#CPUs";
        public const string StoragePath = "VirtualMachine.Storage.Name";
        public const string Attachcdrom = "VirtualMachine.CDROM.Attach";
        /// <summary>
        /// The key contains '#' exactly as written, so a lookup matches only an attribute named
        /// with that same text.
        /// </summary>
        public const string disksize0 = "VirtualMachine.Disk#.Size";
        public const string NetworkName = "NetworkName";
        public const string MacAddressType = "VirtualMachine.Network0.MacAddressType";
        public const string MacAddress = "VirtualMachine.Network0.MacAddress";
        public const string CloneFrom = "CloneFrom";
        public const string CloneSpec = "CloneSpec";
        public const string MachineObjectOU = "Infrastructure.Admin.MachineObjectOU";
        public const string ResourcePool = "ResourcePool";
        public const string DefaultDomain = "Infrastructure.Admin.DefaultDomain";
        public const string ADUser = "Infrastructure.Admin.ADUser";
        /// <summary>
        /// The constant is an attribute name, not a credential.
        /// </summary>
        public const string ADPassword = "Infrastructure.Admin.ADPassword";
        public const string ImagePath = "Image.WIM.Path";
        public const string ImageFile = "Image.WIM.Name";
        public const string ImageIndex = "Image.WIM.Index";
        public const string ImagedUser = "Image.Network.User";
        public const string ImagedPassword = "Image.Network.Password";
        public const string ImagedLetter = "Image.Network.Letter";

        public const string ImageName = "Image.ISO.Name";
        public const string ImageStoreLocation = "Image.ISO.Location";

        public const string SysPrepKey = "Sysprep.SectionName.Key";
        public const string scsitype = "EvteTo.SCSI.Type";
        public const string scsisharing = "EvteTo.SCSI.Sharing";
        public const string diskmode = "EvteTo.Disk.Mode";
        public const string EvteToFolder = "EvteTo.VirtualCenter.Folder";
        public const string MemoryReservation = "EvteTo.Memory.Reservation";
        public const string EvteToOperatingSystem = "EvteTo.VirtualCenter.OperatingSystem";

        //new report properties
        public const string TemplateName = "Blueprint";
        /// <summary>
        /// The question mark is part of the key text.
        /// </summary>
        public const string IsTemplate = "VCTemplate?";
        public const string GuestFamily = "GuestOSType";
        public const string GuestFullName = "GuestOS";
        public const string VrmManaged = "VRMRegistered?";
        public const string VirtualMachineDisk = "VirtualMachine.Disk";
        /// <summary>
        /// Holds "Status", which differs from PropertyNames.State ("State").
        /// </summary>
        public const string State = "Status";
        /// <summary>
        /// Spelled "Datastore", which differs in case from PropertyNames.DataStore, so the two
        /// constants name different attributes.
        /// </summary>
        public const string DataStore = "Datastore";
        public const string HostReservationName = "Reservation";
    }
}
