using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// View model for hosts and host information.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class HostViewModel : HostInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public HostViewModel()
        {
            // Nothing needed here right now
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostViewModel"/> class and correctly casts
        /// the legacy objects used.
        /// </summary>
        /// <param name="host">
        /// The host object to cast
        /// </param>
        internal HostViewModel(Host host) : base(host)
        {
            // Set the various types of managed
            this.IsManaged = host.IsVRMManaged.GetValueOrDefault();
            // Missing values read as false.
            this.IsCluster = host.IsCluster.GetValueOrDefault();
            // A VM host has an agent unless its endpoint interface type is exactly "Scvmm"; the
            // match is case-sensitive and a host with no endpoint counts as having one.
            this.HasAgent = (MachineTypeT)host.MachineType == MachineTypeT.Virtual && (host.ManagementEndpoint == null || host.ManagementEndpoint.InterfaceType != "Scvmm");
            var isVM = (MachineTypeT)host.MachineType == MachineTypeT.Virtual;

            // Fill out information that involves other child objects
            if(this.HasAgent && host.Agent != null)
            {
                // Agent details are filled only when an agent is expected and loaded; otherwise
                // AgentId stays null.
                this.AgentId = host.Agent.AgentID;
                this.AgentName = host.Agent.AgentName;
                this.IsAgentAlive = host.Agent.AgentAlive.GetValueOrDefault();
            }

            if(host.ManagementEndpoint != null)
            {
                this.ManagementEndpointName = host.ManagementEndpoint.ManagementEndpointName;
                // The interface type name stays null when the endpoint has no type info loaded.
                this.InterfaceTypeName = host.ManagementEndpoint.InterfaceTypeInfo != null ? host.ManagementEndpoint.InterfaceTypeInfo.DisplayName : null;
            }

            // Memory and storage totals are set only for VM hosts and stay null for others.
            if(isVM)
            {
                // Round to one decimal place only
                this.TotalMemoryGB = (float)Math.Round(host.HostTotalMemoryMB.GetValueOrDefault() / 1024.0, 1);
                this.TotalStorageGB = (float)host.HostTotalStorageGB.GetValueOrDefault();
            }

            // All counts and quotas stay null when the host has no reservations, not zero.
            if(host.HostReservations != null && host.HostReservations.Any())
            {
                this.ReservationsCount = host.HostReservations.Count();
                // Reservations without stats count as zero machines.
                this.MachinesCount = host.HostReservations.Sum(hr => hr.HostReservationStats != null ? hr.HostReservationStats.MachinesTotal : 0);
                this.ReservedQuota = host.HostReservations.Sum(hr => hr.HostReservationStats != null ? hr.HostReservationStats.MachinesAllocated : 0);
                // Any reservation with no power-on limit makes the total quota infinite, e.g.
                // limits 4 and none give infinity.
                this.TotalQuota = host.HostReservations.Sum(hr => hr.MaxVMsPowerOn.GetValueOrDefault() != 0 ? hr.MaxVMsPowerOn.Value : float.PositiveInfinity);

                if((MachineTypeT)host.MachineType == MachineTypeT.Virtual)
                {
                    // Memory is summed as long so many large reservations cannot overflow int,
                    // then shown in GB to one decimal, e.g. 3 072 MB gives 3.0.
                    this.ReservedMemoryGB = (float)Math.Round(host.HostReservations.Sum(hr => (long)hr.ReservationMemorySizeMB.GetValueOrDefault()) / 1024.0, 1);
                    // Null storage sizes are skipped by the nullable Sum, so the result is zero
                    // rather than null when none are set.
                    this.ReservedStorageGB = host.HostReservations.Sum(hr => hr.ReservationStorageSizeGB);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this host is vrm managed.
        /// </summary>
        public bool IsManaged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is is a host that represents a cluster.
        /// </summary>
        public bool IsCluster { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this host has a vrm agent
        /// </summary>
        public bool HasAgent { get; set; }

        /// <summary>
        /// Gets or sets the id of the agent
        /// </summary>
        public Guid? AgentId { get; set; }

        /// <summary>
        /// Gets or sets the name of the agent
        /// </summary>
        public string AgentName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the agent is alive
        /// </summary>
        public bool IsAgentAlive { get; set; }

        /// <summary>
        /// Gets or sets the management endpoint name
        /// </summary>
        public string ManagementEndpointName { get; set; }

        /// <summary>
        /// Gets or sets the interface type name
        /// </summary>
        public string InterfaceTypeName { get; set; }

        /// <summary>
        /// Gets or sets the number of reservations
        /// </summary>
        public int? ReservationsCount { get; set; }

        /// <summary>
        /// Gets or sets the count of machines
        /// </summary>
        public int? MachinesCount { get; set; }

        /// <summary>
        /// Gets reserved quota
        /// </summary>
        public float? ReservedQuota { get; private set; }

        /// <summary>
        /// Gets total quota
        /// </summary>
        public float? TotalQuota { get; private set; }

        /// <summary>
        /// Gets total memory in GB
        /// </summary>
        public float? TotalMemoryGB { get; private set; }

        /// <summary>
        /// Gets reserved memory in GB
        /// </summary>
        public float? ReservedMemoryGB { get; private set; }

        /// <summary>
        /// Gets total storage in GB
        /// </summary>
        public float? TotalStorageGB { get; private set; }

        /// <summary>
        /// Gets reserved storage in GB
        /// </summary>
        public float? ReservedStorageGB { get; private set; }
    }
}
