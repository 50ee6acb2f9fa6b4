/*
 * Holds what an agent reports in a ping: its version, location, name and types, the physical nodes
 * it sees, its endpoint, a count of processed work items and an optional error code. Each property
 * simply reads and writes its own field, and nothing is checked or derived.
 */
using WellaNor.Common;

using WellaNor.Generic.Messaging.Model;
using System;
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.Common.Model
{
    [Serializable]
    public class PingReport
    {
        private string version;

        public string AgentVersion
        {
            get { return this.version; }
            set { this.version = value; }
        }

        private string location;

        public string AgentLocation
        {
            get { return this.location; }
            set { this.location = value; }
        }

        private string name;

        public string AgentName
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public List<string> AgentTypes { get; set; }

        /// <summary>
        /// Nodes has no setter, so callers fill this one list in place; it starts empty, while
        /// AgentTypes stays null until assigned.
        /// </summary>
        private readonly List<PhysicalNode> nodes = new List<PhysicalNode>();

        public List<PhysicalNode> Nodes
        {
            get { return this.nodes; }
        }

        /// <summary>
        /// Starts as a fresh Endpoint, so it is non-null unless a caller sets null.
        /// </summary>
        private Endpoint endpoint = new Endpoint();

        public Endpoint Endpoint
        {
            get { return this.endpoint; }
            set { this.endpoint = value; }
        }

        private ulong workitemsProcessed;

        public ulong WorkitemsProcessed
        {
            get { return this.workitemsProcessed; }
            set { this.workitemsProcessed = value; }
        }

        /// <summary>
        /// Starts null and stays null until a code is assigned.
        /// </summary>
        private global::WellaNor.Common.PingReport.PingReportErrorCode? errorCode = null;

        public global::WellaNor.Common.PingReport.PingReportErrorCode? ErrorCode
        {
            get { return this.errorCode; }
            set { this.errorCode = value; }
        }

        private string endpointName;

        public string EndpointName
        {
            get { return this.endpointName; }
            set { this.endpointName = value; }
        }
    }
}
