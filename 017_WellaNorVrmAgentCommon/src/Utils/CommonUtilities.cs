using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using WellaNor.Common;
using WellaNor.Common.WorkItems;
using WellaNor.Vmps.Agent.Common.Utils;
using System.Configuration;
using WellaNor.Repository;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Model;
using System.Net.NetworkInformation;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    public static class CommonUtilities
    {

        /// <summary>
        /// 0000 = successful task
        /// 4000 = Error Code indicating one or more deployment environments did not complete run successfully, error may have occurred before Work Item output was received.
        /// 5000 = Error Code indicating one or more requirements were set in Work Item output indicating the Fabric Management agent failed.
        /// 5099 = Error Code indicating failure in 5000 level agent but no error information returned.
        /// 5200 = Error Code indicating an Invalid Security Credentials error occurred.
        /// 5201 = Error Code indicating a Host Connection error occurred.
        /// 5202 = Error Code indicating a Resource Group Not Found error occurred.
        /// 5203 = Error Code indicating a General Data Store error occurred.
        /// 5204 = Error Code indicating a parameter was outside the required range.
        /// 5999 = One or more error exists in calling environment
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static string BuildWorkItemFailureResponseMessage(int errorCode, string errorMessage)
        {
            // Local time is taken and converted to UTC, and the 24-hour HH pattern is used, so the
            // stamp does not depend on the agent's time zone or on AM/PM.
            DateTime currDateTime = DateTime.Now;
            string DateTimeStr = currDateTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
            // Produces pipe-separated fields: code 5201 with message "host down" gives
            // "5201|ERROR|<UTC stamp>|host down". A message that itself contains '|' is inserted
            // unchanged.
            return String.Format(@"{0}|ERROR|{1}|{2}", errorCode, DateTimeStr, errorMessage);
        }

        /// <summary>
        /// Appends the work item to the file queue named by FileName through
        /// WorkitemCacheSerializer. It returns true whenever the call returns, and any exception
        /// from the serializer reaches the caller.
        /// </summary>
        public static bool ExportPropertiesToCache(string FileName, WorkItem workitem)
        {
            bool retVal;

            WorkitemCacheSerializer fileWorkitem = new WorkitemCacheSerializer(FileName);
            fileWorkitem.AddWorkItemToQueue(workitem);
            retVal = true;

            return retVal;
        }

        /// <summary>
        /// Reads the first queued work item from the cache file into workitem. As with the export,
        /// true only means that no exception was thrown; the result itself has to be judged from
        /// workitem.
        /// </summary>
        public static bool ImportPropertiesFromCache(string FileName, out WorkItem workitem)
        {
            bool retVal;

            WorkitemCacheSerializer fileWorkitem = new WorkitemCacheSerializer(FileName);

            workitem = fileWorkitem.ReadFirstWorkItemFromQueue(false);
            retVal = true;

            return retVal;
        }

        /// <summary>
        /// Get the current machine UUID
        /// </summary>
        /// <param name="uuid">guid to be populated</param>
        /// <returns>True if the guid was found</returns>
        public static bool GetUUID(out Guid uuid)
        {
            bool retVal = false;
            string storageVal = null;

            uuid = new Guid();

            try
            {
                // Queries WMI for Win32_ComputerSystemProduct; only the first returned row is
                // used.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystemProduct");
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    storageVal = queryObj["UUID"].ToString();
                    // The Guid constructor throws FormatException if the UUID text is not in GUID
                    // form. When the query returns no rows, uuid stays Guid.Empty and false is
                    // returned.
                    uuid = new Guid(storageVal);
                    retVal = true;
                    break;  // Get the first one
                }
            }
            catch
            {
                throw;
            }

            return retVal;
        }

        #region Methods used by Workload Mangement VRM Agents
        /// <summary>
        /// Builds the guest image settings from the "image" keys. image.wim.* supplies the WIM
        /// name, index, path and target letter, and image.network.* supplies the share credentials
        /// and mapped drive letter. Other sections and leaf names are ignored.
        /// </summary>
        public static GuestImage GenerateGuestImage(WorkItem workitem)
        {
            PropertyBagHelper _propHelper = new PropertyBagHelper(workitem, null);
            List<String> workitemKeys = new List<string>();
            foreach (string key in workitem.Properties.Keys)
            {
                workitemKeys.Add(key);
            };

            GuestImage guestimage = new GuestImage();
            //Set Defaults
            guestimage.ImageLetter = DiskDriveLetter.C;
            guestimage.ImageType = GuestImageType.WIM;
            guestimage.NetworkCredentials = new UserDomain();
            // The image letter defaults to C and the mapped drive to K. The parse fallbacks below
            // restore these same values when a letter is not a valid DiskDriveLetter name.
            guestimage.MappedDriveLetter = DiskDriveLetter.K;

            DottedHeirarchy ImageHeirarchy;
            ImageHeirarchy = new DottedHeirarchy("image", _propHelper);
            foreach (KeyValuePair<string, Dictionary<string, string>> image in ImageHeirarchy.SectionDictionary)
            {
                foreach (KeyValuePair<string, string> key in image.Value)
                {
                    // Rebuilds the full key, e.g. "image.wim.letter", which is used only in the
                    // drive-letter error message. Section and leaf arrive lowercased from
                    // DottedHeirarchy.
                    string propName = ImageHeirarchy.NameSpace + "." + image.Key + "." + key.Key;

                    if (image.Key.ToLower() == "wim")
                    {
                        switch (key.Key.ToLower())
                        {
                            case "name":
                                guestimage.ImageName = key.Value;
                                continue;
                            case "index":
                                guestimage.ImageIndex = key.Value;
                                continue;
                            case "path":
                                guestimage.ImagePath = key.Value;
                                continue;
                            case "letter":
                                try
                                {
                                    string regexedValue = key.Value;
                                    // Only the first character is parsed, so "D:" or "D:\" becomes
                                    // "D". Enum.Parse is called case-insensitively, so "d" works
                                    // too.
                                    if (key.Value.Length > 1)
                                    {
                                        regexedValue = key.Value.Remove(1);
                                    }
                                    try
                                    {
                                        DiskDriveLetter thedriveletter = (DiskDriveLetter)Enum.Parse(typeof(DiskDriveLetter), regexedValue, true);
                                        guestimage.ImageLetter = thedriveletter;
                                    }
                                    catch (ArgumentException)
                                    {
                                        // An unknown letter falls back to C instead of failing.
                                        // Any other exception, such as one caused by a null value,
                                        // reaches the outer catch and becomes
                                        // DiskDriveLetterException.
                                        guestimage.ImageLetter = DiskDriveLetter.C;
                                    }
                                }
                                catch
                                {
                                    throw new DiskDriveLetterException(String.Format("Cannot Parse DriveLetter from Property {0}", propName));
                                }
                                continue;
                            default:
                                continue;
                        }
                    }
                    else if (image.Key.ToLower() == "network")
                    {
                        switch (key.Key.ToLower())
                        {
                            case "user":
                                UserDomain passuserdomain = GetUserDomain(key.Value, _propHelper);
                                guestimage.NetworkCredentials = passuserdomain;
                                continue;
                            case "letter":
                                string regexedValue = key.Value;
                                if (key.Value.Length > 1)
                                {
                                    regexedValue = key.Value.Remove(1);
                                }
                                try
                                {
                                    DiskDriveLetter thedriveletter = (DiskDriveLetter)Enum.Parse(typeof(DiskDriveLetter), regexedValue, true);
                                    guestimage.MappedDriveLetter = thedriveletter;
                                }
                                catch (ArgumentException)
                                {
                                    // An unknown mapped letter resets to K rather than throwing.
                                    guestimage.MappedDriveLetter = DiskDriveLetter.K;
                                }
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }
            // ImageType is only ever set to WIM in this method, so these checks run on every call
            // and require a name, an index and a path. The index is kept as text and is only
            // tested for being present.
            if (guestimage.ImageType == GuestImageType.WIM)
            {
                if (string.IsNullOrEmpty(guestimage.ImageIndex))
                {
                    throw new ImagingException(String.Format("Image.WIM.Index Property was not provided"));
                }
                if (string.IsNullOrEmpty(guestimage.ImageName))
                {
                    throw new ImagingException(String.Format("Image.WIM.Name Property was not provided"));
                }
                if (string.IsNullOrEmpty(guestimage.ImagePath))
                {
                    throw new ImagingException(String.Format("Image.WIM.Path Property was not provided"));
                }
            }
            return (guestimage);
        }

        /// <summary>
        /// Builds one GuestDisk per VirtualMachine.DiskN section, where N is both the disk ID and
        /// the disk's position in the returned list. Known leaves set the backing type, percent,
        /// active flag, label, filesystem, size in GB and drive letter. A final pass then fills in
        /// unset letters and labels and converts the size to MB.
        /// </summary>
        public static List<GuestDisk> GenerateGuestAgentDisks(WorkItem workitem)
        {
            PropertyBagHelper _propHelper = new PropertyBagHelper(workitem, null);
            List<GuestDisk> guestAgentDisks = new List<GuestDisk>();

            List<String> workitemKeys = new List<string>();
            foreach (string key in workitem.Properties.Keys)
            {
                workitemKeys.Add(key);
            };

            // Tracks which drive letters are taken, with one entry per DiskDriveLetter value, all
            // starting unused. Explicit letters and the disk 0 default mark entries as used, and
            // the final pass hands out the rest.
            Dictionary<DiskDriveLetter, bool> usedDriveLetters = new Dictionary<DiskDriveLetter, bool>();
            Array DriveLetterValues = Enum.GetValues(typeof(DiskDriveLetter));
            for (int i = 0; i < DriveLetterValues.Length; i++)
            {
                usedDriveLetters.Add((DiskDriveLetter)DriveLetterValues.GetValue(i), false);
            }
            
            DottedHeirarchy VMHeirarchy;
            VMHeirarchy = new DottedHeirarchy("VirtualMachine", _propHelper);
            foreach (KeyValuePair<string, Dictionary<string, string>> disk in VMHeirarchy.SectionDictionary)
            {
                // Matches sections such as "disk0" or "disk12"; section names are already
                // lowercase from DottedHeirarchy.
                if (disk.Key.ToLower().StartsWith("disk"))
                {
                    //Set Defaults

                    string tempID = disk.Key.ToLower().Replace("disk", string.Empty);                    
                    // Throws if the suffix after "disk" is not an integer. The key is
                    // lowercased before the replace, so the "disk" prefix is removed in any
                    // letter case.
                    int DiskID = int.Parse(tempID);

                    // Reuses a disk already built with the same ID, if there is one; otherwise a
                    // new GuestDisk is created.
                    GuestDisk guestdisk = guestAgentDisks.Find((_disk) => { return _disk.ID == DiskID; });

                    if (guestdisk == null)
                    {
                        guestdisk = new GuestDisk();
                    }

                    guestdisk.ID = DiskID;

                    // Disk 0 is active by default, and it is given C only when no
                    // VirtualMachine.Disk0.Letter key exists.
                    if (DiskID == 0)
                    {
                        guestdisk.Active = true;
                        // Any key of the form VirtualMachine.DiskN.Active clears that default,
                        // including Disk0's own. For example, VirtualMachine.Disk1.Active alone
                        // leaves disk 0 inactive, unless disk 0's section sets active itself in
                        // the loop below.
                        workitemKeys.ForEach((s) => { if (Regex.Match(s.ToLower(), "virtualmachine.disk([0-9].*\\.)active$").Success) { guestdisk.Active = false; } });
                        // Only an exact case-insensitive match counts. When the key exists, disk
                        // 0's letter comes from its own letter leaf and C stays free.
                        string regVariable = workitemKeys.Find((s) => { return s.ToLower() == "virtualmachine.disk0.letter"; });

                        if (string.IsNullOrEmpty(regVariable))
                        {
                            guestdisk.DriveLetter = DiskDriveLetter.C;
                            usedDriveLetters[DiskDriveLetter.C] = true;
                        }
                    }
                    else
                    {
                        // Other disks start as NotSet and get a letter either from their letter
                        // leaf or in the final pass.
                        guestdisk.DriveLetter = DiskDriveLetter.NotSet;
                    }
                    guestdisk.Filesystem = FileSystemType.NTFS;
                    guestdisk.Percent = 100;
                    guestdisk.DiskBackingType = GuestDiskType.persistent;
                    // The disk is added before its leaves are read, and most leaves write through
                    // guestAgentDisks[DiskID], so list index and ID must agree. Sections Disk0,
                    // Disk1, Disk2 read in that order work. A lone Disk1 section makes index 1 out
                    // of range, which surfaces as IncorrectDiskNumberException.
                    guestAgentDisks.Add(guestdisk);
                    foreach (KeyValuePair<string, string> key in disk.Value)
                    {
                        string propName = VMHeirarchy.NameSpace + "." + disk.Key + "." + key.Key;
                        switch (key.Key.ToLower())
                        {
                            case "vmwaretype":
                                try
                                {
                                    // An unrecognised backing type is ignored, and the persistent
                                    // default stays.
                                    GuestDiskType type = (GuestDiskType)Enum.Parse(typeof(GuestDiskType), key.Value, true);
                                    guestdisk.DiskBackingType = type;
                                    continue;
                                }
                                catch
                                {
                                    continue;
                                }
                            case "percent":
                                double percent;
                                if (!string.IsNullOrEmpty(key.Value))
                                {
                                    // Unparsable text leaves percent at 0, because TryParse sets
                                    // its out value to 0 on failure; an empty value gives 100.
                                    double.TryParse(key.Value, out percent);
                                }
                                else { percent = 100; }
                                try
                                {
                                    guestAgentDisks[DiskID].Percent = percent;
                                    continue;
                                }
                                catch
                                {
                                    // Index out of range here means the disk IDs are not 0, 1, 2
                                    // in list order.
                                    throw new IncorrectDiskNumberException("Disks Numbers are not correctly ordered.");
                                };
                            case "active":
                                bool isActive;
                                if (!string.IsNullOrEmpty(key.Value))
                                {
                                    // Unparsable text gives false. An empty value gives true for
                                    // disk 0 and false for every other disk.
                                    bool.TryParse(key.Value, out isActive);
                                }
                                else
                                {
                                    if (DiskID == 0)
                                    {
                                        isActive = true;
                                    }
                                    else
                                    {
                                        isActive = false;
                                    }
                                }
                                try
                                {
                                    guestAgentDisks[DiskID].Active = isActive;
                                    continue;
                                }
                                catch
                                {
                                    throw new IncorrectDiskNumberException("Disks Numbers are not correctly ordered.");
                                };
                            case "label":
                                try
                                {
                                    guestAgentDisks[DiskID].Label = key.Value;
                                    continue;
                                }
                                catch
                                {
                                    throw new IncorrectDiskNumberException("Disks Numbers are not correctly ordered.");
                                };
                            case "fs":
                            case "filesystem":
                            case "filesystemtype":
                                try
                                {
                                    // Any exception in this block, including the index error
                                    // thrown just below, leaves as FileSystemTypeException naming
                                    // the property.
                                    FileSystemType type = (FileSystemType)Enum.Parse(typeof(FileSystemType), key.Value, true);
                                    try
                                    {
                                        guestAgentDisks[DiskID].Filesystem = type;
                                    }
                                    catch
                                    {
                                        throw new IncorrectDiskNumberException("Disks Numbers are not correctly ordered.");
                                    };
                                    continue;
                                }
                                catch
                                {
                                    throw new FileSystemTypeException(String.Format("Cannot Parse FileSystemType from Property {0}", propName));
                                }
                            case "size":
                                int size = 8;
                                // Size is in whole gigabytes, so text such as "40.5" throws
                                // DiskSizeFormatException.
                                if (!int.TryParse(key.Value, out size))
                                {
                                    throw new DiskSizeFormatException(String.Format("Cannot Parse DiskSize from Property {0}", propName));
                                }
                                try
                                {
                                    guestAgentDisks[DiskID].DiskSizeGB = size;
                                    continue;
                                }
                                catch
                                {
                                    throw new IncorrectDiskNumberException("Disks Numbers are not correctly ordered.");
                                };
                            case "letter":
                                DiskDriveLetter driveletter;
                                try
                                {
                                    string regexedValue = key.Value;
                                    // As with the image letters, only the first character is
                                    // parsed, so "E:" becomes E. Here, however, an unknown letter
                                    // throws instead of falling back.
                                    if (key.Value.Length > 1)
                                    {
                                        regexedValue = key.Value.Remove(1);
                                    }
                                    driveletter = (DiskDriveLetter)Enum.Parse(typeof(DiskDriveLetter), regexedValue, true);
                                }
                                catch
                                {
                                    throw new DiskDriveLetterException(string.Format("Cannot Parse DriveLetter {0} from Property {1}", key.Value, propName));
                                }
                                // Each letter can be claimed once across all disks, and C counts
                                // as claimed once disk 0 has taken it by default. Two disks both
                                // set to "E" fail on the second one.
                                if (!usedDriveLetters[driveletter])
                                {
                                    usedDriveLetters[driveletter] = true;
                                    try
                                    {
                                        guestAgentDisks[DiskID].DriveLetter = driveletter;
                                        continue;
                                    }
                                    catch
                                    {
                                        throw new IncorrectDiskNumberException("Disks Numbers are not correctly ordered.");
                                    };
                                }
                                else
                                {
                                    throw new DiskDriveLetterException(string.Format("Drive Letter {0} exists twice {1}", key.Value, propName));
                                }
                            default:
                                continue;
                        }
                    }
                }
            }
            // Runs after all sections are read, so every letter from a letter leaf is reserved
            // before any free letter is handed out.
            guestAgentDisks.ForEach((GuestDisk _Disk) =>
            {
                if (_Disk.DriveLetter == DiskDriveLetter.NotSet)
                {
                    // Gives each unlettered disk the first entry still marked unused and reserves
                    // that entry.
                    foreach (KeyValuePair<DiskDriveLetter, bool> letter in usedDriveLetters)
                    {
                        if (!letter.Value)
                        {
                            _Disk.DriveLetter = letter.Key;
                            usedDriveLetters[letter.Key] = true;
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(_Disk.Label))
                {
                    // The default label uses the enum name, e.g. "D Drive".
                    _Disk.Label = string.Format("{0} Drive", _Disk.DriveLetter.ToString());
                }
                // Converts GB to MB, so 40 becomes 40960. A disk with no size leaf keeps the
                // GuestDisk's initial DiskSizeGB.
                int diskSize = _Disk.DiskSizeGB * 1024;
                _Disk.DiskSizeMB = (uint)diskSize;
            });
            return (guestAgentDisks);
        }

        /// <summary>
        /// Builds one GuestNic per VirtualMachine.NetworkN section. Sections whose suffix is not an
        /// integer are skipped, and the resulting list must be numbered 0, 1, 2 in order.
        /// </summary>
        public static List<GuestNic> GenerateGuestNics(WorkItem workitem)
        {
            PropertyBagHelper _propHelper = new PropertyBagHelper(workitem, null);

            List<GuestNic> guestAgentNICs = new List<GuestNic>();
            //Set Defaults
            DottedHeirarchy VMHeirarchy;//There can be multiple networks ie 0 to many
            VMHeirarchy = new DottedHeirarchy("VirtualMachine", _propHelper);
            foreach (KeyValuePair<string, Dictionary<string, string>> network in VMHeirarchy.SectionDictionary)
            {
                // StartsWith("network") would also match networkprofile sections, so those are
                // excluded explicitly.
                if ((network.Key.ToLower().StartsWith("network")) && (!network.Key.ToLower().StartsWith("networkprofile")))
                {
                    //Set Defaults
                    string tempID = network.Key.ToLower().Replace("network", string.Empty);
                    int NicID = -1;
                    // A non-integer suffix skips the section without error. This covers a deeper
                    // key that makes the section "network0.x", since TryParse fails on "0.x".
                    if (int.TryParse(tempID, out NicID))
                    {
                        GuestNic nic = guestAgentNICs.Find((_nic) => { return _nic.ID == NicID; });

                        if (nic == null)
                        {
                            nic = new GuestNic();
                        }
                        nic.ID = NicID;
                        // Name and MAC start empty, so an absent leaf yields an empty string
                        // rather than the GuestNic's initial value.
                        nic.NetworkName = string.Empty;
                        nic.MacAddress = string.Empty;

                        //Setting this here for convenience ( so workflow methods don't need to interact with the PropertyBagHelper)
                        nic.MacAddressType = _propHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardMacTypeKey(nic.ID));
                        foreach (KeyValuePair<string, string> key in network.Value)
                        {
                            switch (key.Key.ToLower())
                            {
                                case "name":
                                    nic.NetworkName = key.Value;
                                    continue;
                                case "address":
                                    nic.IpAddress = key.Value;
                                    continue;
                                case "subnetmask":
                                    nic.SubnetMask = key.Value;
                                    continue;
                                case "gateway":
                                    nic.Gateway = key.Value;
                                    continue;
                                case "macaddress":
                                    nic.MacAddress = key.Value;
                                    continue;
                                case "macaddresstype":
                                    // Sets the MAC type again from this section's own leaf,
                                    // replacing the value read from the property bag above.
                                    nic.MacAddressType = key.Value;
                                    continue;
                                case "dnssuffix":
                                    nic.DnsSuffix = key.Value;
                                    continue;
                                case "primarydns":
                                    nic.PrimaryDns = key.Value;
                                    continue;
                                case "secondarydns":
                                    nic.SecondaryDns = key.Value;
                                    continue;
                                case "primarywins":
                                    nic.PrimaryWins = key.Value;
                                    continue;
                                case "secondarywins":
                                    nic.SecondaryWins = key.Value;
                                    continue;
                                case "dnssearchsuffixes":
                                    List<string> SearchSuffixes = new List<string>();
                                    // Spaces are stripped and the value is split on commas, so
                                    // "a.local, b.local" gives ["a.local", "b.local"]. An empty
                                    // value gives a single empty entry.
                                    SearchSuffixes.AddRange(key.Value.Replace(" ", string.Empty).Split(new Char[] { ',' }));
                                    nic.DnsSearchSuffixes = SearchSuffixes;
                                    continue;
                                case "portid":
                                case "profilename":
                                case "networkname":
                                case "networkprofilename":
                                case "addresstype":
                                case "externaladdress":
                                case "portgroupids":
                                case "isprivatenetworknoprofile":
                                    // These are recognised leaves that this method does not map;
                                    // they are skipped without the warning below.
                                    continue;
                                default:
                                    // Unknown leaves only log a warning naming the VM from
                                    // VirtualMachine.Admin.Name; the KeyValuePair prints as "[key,
                                    // value]".
                                    Logs.WriteWarning(string.Format("The virtual machine {0}'s NIC ({1}) has an unused custom property - {2}!", _propHelper.GetPropertyValue("VirtualMachine.Admin.Name"), NicID, key));
                                    continue;
                            }
                        }
                        guestAgentNICs.Add(nic);
                    }
                }
            }
            // List position must match the ID. Sections network0 and network2 without network1
            // fail at index 1, and so does network1 being read before network0.
            for (int i = 0; i < guestAgentNICs.Count; i++)
            {
                if (guestAgentNICs[i].ID != i)
                {
                    throw new IncorrectNetworkNumberException("Network Numbers are not correctly ordered");
                }
            }
            return (guestAgentNICs);
        }

        /// <summary>
        /// Maps each users.&lt;group&gt; section to a list of UserDomain entries, one per leaf
        /// value; leaf names serve only to keep entries apart. Group keys come lowercased from
        /// DottedHeirarchy. For example, "users.Administrators.1" = "DOM\svc" files svc under
        /// "administrators".
        /// </summary>
        public static Dictionary<string, List<UserDomain>> GenerateGuestUsers(WorkItem workitem)
        {
            Dictionary<string, List<UserDomain>> users = new Dictionary<string, List<UserDomain>>();

            PropertyBagHelper _propHelper = new PropertyBagHelper(workitem, null);

            DottedHeirarchy VMHeirarchy;
            VMHeirarchy = new DottedHeirarchy("users", _propHelper);

            foreach (KeyValuePair<string, Dictionary<string, string>> userGroup in VMHeirarchy.SectionDictionary)
            {
                string localGroup = userGroup.Key;
                if (!users.ContainsKey(localGroup))
                {
                    users.Add(localGroup, new List<UserDomain>());
                }
                foreach (KeyValuePair<string, string> key in userGroup.Value)
                {
                    users[localGroup].Add(GetUserDomain(key.Value, _propHelper));
                }
            }
            return (users);
        }

        /// <summary>
        /// Splits the name on backslashes. Two or more parts give Domain from the first and
        /// UserName from the second, drop any further parts, and read the password from
        /// image.network.password. A bare name keeps Domain empty unless
        /// Infrastructure.Admin.DefaultDomain exists, and gets no password.
        /// </summary>
        public static UserDomain GetUserDomain(string FQUserName, PropertyBagHelper propHelper)
        {
            UserDomain userdomain = new UserDomain();
            string[] userName = FQUserName.Split(new Char[] { '\\' });
            if (userName.Length > 1)
            {
                userdomain = new UserDomain() { UserName = userName[1], Domain = userName[0] };
                userdomain.Password = propHelper.GetPropertyValue("image.network.password");
            }
            else
            {
                userdomain = new UserDomain() { UserName = FQUserName, Domain = string.Empty };
                if (propHelper.KeyExists("Infrastructure.Admin.DefaultDomain"))
                {
                    userdomain.Domain = propHelper.GetPropertyValue("Infrastructure.Admin.DefaultDomain");
                }
            }
            return userdomain;
        }

        /// <summary>
        /// Maps a numeric drive type: 2 is removable, 3 local, 4 mapped and 5 CD-ROM. Both 1 and
        /// every unlisted value, including 0, give Unknwown.
        /// </summary>
        public static GuestDriveType GetDriveType(uint DriveNumber)
        {
            GuestDriveType driveType;

            switch (DriveNumber)
            {
                case 1:
                    driveType = GuestDriveType.Unknwown;
                    break;
                case 2:
                    driveType = GuestDriveType.RemovableDisk;
                    break;
                case 3:
                    driveType = GuestDriveType.LocalDisk;
                    break;
                case 4:
                    driveType = GuestDriveType.MappedDisk;
                    break;
                case 5:
                    driveType = GuestDriveType.CdRom; 
                    break;
                default:
                    driveType = GuestDriveType.Unknwown;
                    break;
            }

            return driveType;
        }

        #endregion

        /// <summary>
        /// Starts a response as not succeeded, with an empty property map and the task type and ID
        /// copied from the request.
        /// </summary>
        public static WorkItemResponse BuildWorkitemResponse(WorkItem workitem)
        {
            return new WorkItemResponse()
            {
                Succeeded = false,
                Properties = new Dictionary<string, string>(),
                TaskType = workitem.TaskType,
                WorkItemID = workitem.WorkItemID
            };
        }

        /// <summary>
        /// Same shape as the overload above, but takes the ID, task type, success flag and message
        /// directly instead of a WorkItem.
        /// </summary>
        public static WorkItemResponse BuildWorkitemResponse(System.Guid workitemID, string responseMessage, string taskType, bool success)
        {
            return new WorkItemResponse()
            {
                Succeeded = success,
                Properties = new Dictionary<string, string>(),
                TaskType = taskType,
                WorkItemID = workitemID,
                Message = responseMessage
            };
        }
    }
}
