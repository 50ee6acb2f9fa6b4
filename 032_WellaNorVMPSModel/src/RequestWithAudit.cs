/*
 * Keeps a request's audit entries in order. It also writes each audit to the repository action log
 * when a resource message exists for the request type and the audit kind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using WellaNor.VMPS.Model;
using WellaNor.Common;
using WellaNor.Repository.Tracking;
using WellaNor.Common.Enums;
namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class RequestWithAudit : Request
    {
        [DataMember()]
        public List<RequestAudit> AuditEntries
        {
            get { return _audits; }
            set { _audits = value; }
        }
        private List<RequestAudit> _audits = new List<RequestAudit>();

        public void AddRequestAudit(RequestAudit entry)
        {
            // SPECIFIC entries are not added to the list, but they still reach the logging step
            // below. All other entries are stamped with this request's ID before being appended.
            if (entry.AuditType != RequestAuditType.SPECIFIC)
            {
                entry.RequestID = RequestID;
                _audits.Add(entry);
            }

            // The remainder after dividing by 100 gives the base audit kind. For example, an enum
            // value of 105 is treated as 5, both for the resource key and for the action number
            // 10305.
            RequestAuditType auditType = (RequestAuditType)((int)entry.AuditType % 100);
            string messageKeyBase = string.Format("AuditLogMessage{0}{1}", Type.ToString(), auditType.ToString());
            string auditLogMessage = WellaNor.Common.Resources.ResourceManager.GetString(messageKeyBase);
            if (auditLogMessage != null)
            {
                // Nothing is logged unless the key has a resource string. That string is formatted
                // with the machine name as {0}, the entry description as {1} and the state name as
                // {2}.
                RepoAuditing.WriteAction(10300 + (int)auditType, string.Format(auditLogMessage, VirtualMachineName, entry.Description, State.Name), entry.User, VirtualMachineID.ToString(), VirtualMachineName, "VirtualMachine");
            }
        }

        public RequestAudit LastAuditEntry
        {
            // Returns null when the list is empty; otherwise returns the entry appended most
            // recently.
            get { return (_audits.Count > 0) ? _audits[_audits.Count - 1] : null; }
        }
    }
}
