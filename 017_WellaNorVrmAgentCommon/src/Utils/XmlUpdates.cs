/*
 * Writes a work item to an XML file and reads such a file back: ExportWorkitem emits a Workitem
 * element with Property children, and ImportWorkitem scans nodes by name to rebuild the WorkItem.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using WellaNor.Common.WorkItems;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    /// <summary>
    /// Contract for writing a work item to a named file.
    /// </summary>
    public interface IDumpWorkitem
	{
		bool ExportWorkitem(string FileName, WorkItem Workitem);
	}

	public class XmlUpdates:IDumpWorkitem
    {
		/// <summary>
		/// Writes out a workitem Xml file, used for debugging purposes only
		/// </summary>
		/// <param name="FileName">Relative path of the file</param>
		/// <param name="Workitem">Workitem</param>
		public bool ExportWorkitem(string FileName, WorkItem Workitem)
		{
			XmlWriter writer = XmlWriter.Create(FileName);
			writer.WriteStartDocument();
			writer.WriteStartElement("WellaNor");

			// The second argument is the namespace URI, so the Workitem element carries the work
			// item ID as its default xmlns as well as in WorkitemId.
			writer.WriteStartElement("Workitem", Workitem.WorkItemID.ToString());
			writer.WriteAttributeString("WorkitemId", Workitem.WorkItemID.ToString());
			writer.WriteAttributeString("TaskType", Workitem.TaskType);
			writer.WriteStartElement("Properties");

			foreach (KeyValuePair<string, string> p in Workitem.Properties)
			{
				writer.WriteStartElement("Property");
				writer.WriteAttributeString("Name", p.Key);
				writer.WriteAttributeString("Value", p.Value);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.Close();

			// Always returns true; a failed write surfaces as an exception instead.
			return true;
		}

		/// <summary>
		/// Reads in a workitem Xml file, used for debugging purposes only
		/// </summary>
		/// <param name="FileName">Relative path of the file</param>
		public WorkItem ImportWorkitem(string FileName)
		{
			using (XmlTextReader reader = new XmlTextReader(FileName))
			{
			// A null resolver keeps the reader from fetching external resources such as a DTD.
			reader.XmlResolver = null;
			 WorkItem wi = new WorkItem();
			 wi.Properties = new Dictionary<string,string>();	

			while (reader.Read())
			{
				// Names are compared in lower case, so Workitem and Property match, while other
				// elements, Properties included, fall through.
				switch (reader.Name.ToLower()) 
				{
					case "workitem" :
						// The attribute check skips the Workitem end tag, which has no attributes.
						if (reader.HasAttributes)
						{
							wi.WorkItemID = new Guid(reader.GetAttribute("WorkitemId"));
							wi.TaskType = reader.GetAttribute("TaskType");
						}

						break;
					case "property":
							// Dictionary.Add throws ArgumentException when a property name
							// repeats.
							wi.Properties.Add(reader.GetAttribute("Name"), reader.GetAttribute("Value"));

						break;
				}
			}

			return wi;
			}
		}
	}
}
