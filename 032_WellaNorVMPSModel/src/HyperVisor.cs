/*
 * Hypervisor connection settings and the credentials they use. HyperVisor stores only the IDs of
 * its credential and agents. HyperVisorEx adds the resolved objects, and each of its setters
 * copies the object's ID into the matching base field. Credential keeps a password that callers
 * can pass through encrypt or scramble functions they supply. CredentialAssoc links a credential
 * to a group or a template.
 */
using System;
using System.Runtime.Serialization;
using WellaNor.Common;

namespace WellaNor.VMPS.Model {
    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class HyperVisor : VrmEntityWithDescription
    {
        [DataMember]
        public HyperVisorType Type { get; set; }
        [DataMember]
        public string ManagementURL { get; set; }
        [DataMember]
        public Guid CredentialID { get; set; }
        [DataMember]
        public Guid HypervisorAgentID { get; set; }
        [DataMember]
        public Guid MonitoringAgentID { get; set; }
        [DataMember]
        public bool ProvisioningEnabled { get; set; }
        [DataMember]
        public string DataCenterName { get; set; }

    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class HyperVisorEx : HyperVisor
    {
        /// <summary>
        /// These fields hold the resolved objects; the matching IDs are in the base class.
        /// </summary>
        private Credential credential = null;
        private Agent hypervisorAgent = null;
        private Agent monitoringAgent = null;

        /// <summary>
        /// A non-null value overwrites CredentialID. Null keeps the previous ID. Base class members
        /// are deserialized before derived ones, so a non-null object in a message wins over the
        /// ID.
        /// </summary>
        [DataMember]
        public Credential Credential
        {
            get
            {
                return credential;
            }
            set
            {
                credential = value;
                if (credential != null)
                    CredentialID = credential.ID;
            }
        }

        /// <summary>
        /// Same pattern as Credential: a non-null agent sets HypervisorAgentID, and null leaves it
        /// alone.
        /// </summary>
        [DataMember]
        public Agent HypervisorAgent
        {
            get
            {
                return hypervisorAgent;
            }
            set
            {
                hypervisorAgent = value;
                if (hypervisorAgent != null)
                    HypervisorAgentID = hypervisorAgent.ID;
            }
        }

        /// <summary>
        /// Same pattern, feeding MonitoringAgentID.
        /// </summary>
        [DataMember]
        public Agent MonitoringAgent
        {
            get
            {
                return monitoringAgent;
            }
            set
            {
                monitoringAgent = value;
                if (monitoringAgent != null)
                    MonitoringAgentID = monitoringAgent.ID;
            }
        }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class Credential : VrmEntity, IEncryptable, IScrambleable, ICloneable
    {
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string Domain { get; set; }
        /// <summary>
        /// In serialized form
        /// </summary>
        [DataMember]
        public string Certificate { get; set; }
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Replaces Password with whatever the function returns, null included. There is no flag
        /// recording the current state, so calling it twice applies the function twice, and callers
        /// must pair it with Decrypt themselves.
        /// </summary>
        public void Encrypt(Func<string, string> encryptFunc)
        {
            Password = encryptFunc(Password);
            return;
        }

        public void Decrypt(Func<string, string> decryptFunc)
        {
            Password = decryptFunc(Password);
            return;
        }

        /// <summary>
        /// The new Credential is filled by the inherited Copy, so how much is duplicated depends on
        /// that method.
        /// </summary>
        public object Clone()
        {
            var clone = new Credential();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// Scramble and Unscramble follow the same in-place pattern as Encrypt, under a separate
        /// interface.
        /// </summary>
        public void Scramble(Func<string, string> scrambleFunc)
        {
            Password = scrambleFunc(Password);
            return;
        }

        public void Unscramble(Func<string, string> unscrambleFunc)
        {
            Password = unscrambleFunc(Password);
            return;
        }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class CredentialAssoc : VrmEntity
    {
        /// <summary>
        /// Holds whole objects, not IDs; any of them may be left null.
        /// </summary>
        [DataMember]
        public Credential Credential { get; set; }
        [DataMember]
        public Group Group { get; set; }
        [DataMember]
        public VirtualMachineTemplate Template { get; set; }

    }
}
