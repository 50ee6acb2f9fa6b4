/*
 * Extends Request with display text for a reclamation: its workflow state, plus the action, state,
 * user and date of its latest audit entry. The latest audit is picked from RequestAudits and
 * cached. Text comes from resource lookups that fall back to the raw names when no resource is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WellaNor.ManagementModel;
using WellaNor.Common.Enums;
using WellaNor.Web.Common.Resources;

namespace WellaNor.Web.Common.Models
{
	public class ReclamationRequest : Request
	{
		public string Status { get { return GetWorkflowStateDisplayText(RequestState); } }
		public string LastAction 
		{ 
			get 
			{ 
				if (RequestAudit != null)
				{
					RequestAuditType reqAudType = (RequestAuditType)RequestAudit.RequestAuditTypeID.Value;
					string enumString = reqAudType.ToString();
					// The enum member name forms the resource key, so a member X is looked up as
					// RequestAuditType_X, and X itself is returned when that resource is missing
					// or empty.
					string resourceKey = string.Concat("RequestAuditType_", enumString);
					string result = WellaNor.Web.Common.Resources.Enums.ResourceManager.GetString(resourceKey);
					return !string.IsNullOrEmpty(result) ? result : enumString;
				}
				return string.Empty;				
			} 
		}
		public string LastActionState { get { return (RequestAudit == null) ? string.Empty : GetWorkflowStateDisplayText(RequestAudit.RequestAuditState); } }
		public string LastActionUser { get { return (RequestAudit == null) ? string.Empty : RequestAudit.RequestAuditUser; } }
		public DateTime LastActionDate { get { return (RequestAudit == null || RequestAudit.RequestAuditDate == null ) ? DateTime.MinValue : RequestAudit.RequestAuditDate.Value; } }

		public Guid DisplayIconId
		{
			get
			{
				if (VirtualMachine.VirtualMachineTemplate == null)
					return Guid.Empty;
				return VirtualMachine.VirtualMachineTemplate.DisplayIconId.GetValueOrDefault();
			}
		}

		private RequestAudit requestAudit;

		private RequestAudit RequestAudit
		{
			get
			{
				// Audits with no user are skipped and the newest by date is kept. A null result is
				// not cached, so the query runs again on each access until an audit is found.
				if (requestAudit == null && RequestAudits != null)
					requestAudit = RequestAudits.Where(ra => ra.RequestAuditUser != null).OrderByDescending(ra => ra.RequestAuditDate).FirstOrDefault();
				return requestAudit;
			}
		}

		/// <summary>
		/// Tries the key with the Reclaim_ prefix, then the key with the All_ prefix, and falls
		/// back to the state name itself when both are missing or empty.
		/// </summary>
		private static string GetWorkflowStateDisplayText(string stateName)
		{
			var result = Workflows.ResourceManager.GetString("Reclaim_" + stateName);

			if (string.IsNullOrEmpty(result)) result = Workflows.ResourceManager.GetString("All_" + stateName);
			if (string.IsNullOrEmpty(result)) result = stateName;

			return result;
		}
	}
}
