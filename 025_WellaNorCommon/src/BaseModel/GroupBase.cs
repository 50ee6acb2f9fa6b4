/*
 * Carries a group's identifier, test flag, name and administrator email. The DataContract and
 * DataMember attributes let the WCF DataContractSerializer write exactly these four properties
 * under the declared contract namespace, and Serializable also allows the formatters that rely on
 * it.
 */
using System.Runtime.Serialization;
using System;

namespace WellaNor.Common.BaseModel
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.Common.BaseModel")]
    public class GroupBase
    {
        
        [DataMember]
        public Guid GroupID { get; set; }

        [DataMember]
        public Boolean IsTestGroup { get; set; }

        [DataMember()]
        public string Name { get; set; }

        [DataMember()]
        public string AdministratorEmail { get; set; }
    }
}
