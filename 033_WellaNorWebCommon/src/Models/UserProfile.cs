/*
 * Exposes three string settings of an ASP.NET profile: Theme, View and MachineDetails. Each is
 * read and written through ProfileBase's indexer under its own name and is marked as unavailable
 * to anonymous users. A stored value that is not a string reads back as null.
 */
using System.Web.Profile;

namespace WellaNor.Web.Common.Models
{
    public class UserProfile : ProfileBase
    {
        [SettingsAllowAnonymous(false)]
        public string Theme
        {
            get
            {
                return (this["Theme"] as string);
            }

            set
            {
                this["Theme"] = value;
            }
        }

        [SettingsAllowAnonymous(false)]
        public string View
        {
            get
            {
                return (this["View"] as string);
            }

            set
            {
                this["View"] = value;
            }
        }

        [SettingsAllowAnonymous(false)]
        public string MachineDetails
        {
            get
            {
                return (this["MachineDetails"] as string);
            }

            set
            {
                this["MachineDetails"] = value;
            }
        }
    }
}
