/*
 * Gathers a work item's properties and optional extra arguments into one sorted, case-insensitive
 * map and answers typed lookups against it. The constructor fills the map in a fixed order.
 * Arguments go in first, then the work item properties, which overwrite any argument with the same
 * key, then unscrambled values for properties flagged by a companion ".IsEncrypted" key. Every
 * typed getter goes through GetPropertyValue, which first asks the private getValue for a built-in
 * default on a set of known names and only then reads the raw map. GetPropertyValueUnprocessed,
 * GetKeys and KeyExists read the map directly and see no defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using WellaNor.Repository.Tracking;
using WellaNor.Common.WorkItems;
using WellaNor.Repository;
using WellaNor.Vrm.Agent.Common.Model;


namespace WellaNor.Vrm.Agent.Common.Utils
{
    public class PropertyBagHelper
    {
        /// <summary>
        /// Kept so the decryption pass can test the work item's original, untrimmed keys for their
        /// ".IsEncrypted" marker.
        /// </summary>
        public WorkItem workitem;
        /// <summary>
        /// The comparer is ordinal and ignores case, so "EvteTo.SCSI.Type" and "evteto.scsi.type"
        /// hit one entry, and GetKeys lists keys in that same ordinal, case-insensitive order.
        /// </summary>
        SortedDictionary<string, string> _properties = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public PropertyBagHelper(WorkItem workItem, Dictionary<string, string> arguments)
        {
            workitem = workItem;
            // A null arguments dictionary is allowed and adds nothing.
            if (arguments != null)
            {
                foreach (var arg in arguments) { _properties[arg.Key] = arg.Value; }
            }

            // Keys are trimmed. All keys except the "evteto.ovf.configuration." ones are
            // lowercased; those keep their original case in the key that is stored.
            foreach (var prop in workItem.Properties)
            {
                var key = prop.Key.Trim();
                if (!key.StartsWith("evteto.ovf.configuration.", StringComparison.InvariantCultureIgnoreCase))
                {
                    _properties[key.ToLower()] = prop.Value;
                    continue;
                }

                _properties[key] = prop.Value;
                continue;
            }

            // Runs after the copy pass so the unscrambled text replaces the scrambled value. The
            // write uses the untrimmed original key; because the map ignores case, it lands on the
            // same entry as the lowercased copy whenever the key has no surrounding spaces.
            foreach (var prop in workItem.Properties)
            {
                // Only the presence of the marker key counts; its value is not read.
                if (workitem.Properties.ContainsKey(prop.Key + ".IsEncrypted"))
                {
                    _properties[prop.Key] = ScramblerHelpersClient.Unscramble(prop.Value);
                }
            }
        }
        #region - properties dictionary accessors-
        /// <summary>
        /// Checks if a string value matches a Regular Expression pattern and returns the Dictionary of KeyValue pairs that match
        /// (ie. vcoa_[a-zA-Z0-9_]*)
        /// </summary>
        /// <param name="regex">The pattern to match </param>
        /// <returns>
        /// Dictionary of KeyValue pairs that match the regex 
        /// </returns>
        public Dictionary<string, string> GetPropertiesWithMatchingName(string regex)
        {
            // The pattern is matched unanchored and ignoring case against stored keys, so "vcoa_"
            // also matches a key such as "x.vcoa_y". The result is a new Dictionary with the
            // default, case-sensitive comparer.
            return _properties.Where(p => Regex.IsMatch(p.Key, regex, RegexOptions.IgnoreCase)).ToDictionary(p => p.Key, p => p.Value);
        }

        public bool GetPropertyValueBool(string propertyName)
        {
            // Defaults apply first, so a missing "VirtualMachine.Admin.AllowLogin" reads as true.
            // Only "true" or "yes", in any case, give true; "1", "on" or any other text give
            // false.
            var strVal = GetPropertyValue(propertyName).ToLower();
            if (string.IsNullOrEmpty(strVal))
            {
                return false;
            }

            //deal with booleans with case issues.
            return (strVal == "true" || strVal == "yes");
        }

        public string GetPropertyValue(string propertyName)
        {
            // Normalises the name the way the constructor stored most keys, e.g. "
            // EvteTo.SCSI.Type " becomes "evteto.scsi.type".
            var key = propertyName.ToLower().Trim();
            string value = getValue(key);
            // A non-empty default or adjusted value from getValue wins; e.g. a missing
            // "evteto.scsi.type" returns "LSI" here.
            if (!string.IsNullOrEmpty(value)) { return value; }

            // Reached for names getValue does not handle, or when it yields empty; a stored empty
            // string is returned as is.
            if (_properties.ContainsKey(key))
            {
                return _properties[key];
            }

            return string.Empty;
        }

        public string GetPropertyValueUnprocessed(string propertyName)
        {
            // Uses the name exactly as given, with no trimming and no defaults. The comparer still
            // ignores case, and an absent key throws KeyNotFoundException.
            return _properties[propertyName];

        }

        public string GetRequiredPropertyValue(string propertyName)
        {
            var propertyValue = GetPropertyValue(propertyName);
            // Names with a built-in default in getValue never reach the throw; any other name that
            // is missing or stored empty does.
            if (string.IsNullOrEmpty(propertyValue))
            {
                var exceptionmessage = string.Format(CommonResources.RequiredPropertyEmptyOrMissing, propertyName);
                throw new KeyNotFoundException(exceptionmessage);

            }
            return propertyValue;
        }

        public int GetPropertyIntOrDefault(string propertyName, int defaultValue)
        {
            var strVal = GetPropertyValue(propertyName);
            // Only a missing or empty value takes the default. Text that is not an integer throws
            // FormatException, and a number outside the int range throws OverflowException.
            return string.IsNullOrEmpty(strVal) ? defaultValue : Convert.ToInt32(strVal);

        }

        public TimeSpan GetPropertyTimeSpanOrDefaultSeconds(string propertyName, int defaultValue)
        {
            // Reads the value as whole seconds, e.g. "90" gives 00:01:30; the default is also in
            // seconds.
            return TimeSpan.FromSeconds(GetPropertyIntOrDefault(propertyName, defaultValue));
        }

        /// <summary>
        /// converts the string  value of the property to TimeSpan (see TimeSpan.Parse)
        /// </summary>
        /// <param name="propertyName">string name, case insensitive</param>
        /// <returns>null if the property name doesn't exist</returns>
        public TimeSpan? GetPropertyTimeSpan(string propertyName)
        {
            var strVal = GetPropertyValue(propertyName);
            if (String.IsNullOrEmpty(strVal))
            {
                // An empty stored value yields null too, not only a missing one.
                return null;
            }

            // Follows TimeSpan.Parse rules: "00:05:00" is five minutes, while a bare "90" is read
            // as 90 days.
            return TimeSpan.Parse(strVal);
        }

        public string[] GetKeys()
        {
            // Returns a copy, so changing the array does not touch the map. Keys from the work
            // item appear lowercased, except the "evteto.ovf.configuration." ones.
            var keys = new string[_properties.Count];
            _properties.Keys.CopyTo(keys, 0);
            return keys;
        }

        public bool KeyExists(string PropertyName)
        {
            PropertyName = PropertyName.ToLower().Trim();
            // Looks only at stored keys, so it can return false for a name that GetPropertyValue
            // still answers with a default.
            return _properties.ContainsKey(PropertyName);
        }

        #endregion

        #region - private methods -
        /// <summary>
        /// Receives a name that is already lowercased and trimmed. For every name it does not
        /// handle it returns empty, which sends GetPropertyValue on to a plain lookup.
        /// </summary>
        private string getValue(string name)
        {
            if (name == "virtualmachine.admin.hostname")
            {
                // Returns the stored value even when it is empty; there is no default host name.
                if (_properties.ContainsKey("virtualmachine.admin.hostname")) { return _properties["virtualmachine.admin.hostname"]; }
                else { return string.Empty; ; }
            }

            if (name == "VirtualMachine.Admin.Description".ToLower())
            {
                if (_properties.ContainsKey("VirtualMachine.Admin.Description".ToLower()) &&
                    !string.IsNullOrEmpty(_properties["VirtualMachine.Admin.Description".ToLower()]))
                {

                    return string.Format("{0}", _properties["VirtualMachine.Admin.Description".ToLower()]);
                }
                else
                {
                    // Used when the description is missing or empty; yields "Provisioned by EvteTo
                    // vRA".
                    return string.Format("Provisioned by {0} {1}", "EvteTo", "vRA");
                }
            }

            if (name == "virtualmachine.cdrom.attach")
            {
                bool Attach; 
                if (_properties.ContainsKey("virtualmachine.cdrom.attach"))
                {
                    // A stored value, even an empty one, is returned unchanged; only a missing key
                    // gets the default.
                    return _properties["virtualmachine.cdrom.attach"];
                }
                else
                {
                    Logs.WriteDebug(String.Format("Using Default Property Value \"VirtualMachine.CDROM.Attach\" as it is not defined in the workitem"));
                    // bool.ToString yields "True" with a capital T, which GetPropertyValueBool
                    // still reads as true after lowercasing.
                    return (Attach=true).ToString();
                }
            }

            // Covers every NIC index, e.g. "virtualmachine.network0.macaddresstype" defaults to
            // "generated" when absent; a stored empty value is kept.
            if (name.StartsWith("virtualmachine.network") && name.EndsWith(".macaddresstype"))
            {
                if (_properties.ContainsKey(name)) { return _properties[name]; }
                else { return "generated"; }
            }


            // From here down, each known name returns its stored value when it is non-empty and
            // otherwise a fixed default, logging the fallback for some of them.
            if (name == "infrastructure.resourcepool.name")
            {
                if (_properties.ContainsKey("infrastructure.resourcepool.name") &&
                    !string.IsNullOrEmpty(_properties["infrastructure.resourcepool.name"]))
                {
                    return _properties["infrastructure.resourcepool.name"];
                }
                else
                {
                    Logs.WriteDebug(String.Format("Using Default Property Value \"Infrastructure.ResourcePool.Name={0}\" as it is not defined in the workitem", "Resource"));
                    return "Resources";
                }
            }

            if (name == "evteto.scsi.type")
            {
                if (_properties.ContainsKey("evteto.scsi.type") && !string.IsNullOrEmpty(_properties["evteto.scsi.type"]))
                {
                    return _properties["evteto.scsi.type"];
                }
                else
                {
                    Logs.WriteDebug(String.Format("Using Default Property Value \"EvteTo.SCSI.Type={0}\" as it is not defined in the workitem", "LSI"));
                    return "LSI";
                }
            }

            if (name == "evteto.scsi.sharing")
            {
                if (_properties.ContainsKey("evteto.scsi.sharing") && !string.IsNullOrEmpty(_properties["evteto.scsi.sharing"]))
                {
                    return _properties["evteto.scsi.sharing"];
                }
                else
                {
                    Logs.WriteDebug(String.Format("Using Default Property Value \"EvteTo.SCSI.Sharing={0}\" as it is not defined in the workitem", "noSharing"));
                    return "noSharing";
                }
            }

            if (name == "evteto.virtualcenter.folder")
            {
                if (_properties.ContainsKey("evteto.virtualcenter.folder") && !string.IsNullOrEmpty(_properties["evteto.virtualcenter.folder"]))
                {
                    return _properties["evteto.virtualcenter.folder"];
                }
                else
                {
                    Logs.WriteDebug(String.Format("Using Default Property Value \"EvteTo.VirtualCenter.Folder={0}\" as it is not defined in the workitem", "vRA"));
                    return "vRA";
                }
            }

            if (name == "evteto.memory.reservation")
            {
                if (_properties.ContainsKey("evteto.memory.reservation") && !string.IsNullOrEmpty(_properties["evteto.memory.reservation"]))
                {
                    return _properties["evteto.memory.reservation"];
                }
                else
                {
                    Logs.WriteDebug(String.Format("Using Default Property Value \"EvteTo.Memory.Reservation={0}\" as it is not defined in the workitem", "0"));
                    return "0";
                }
            }

            if (name == "virtualmachine.admin.encryptpasswords") 
            {
                if (_properties.ContainsKey("virtualmachine.admin.encryptpasswords") && !string.IsNullOrEmpty(_properties["virtualmachine.admin.encryptpasswords"]))
                {
                    return _properties["virtualmachine.admin.encryptpasswords"];
                }
                else 
                {
                    return "false";
                }
            }

            if (name == "virtualmachine.admin.allowlogin") 
            {
                if (_properties.ContainsKey("virtualmachine.admin.allowlogin") && !string.IsNullOrEmpty(_properties["virtualmachine.admin.allowlogin"]))
                {
                    return _properties["virtualmachine.admin.allowlogin"];
                }
                else 
                {
                    return "true";
                }
            }

            if (name == "virtualmachine.agent.copytodisk")
            {
                if (_properties.ContainsKey("virtualmachine.agent.copytodisk") && !string.IsNullOrEmpty(_properties["virtualmachine.agent.copytodisk"]))
                {
                    return _properties["virtualmachine.agent.copytodisk"];
                }
                else
                {
                    return "true";
                }
            }

            if (name == "infrastructure.admin.machineobjectou")
            {
                if (_properties.ContainsKey("infrastructure.admin.machineobjectou") && !string.IsNullOrEmpty(_properties["infrastructure.admin.machineobjectou"]))
                {
                    // Wraps the OU in double quotes, e.g. OU=Servers is returned as "OU=Servers"
                    // including the quote characters.
                    return string.Format(@"""{0}""", _properties["infrastructure.admin.machineobjectou"]);
                }
                else
                {
                    // Empty here makes GetPropertyValue fall back to the stored value, which is
                    // then empty or missing.
                    return string.Empty;
                }
            }

            //This is for backward compatibility only
            if (name == "EvteTo.Network.Type".ToLower())
            {

                // Starts from VirtualPCNet32 and switches to VirtualE1000 when the operating
                // system name contains "64"; an explicit EvteTo.Network.Type then overrides both.
                EvtetoVirtualEthernetType evtetoVirtualEthernetType = EvtetoVirtualEthernetType.VirtualPCNet32;
                // Goes back through GetPropertyValue. This name has no branch of its own, so the
                // lookup ends in the raw map and yields empty if it is unset.
                string EvteTo_VirtualCenter_OperatingSystem = GetPropertyValue("EvteTo.VirtualCenter.OperatingSystem".ToLower());
                if (EvteTo_VirtualCenter_OperatingSystem.Contains("64"))
                {
                    evtetoVirtualEthernetType = EvtetoVirtualEthernetType.VirtualE1000;
                }

                if (_properties.ContainsKey("EvteTo.Network.Type".ToLower()) && !string.IsNullOrEmpty(_properties["EvteTo.Network.Type".ToLower()]))
                {
                    try
                    {
                        // Names match ignoring case, so "virtuale1000" is accepted. An unknown
                        // name throws ArgumentException, and the choice made from the operating
                        // system name is kept.
                        evtetoVirtualEthernetType = (EvtetoVirtualEthernetType)Enum.Parse(typeof(EvtetoVirtualEthernetType), _properties["EvteTo.Network.Type".ToLower()], true);
                    }
                    catch (ArgumentException)
                    {
                        Logs.WriteDebug(String.Format("Using Default Property Value \"Evteto.Network.Type={0}\" as the value received is incorrect {1}", EvtetoVirtualEthernetType.VirtualPCNet32, _properties["EvteTo.Network.Type".ToLower()]));
                    }
                }
                return evtetoVirtualEthernetType.ToString();
            }

            if (name == "sysprep.guiunattended.adminpassword")
            {
                // A stored but empty sysprep password returns empty with no fallback; the local
                // admin password is used only when the sysprep key is absent.
                if (_properties.ContainsKey("sysprep.guiunattended.adminpassword"))
                {
                    if (!string.IsNullOrEmpty(_properties["sysprep.guiunattended.adminpassword"]))
                    {
                        return _properties["sysprep.guiunattended.adminpassword"];
                    }
                }
                //Default  sysprep password to local "virtualmachine.admin.password" that is passed from vCM
                else if (_properties.ContainsKey("virtualmachine.admin.password") && !string.IsNullOrEmpty(_properties["virtualmachine.admin.password"]))
                {
                    return _properties["virtualmachine.admin.password"];
                }
                return string.Empty;
            }

            // Any other name gets empty, so the caller reads the map directly.
            return string.Empty;
        }

        #endregion
    }
}
