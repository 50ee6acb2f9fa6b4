/*
 * Carries one directory user's names, title, department, directory path, binary security
 * identifier and GUID as a serializable data contract. UserSIDString is not a DataMember, so only
 * the raw UserSID bytes cross the wire. Its text is rebuilt from those bytes each time it is read.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class ActiveDirectoryUser
    {
        public ActiveDirectoryUser() { }

        [DataMember]
        public string Lastname { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Firstname { get; set; }

        [DataMember]
        public string Department { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string LDAPPath { get; set; }

        [DataMember]
        public byte[] UserSID { get; set; }

        public string UserSIDString { get { return UserSIDToString(); } }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public Guid ADUUID { get; set; }

        /// <summary>
        /// Builds "S-revision-authority[-sub...]" from UserSID. It throws if UserSID is null or
        /// shorter than eight bytes, because bytes 0 to 7 are always read.
        /// </summary>
        private string UserSIDToString()
        {
            StringBuilder sidString = new StringBuilder();
            sidString.Append("S-");

            // Add SID revision.
            sidString.Append(UserSID[0].ToString());

            // Next six bytes are SID authority value.
            string strSidAuthority = null;
            long longSidAuthority;
            // The branch depends only on bytes 5 and 6. If either is non-zero, bytes 1 to 6 go
            // through the format string. Otherwise bytes 1 to 4 are combined as a number.
            if (UserSID[6] != 0 || UserSID[5] != 0)
            {
                strSidAuthority =
                    string.Format("0x{0:2x}{1:2x}{2:2x}{3:2x}{4:2x}{5:2x}",
                        (Int16)UserSID[1],
                        (Int16)UserSID[2],
                        (Int16)UserSID[3],
                        (Int16)UserSID[4],
                        (Int16)UserSID[5],
                        (Int16)UserSID[6]);

                sidString.Append("-");
                sidString.Append(strSidAuthority);
            }
            else
            {
                // Byte 1 is taken as the lowest byte and byte 4 as the highest. For example, bytes
                // 1..4 = 5,0,0,0 give 5, so the text so far is "S-1-5".
                longSidAuthority = UserSID[1] + (UserSID[2] << 8) + (UserSID[3] << 16) + (UserSID[4] << 24);

                sidString.Append("-");
                sidString.Append(longSidAuthority.ToString());
            }


            // Get sub authority count...
            int subAuthorityCount = Convert.ToInt32(UserSID[7]);

            // Sub-authorities are appended only for a 28-byte array, which is 8 header bytes plus
            // five 4-byte values. Any other length yields just the revision and authority,
            // whatever byte 7 says.
            if (UserSID.Length == 28)
            {
                // Loop through Sub Authorities.
                int idxSidSubAuthority = 0;
                int currSubAuthorityOffset = 0;
                uint currSubAuthority = 0;
                uint currSidSubAuthority = 0;
                for (idxSidSubAuthority = 0; idxSidSubAuthority < subAuthorityCount; idxSidSubAuthority++)
                {
                    // The offset steps by four from byte 8. For example, index 2 reads bytes 16 to
                    // 19, decoded in the platform's byte order by BitConverter.
                    currSubAuthorityOffset = 8 + (idxSidSubAuthority * 4);
                    currSubAuthority = BitConverter.ToUInt32(UserSID, currSubAuthorityOffset);
                    currSidSubAuthority = Convert.ToUInt32(currSubAuthority);

                    sidString.Append("-");
                    sidString.Append(currSidSubAuthority.ToString());
                }
            }

            return sidString.ToString();
        }
    }
}
