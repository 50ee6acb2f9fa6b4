/*
 * Writes INI entries taken from a work item to the file passed as FileName, not the file given to
 * the constructor. Property keys are lower-cased into a lookup. Each non-"file" section from the
 * "Ini" DottedHeirarchy is then written either literally or, when an entry's value names a
 * virtualmachine. or infrastructure. property, as that property's value.
 */
using System.Collections.Generic;
using WellaNor.Common.WorkItems;

namespace WellaNor.Vrm.Agent.Common.Utils
{
	public class IniUpdates : IniFile
	{
		public IniUpdates(string FileName) : base(FileName) { }

		public void WriteCustomPropertiesToFile(WorkItem workitem, string FileName)
		{
			Dictionary<string, string> properties = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> property in workitem.Properties)
			{
				// Keys that differ only in case collapse to one entry, and the last one enumerated
				// wins.
				properties[property.Key.ToLower()] = property.Value;
			}
			IniFile customPropertyWriter = new IniFile(FileName);
			
			PropertyBagHelper workitemHelper = new PropertyBagHelper(workitem, null);
			var bc = new DottedHeirarchy("Ini", workitemHelper);
			foreach (KeyValuePair<string, Dictionary<string, string>> sections in bc.SectionDictionary)
			{
				foreach (KeyValuePair<string, string> properti in sections.Value)
				{
					switch (sections.Key.ToLower())
					{
						case "file":
							break;
						default:
							if (properti.Value.ToLower().StartsWith("virtualmachine.") || properti.Value.ToLower().StartsWith("infrastructure."))
							{
								// For example, "VirtualMachine.Name" is looked up as
								// "virtualmachine.name". If that property is absent, the key is
								// skipped and not written at all.
								if (properties.ContainsKey(properti.Value.ToLower()))
								{
									customPropertyWriter.WriteString(sections.Key, properti.Key, properties[properti.Value.ToLower()]);
								}
							}
							else
							{
								customPropertyWriter.WriteString(sections.Key, properti.Key, properti.Value);
							}
							break;
					}
				}
			}
		}
	}
}
