/*
 * Builds the ping report XML as a string. The root pingReport element carries the agent name,
 * assembly version, location and processed count. It is followed by optional Endpoint, ErrorCode
 * and ManagementEndpoint elements, a Nodes list and an AgentTypes list. Optional values are
 * skipped when null or empty. IsWellaNorTestServer is shared static state and only affects the
 * reported location.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using WellaNor.Vrm.Agent.Common.Model;

namespace WellaNor.Vrm.Agent.Common.Utils
{
	/// <summary>Contains all of the method and objects for <see cref="PingReport"/> serialization</summary>
	public static class PingReportSerializer
	{
		/// <summary>When set to true this means that the Agent IS running against our own test servers. This value will default to false shen deployed to our partners sites</summary>
		public static bool IsWellaNorTestServer { get; set; }

		/// <summary>Serializes the specified ping report.</summary>
		/// <param name="report">The ping report.</param>
		/// <returns>The serialized ping report</returns>
		public static string Serialize(PingReport report)
		{
			var sb = new StringBuilder();

			var sw = new StringWriter(sb);

			// Because the writer targets a StringWriter, WriteStartDocument declares utf-16
			// encoding no matter how the string is sent later.
			var xw = new XmlTextWriter(sw);
			xw.WriteStartDocument();

			xw.WriteStartElement("pingReport");
			// Each open attribute is closed automatically by the next WriteStartAttribute or
			// WriteStartElement. For that reason, all root attributes must be written before the
			// first child element.
			xw.WriteStartAttribute("agentName");
			xw.WriteString(report.AgentName);
			xw.WriteStartAttribute("agentVersion");
			xw.WriteString(GetVersion);
			xw.WriteStartAttribute("agentLocation");
			xw.WriteString(GetLocation());
			xw.WriteStartAttribute("WorkitemsProcessed");
			xw.WriteString(report.WorkitemsProcessed.ToString());

			// A null Endpoint omits the whole element, while an empty field omits only its
			// attribute.
			if(report.Endpoint != null)
			{
				xw.WriteStartElement("Endpoint");
				if (!String.IsNullOrEmpty(report.Endpoint.ExternalReferenceId))
				{
					xw.WriteStartAttribute("externalReferenceId");
					xw.WriteString(report.Endpoint.ExternalReferenceId);
				}
				if (!String.IsNullOrEmpty(report.Endpoint.ProductName))
				{
					xw.WriteStartAttribute("productName");
					xw.WriteString(report.Endpoint.ProductName);
				}
				if (!String.IsNullOrEmpty(report.Endpoint.Version))
				{
					xw.WriteStartAttribute("version");
					xw.WriteString(report.Endpoint.Version);
				}
				if (!String.IsNullOrEmpty(report.Endpoint.LicenseName))
				{
					xw.WriteStartAttribute("licenseName");
					xw.WriteString(report.Endpoint.LicenseName);
				}
				xw.WriteEndElement();
			}

			if(report.ErrorCode != null)
			{
				xw.WriteStartElement("ErrorCode");
				// ErrorCode is nullable, and its underlying value is written as element text.
				xw.WriteString(report.ErrorCode.Value.ToString());
				xw.WriteEndElement();
			}

			if (!string.IsNullOrWhiteSpace(report.EndpointName))
			{
				xw.WriteStartElement("ManagementEndpoint");
				xw.WriteStartAttribute("Name");
				xw.WriteString(report.EndpointName);
				xw.WriteEndElement();
			}

			// The Nodes wrapper is written even when there are no nodes, which gives an empty
			// element.
			xw.WriteStartElement("Nodes");
			foreach (var node in report.Nodes)
			{
				xw.WriteStartElement("Node");

				xw.WriteStartAttribute("name");
				xw.WriteString(node.Name);
				xw.WriteStartAttribute("type");
				xw.WriteString(node.Type.ToString());

				if (!String.IsNullOrEmpty(node.Identity))
				{
					xw.WriteStartAttribute("identity");
					xw.WriteString(node.Identity);	
				}
				if (!String.IsNullOrEmpty(node.ParentIdentity))
				{
					xw.WriteStartAttribute("parentIdentity");
					xw.WriteString(node.ParentIdentity);
				}
				if (!String.IsNullOrEmpty(node.DatacenterExternalReferenceId))
				{
					xw.WriteStartAttribute("datacenterExternalReferenceId");
					xw.WriteString(node.DatacenterExternalReferenceId);	
				}
				if (!String.IsNullOrEmpty(node.ExternalReferenceId))
				{
					xw.WriteStartAttribute("externalReferenceId");
					xw.WriteString(node.ExternalReferenceId);
				}

				xw.WriteStartAttribute("isCluster");
				// bool.ToString yields "True" or "False", always written regardless of other
				// fields.
				xw.WriteString(node.IsCluster.ToString());

				if (node.ManagementEndpointId != null)
				{
					xw.WriteStartAttribute("managementEndpointId");
					xw.WriteString(node.ManagementEndpointId.ToString());
				}

				xw.WriteEndElement();
			}
			xw.WriteEndElement();


			// A null AgentTypes list still produces an empty AgentTypes element.
			xw.WriteStartElement("AgentTypes");
			if (report.AgentTypes != null)
			{
				foreach (var type in report.AgentTypes)
				{
					xw.WriteStartElement("AgentType");

					xw.WriteStartAttribute("name");
					xw.WriteString(type);

					xw.WriteEndElement();
				}
			}
			xw.WriteEndElement();

			// This closes pingReport. The StringBuilder then holds the finished document.
			xw.WriteEndElement();

			return sb.ToString();
		}

		/// <summary>Gets the version of the code.</summary>
		/// <value>The version.</value>
		static string GetVersion
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		/// <summary>Gets the location reported for this agent.</summary>
		static string GetLocation()
		{
			// When the flag is set, the fixed label replaces the real machine name, so test runs
			// from different machines report the same location.
			if (IsWellaNorTestServer)
				return "TestBuildServer";
			else
				return System.Environment.MachineName;
		}
	}
}
