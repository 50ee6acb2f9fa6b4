/*
 * Extends the audited request with object links to the virtual machine, group, template and host.
 * None of these has a DataMember attribute, so data-contract serialization leaves them out.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class RequestEx : RequestWithAudit {

        public VirtualMachine VirtualMachine {
            get;
            set;
        }

        public GroupBase Group {
            get;
            set;
        }

        public VirtualMachineTemplate Template {
            get;
            set;
        }

        public HostBase Host {
            get;
            set;
        }

    }
}
