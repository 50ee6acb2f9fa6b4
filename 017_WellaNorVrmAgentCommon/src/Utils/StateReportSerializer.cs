/*
 * Converts a host's virtual machine state report to and from XML. Serialize writes a statusUpdate
 * element carrying the host, with one virtualMachine element per entry. Deserialize reads
 * virtualMachine elements back into a StateReport with name, physical host, power state and id.
 * The power state names Serialize writes are the same poweredOn and poweredOff strings that
 * Deserialize looks for.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using WellaNor.Repository;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Model;

namespace WellaNor.Vrm.Agent.Common.Utils
{
	public class StateReportSerializer
	{
		public static Model.StateReport Deserialize(string Host, string message)
		{
			Model.StateReport StateOfVRM = new Model.StateReport();
			StateOfVRM.HostOrClusterName = Host;
			StateOfVRM.VirtualMachineStateReportList = new List<Model.StateReportInstance>();

			// An empty or null message yields null, not the empty report built above.
			if (string.IsNullOrEmpty(message))
			{
				return null;
			}

			StringReader sr = new StringReader(message);

			XmlReaderSettings ReaderSettings = new XmlReaderSettings();

			ReaderSettings.IgnoreComments = true;
			ReaderSettings.IgnoreWhitespace = true;
			ReaderSettings.IgnoreProcessingInstructions = true;

			XmlReader reader = XmlReader.Create(sr, ReaderSettings);
			// Only the first virtualMachines element is read, and its direct virtualMachine
			// children are visited in order. If it has none, the report comes back with an empty
			// list.
			reader.ReadToFollowing("virtualMachines");
			if (reader.ReadToDescendant("virtualMachine"))
			{
				do
				{
					Model.StateReportInstance VMState = new Model.StateReportInstance();

					VMState.VirtualMachineName = reader.GetAttribute("VirtualMachine.Admin.Name");
					VMState.PhysicalMachineLocation = reader.GetAttribute("physicalHostName");
                    // The match is exact and case-sensitive; any other or missing value gives
                    // unknown.
                    if (reader.GetAttribute("powerState") == "poweredOff")
                    {
                        VMState.PowerState = Model.PowerState.poweredOff;
                    }
                    else if (reader.GetAttribute("powerState") == "poweredOn")
                    {
                        VMState.PowerState = Model.PowerState.poweredOn;
                    }
                    else
                    {
                        VMState.PowerState = Model.PowerState.unknown;
                    }

					// A missing vmId gives a null attribute, and the Guid constructor throws; text
					// that is not a GUID throws FormatException.
					VMState.VirtualMachineUUID = new Guid(reader.GetAttribute("vmId"));

					StateOfVRM.VirtualMachineStateReportList.Add(VMState);
				} while (reader.ReadToNextSibling("virtualMachine"));
			}

			return StateOfVRM;
		}

		public static string Serialize(Model.StateReport report)
		{
			StringBuilder sb = new StringBuilder();

			StringWriter sw = new StringWriter(sb);
			XmlTextWriter xw = new XmlTextWriter(sw);
			xw.WriteStartDocument();
			xw.WriteStartElement("statusUpdate");
			// XmlTextWriter closes an open attribute when the next attribute, element or end
			// element is written, so each WriteStartAttribute followed by WriteString yields one
			// complete attribute.
			xw.WriteStartAttribute("host");
			xw.WriteString(report.HostOrClusterName);
			xw.WriteStartElement("virtualMachines");

			foreach (Model.StateReportInstance item in report.VirtualMachineStateReportList)
			{
				string vmName = item.VirtualMachineName;
				xw.WriteStartElement("virtualMachine");
				xw.WriteStartAttribute("VirtualMachine.Admin.Name");
				xw.WriteString(vmName);

				// Guid.ToString never returns an empty string, so vmId is written for every item.
				if (!string.IsNullOrEmpty(item.VirtualMachineUUID.ToString()))
				{
					xw.WriteStartAttribute("vmId");
					xw.WriteString(item.VirtualMachineUUID.ToString());
				}

				if (item.SetPhysicalMachineSpecified)
				{
					xw.WriteStartAttribute("setPhysicalHost");
					xw.WriteString(item.PhysicalMachineLocation);
				}

				if (item.Missing)
				{
					xw.WriteStartAttribute("vmNotFound");
					xw.WriteString("true");
				}

                // Unknown is left out rather than written, and Deserialize maps a missing
                // powerState back to unknown.
                if (item.PowerState != PowerState.unknown)
                {
                    xw.WriteStartAttribute("powerState");
                    xw.WriteString(item.PowerState.ToString());
                }

				if (!string.IsNullOrEmpty(item.ResourcePool))
				{
					xw.WriteStartAttribute("Infrastructure.ResourcePool.Name");
					xw.WriteString(item.ResourcePool);
				}

				if (!string.IsNullOrEmpty(item.CPUCount.ToString()))
				{
					xw.WriteStartAttribute("VirtualMachine.CPU.Count");
					xw.WriteString(item.CPUCount.ToString());
				}

				if (item.Rogue)
				{
					xw.WriteStartAttribute("rogue");
					xw.WriteString("true");
				}

				// Memory and total disk usage are written for every item, with no check on their
				// values.
				xw.WriteStartAttribute("VirtualMachine.Memory.Size");
				xw.WriteString(item.Memory.ToString());

				xw.WriteStartAttribute("VirtualMachine.Admin.TotalDiskUsage");
				xw.WriteString(item.TotalDiskSpace.ToString());

				xw.WriteEndElement();
			}

			xw.WriteEndElement();
			xw.WriteEndElement();

			return sb.ToString();
		}
	}
}
