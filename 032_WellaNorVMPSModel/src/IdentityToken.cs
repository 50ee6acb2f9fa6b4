/*
 * Serializable pair of user names: the user and the user being impersonated. The parameterless
 * constructor leaves both null, to be filled through the setters.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class IdentityToken
    {
        public IdentityToken()
        {
        }
        /// <summary>
        /// Sets both backing fields directly, with no null or empty check on either name.
        /// </summary>
        public IdentityToken(string user, string impersonatingUser)
        {
            this.user = user;
            this.impersonatingUser = impersonatingUser;
        }

        private string user;

        [DataMember]
        public string User
        {
            get { return this.user; }
            set { this.user = value; }
        }

        private string impersonatingUser;

        [DataMember]
        public string ImpersonatingUser
        {
            get { return this.impersonatingUser; }
            set { this.impersonatingUser = value; }
        }
    }
}
