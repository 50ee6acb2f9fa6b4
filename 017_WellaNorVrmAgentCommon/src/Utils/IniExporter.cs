using System.Collections.Generic;
using WellaNor.Common.WorkItems;

namespace WellaNor.Vrm.Agent.Common.Utils
{
	public class IniExporter : IDumpWorkitem
	{
		#region IDumpWorkitem implementation
		/// <summary>
		/// Every property is written to the single section "WellaNor", so a property named
		/// "WorkitemID" or "TaskType" overwrites the fixed values written first.
		/// </summary>
		public bool ExportWorkitem(string FileName, WorkItem Workitem)
		{
			IniFile iniFile = new IniFile(FileName);
			iniFile.WriteString("WellaNor", "WorkitemID", Workitem.WorkItemID.ToString());
			iniFile.WriteString("WellaNor", "TaskType", Workitem.TaskType);

			foreach (KeyValuePair<string, string> property in Workitem.Properties)
			{
				iniFile.WriteString("WellaNor", property.Key, property.Value);
			}
			// Flushes the Windows profile cache so the file is complete once this returns.
			iniFile.UpdateFile();
			return true;
		}
		#endregion
	}
}
