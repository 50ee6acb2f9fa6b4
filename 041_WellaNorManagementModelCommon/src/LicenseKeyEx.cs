/*
 * Serializable data holder for a license key's edition, units, expiry and serial number, plus
 * IsExpired and IsInvalid flags, which callers set rather than anything computing them here.
 */
using System;

namespace WellaNor.ManagementModel.Common
{
    [Serializable]
    public class LicenseKeyEx
    {
        #region Public properpties
        public Int32 Id { get; set; }
        public Int32 LicenseEdition { get; set;}
        public Int32? LicenseUnit { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public Int32? LicensedUnits { get; set; }
        public Int32? UsedUnits { get; set; }

        public string SerialNumber {get; set;}
        public Boolean IsExpired { get; set; }
        public Boolean IsInvalid { get; set; }
        #endregion
    }
}
