/*
 * Exposes console connection details for a virtual machine. Each value is read from the machine's
 * "__vnc." properties through PropertyHelper.GetProperty. The connection fields give an empty
 * string when the machine or its template is missing. Expires parses the stored expiry text, and
 * DisplayExpires turns it into local time for display.
 */
using System;
using System.Globalization;

using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.SelfService.Models
{
    public class ShowConsoleTicketModel
    {
        public VirtualMachine Machine { get; set; }
        public bool IsRequestOperationInProgress { get; set; }
        public int? RequestOperationId { get; set; }

        public DateTime? Expires
        {
            get
            {
                DateTime dt;

                // Expires does not check Machine first, unlike the connection fields below.
                string exp = PropertyHelper.GetProperty(Machine.VirtualMachineProperties, "__vnc.expire");
                // Empty or unparsable expiry text gives null.
                if (!String.IsNullOrEmpty(exp) && DateTime.TryParse(exp, out dt))
                {
                    return dt;
                }

                return null;
            }
        }

        public string ConsoleType
        {
            // The null check looks at the template, but the value itself comes from the machine's
            // property list.
            get { return Machine == null || Machine.VirtualMachineTemplate == null ? string.Empty : PropertyHelper.GetProperty(Machine.VirtualMachineProperties, "__vnc.type"); }
        }

        public string Address
        {
            get { return Machine == null || Machine.VirtualMachineTemplate == null ? string.Empty : PropertyHelper.GetProperty(Machine.VirtualMachineProperties, "__vnc.address"); }
        }

        public string Port
        {
            get { return Machine == null || Machine.VirtualMachineTemplate == null ? string.Empty : PropertyHelper.GetProperty(Machine.VirtualMachineProperties, "__vnc.port"); }
        }

        public string SecurePort
        {
            get { return Machine == null || Machine.VirtualMachineTemplate == null ? string.Empty : PropertyHelper.GetProperty(Machine.VirtualMachineProperties, "__vnc.secureport"); }
        }

        public string Password
        {
            get { return Machine == null || Machine.VirtualMachineTemplate == null ? string.Empty : PropertyHelper.GetProperty(Machine.VirtualMachineProperties, "__vnc.password"); }
        }

        public string DisplayExpires
        {
            get
            {
                if (Expires == null) return string.Empty;
                else
                    return Expires.Value.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
            }
        }
    }
}
