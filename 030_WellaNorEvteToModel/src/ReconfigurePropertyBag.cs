/*
 * Turns a device index into the property-bag key for one disk or network card setting. Most
 * methods pass a PropertyBagKeys template and the index to PropertyBagKeys.FormatPropertyCount.
 * The disk letter, device ID and IsFixed keys are instead built here by appending a suffix to the
 * disk prefix. Every method is static and keeps no state, so the same index always yields the same
 * key.
 */
using System.Globalization;
using WellaNor.ManagementModel.Common.CustomProperties;

namespace WellaNor.ManagementModel
{
    /// <summary>
    /// Builds the names of the per-device custom properties of a machine (disks and network cards)
    /// for a device index: FormDiskSizeKey(1) gives "VirtualMachine.Disk1.Size".
    /// </summary>
    public static class ReconfigurePropertyBag
    {
        /// <summary>
        /// The trailing dot is part of the template, so callers can append the setting name with no
        /// separator.
        /// </summary>
        private const string DiskPrefix = "VirtualMachine.Disk{0}.";

        /// <summary>
        /// Formats the index with the invariant culture so the key text does not depend on the
        /// thread's culture, then puts the caller's prefix in front. A null prefix concatenates as
        /// empty. The index is not checked, so -1 gives "VirtualMachine.Disk-1.". Example:
        /// FormDiskDeviceKey("Old.", 3) returns "Old.VirtualMachine.Disk3.".
        /// </summary>
        public static string FormDiskDeviceKey(string prefix, int index)
        {
            return prefix + string.Format(CultureInfo.InvariantCulture, DiskPrefix, index);
        }

        /// <summary>
        /// The index goes into the PropertyBagKeys template unchanged; every FormatPropertyCount
        /// method below follows the same pattern.
        /// </summary>
        public static string FormDiskSizeKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormDiskSizeKey, index); }

        public static string FormDiskStorageKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormDiskStorageKey, index); }

        public static string FormDiskStorageReservationPolicyKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormDiskStorageReservationPolicyKey, index); }

        public static string FormDiskExternalIDKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormDiskExternalIDKey, index); }

        public static string FormDiskIsCloneKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormDiskIsCloneKey, index); }

        public static string FormDiskLabelKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormDiskLabelKey, index); }

        /// <summary>
        /// Passing an empty prefix yields the bare disk key, so index 2 gives
        /// "VirtualMachine.Disk2.Letter".
        /// </summary>
        public static string FormDiskLetterKey(int index) { return FormDiskDeviceKey(string.Empty, index) + "Letter"; }

        public static string FormDiskDeviceIDKey(int index) { return FormDiskDeviceKey(string.Empty, index) + "DeviceID"; }

        /// <summary>
        /// Built the same way as the letter and device ID keys, ending in "IsFixed".
        /// </summary>
        public static string FormDiskIsFixedKey(int index) { return FormDiskDeviceKey(string.Empty, index) + "IsFixed"; }

        /// <summary>
        /// All the network card keys come from PropertyBagKeys templates; none of them uses the
        /// disk prefix above.
        /// </summary>
        public static string FormNetworkInterfaceCardAddressKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardAddressKey, index); }

        public static string FormNetworkInterfaceCardNameKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardNameKey, index); }

        public static string FormNetworkInterfaceCardMacAddressKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardMacAddressKey, index); }

        public static string FormNetworkInterfaceCardSubnetMaskKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardSubnetMaskKey, index); }

        public static string FormNetworkInterfaceCardGatewayKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardGatewayKey, index); }

        public static string FormNetworkInterfaceCardPrimaryDnsKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardPrimaryDnsKey, index); }

        public static string FormNetworkInterfaceCardSecondaryDnsKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardSecondaryDnsKey, index); }

        public static string FormNetworkInterfaceCardDnsSuffixKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardDnsSuffixKey, index); }

        public static string FormNetworkInterfaceCardDnsSearchSuffixesKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardDnsSearchSuffixesKey, index); }

        public static string FormNetworkInterfaceCardPrimaryWinsKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardPrimaryWinsKey, index); }

        public static string FormNetworkInterfaceCardSecondaryWinsKey(int index) { return PropertyBagKeys.FormatPropertyCount(PropertyBagKeys.FormNetworkInterfaceCardSecondaryWinsKey, index); }
    }
}
