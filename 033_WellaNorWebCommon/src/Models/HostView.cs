/*
 * Wraps a management Host for display and editing, adding quota, memory and storage usage figures
 * and a location stored as a host property. Assigning Host, including through the constructor,
 * runs Initialize, which computes those totals once. Later changes to the host's reservations are
 * not seen until Host is assigned again. Resource and location features apply only to virtual
 * hosts, and the percentage properties recompute from the cached totals on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Models
{
    public class HostView
    {
        private Host host;

        public HostView() { }

        public HostView(Host host)
        {
            Host = host;
        }

        /// <summary>
        /// Each assignment recomputes the cached totals.
        /// </summary>
        public Host Host
        {
            get { return host; }
            set
            {
                host = value;
                Initialize();
            }
        }

        public string Location
        {
            get
            {
                var locationProperty = GetLocationProperty();
                return locationProperty == null ? null : locationProperty.PropertyValue;
            }
            // Updates an existing location property in place; otherwise it adds a new one, but
            // only for a virtual host and a non-blank value, so blank input never creates the
            // property.
            set
            {
                var locationProperty = GetLocationProperty();
                if(locationProperty != null)
                    locationProperty.PropertyValue = value;
                else
                {
                    if(HasCostProfile && !string.IsNullOrWhiteSpace(value))
                    {
                        locationProperty = new HostProperty()
                        {
                            Host = Host,
                            PropertyName = "Vrm.DataCenter.Location",
                            PropertyValue = value,
                        };

                        Host.HostProperties.Add(locationProperty);
                    }
                }
            }
        }

        public int MachinesTotal
        {
            get
            {
                // A missing host or reservation list gives 0.
                if (Host == null || Host.HostReservations == null) return 0;
                return Host.HostReservations.Sum(hr => hr.HostReservationStats.MachinesTotal);
            }
        }

        public bool HasResources
        {
            get { return Host != null && Host.MachineType == (int)WellaNor.ManagementModel.MachineTypeT.Virtual; }
        }

        /// <summary>
        /// Reports an agent for virtual hosts unless the endpoint's interface type is exactly
        /// Scvmm; a host with no endpoint counts as having one.
        /// </summary>
        public bool HasAgent
        {
            get { return Host != null && Host.MachineType == (int)WellaNor.ManagementModel.MachineTypeT.Virtual && (Host.ManagementEndpoint == null || Host.ManagementEndpoint.InterfaceType != "Scvmm"); }
        }

        public bool HasCostProfile
        {
            get { return Host != null && Host.MachineType == (int)WellaNor.ManagementModel.MachineTypeT.Virtual; }
        }

        public float TotalQuota { get; private set; }
        public float ReservedQuota { get; private set; }
        /// <summary>
        /// An unlimited (infinite) or zero total reports 0%. Example: 3 allocated of 8 gives 37.5,
        /// which Math.Round makes 38.
        /// </summary>
        public int PercentUsedQuota
        {
            get
            {
                return TotalQuota == 0 || Single.IsPositiveInfinity(TotalQuota) ? 0 : (int)Math.Round((ReservedQuota / TotalQuota * 100));
            }
        }

        public float? TotalMemory { get; private set; }
        public float? ReservedMemory { get; private set; }
        /// <summary>
        /// Null for non-virtual hosts; a missing or zero total gives 0 rather than dividing by
        /// zero.
        /// </summary>
        public int? PercentUsedMemory
        {
            get { return !HasResources ? (int?)null : TotalMemory.GetValueOrDefault() != 0 ? (int)Math.Round((ReservedMemory.GetValueOrDefault() / TotalMemory.GetValueOrDefault() * 100)) : 0; }
        }

        public float? TotalStorage { get; private set; }
        public float? ReservedStorage { get; private set; }
        public int? PercentUsedStorage
        {
            get { return !HasResources ? (int?)null : TotalStorage.GetValueOrDefault() != 0 ? (int)Math.Round((ReservedStorage.GetValueOrDefault() / TotalStorage.GetValueOrDefault() * 100)) : 0; }
        }

        HostProperty GetLocationProperty()
        {
            if (Host == null || !HasCostProfile) return null;
            return Host.HostProperties
                .Where(ep => ep.PropertyName == "Vrm.DataCenter.Location")
                .FirstOrDefault();
        }

        void Initialize()
        {
            if (Host != null && Host.HostReservations != null)
            {
                // Reservations without stats add nothing to the allocated count.
                ReservedQuota = Host.HostReservations.Sum(hr => hr.HostReservationStats != null ? hr.HostReservationStats.MachinesAllocated : 0);
                TotalQuota = 0;
                foreach (var hr in Host.HostReservations)
                {
                    // A reservation with no power-on limit (null or 0) makes the whole quota
                    // unlimited, and adding later finite limits to infinity keeps it infinite.
                    if (hr.MaxVMsPowerOn.GetValueOrDefault() == 0)
                    {
                        TotalQuota = Single.PositiveInfinity;
                    }
                    else
                    {
                        TotalQuota += hr.MaxVMsPowerOn.Value;
                    }
                }

                if (HasResources)
                {
                    // Converts memory from MB to GB, rounded to one decimal: 1536 MB becomes 1.5.
                    TotalMemory = (float)Math.Round(Host.HostTotalMemoryMB.GetValueOrDefault() / 1024.0, 1);
                    ReservedMemory = (float)Math.Round(Host.HostReservations.Sum(hr => hr.ReservationMemorySizeMB.GetValueOrDefault()) / 1024.0, 1);
                    TotalStorage = (float)Host.HostTotalStorageGB.GetValueOrDefault();
                    // Storage is already in GB, so it is summed without conversion.
                    ReservedStorage = Host.HostReservations.Sum(hr => hr.ReservationStorageSizeGB.GetValueOrDefault());
                }
            }
        }
    }
}
