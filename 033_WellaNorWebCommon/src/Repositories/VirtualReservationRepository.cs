/*
 * Reads and writes virtual-machine host reservations through a data service context. GetAll
 * narrows the inherited reservation query to virtual machine types. GetById builds on that query,
 * expands the reservation's related entities, then points each loaded storage and NIC link back at
 * its reservation. Add and Update let the base class save the reservation itself, relink its
 * resource pool, and then reconcile the storage and NIC link collections against the stored ones.
 */
using WellaNor.Web.Common.Models;
using WellaNor.ManagementModel;
using WellaNor.Common;
using WellaNor.Repository;
using System;
using System.Data.Services.Client;
using System.Linq;
using WellaNor.Web.Common.Utilities;
using WellaNor.ProfileModel;
using System.Linq.Expressions;
using WellaNor.UcsModel;
using ManagementEndpoint = WellaNor.ManagementModel.ManagementEndpoint;


namespace WellaNor.Web.Common.Repositories
{
    public class VirtualReservationRepository : ReservationRepository<VirtualReservation>
    {
        public VirtualReservationRepository(IBusinessSession session) : base(session)
        {
        }

        /// <summary>
        /// Queries made through this method, and so through GetById, only return reservations whose
        /// MachineType equals the Virtual value.
        /// </summary>
        public override IServerBackedCollection<VirtualReservation> GetAll()
        {
            return base.GetAll().Filter<HostReservation>(hr => hr.MachineType == (int)MachineTypeT.Virtual);
        }

        public override VirtualReservation GetById(object id)
        {
            // An id that is not a Guid gives a null guidId, and the method then returns null
            // without querying.
            Guid? guidId = id as Guid?;
            VirtualReservation reservation = guidId.HasValue ? GetAll()
                    .Expand<HostReservation>(hr => hr.Host)
                    .Expand<HostReservation>(hr => hr.HostReservationPolicy)
                    .Expand<HostReservation>(hr => hr.HostReservationProperties)
                    .Expand<HostReservation>(hr => hr.Alert.AlertEmailAddresses)
                    .Expand<HostReservation>(hr => hr.Alert.AlertItems)
                    .Expand<HostReservation>(hr => hr.HostReservationToStorages.First().HostReservationToStorageStats)
                    .Expand<HostReservation>(hr => hr.HostReservationToStorages.First().HostToStorage)
                    .Expand<HostReservation>(hr => hr.HostNicToReservations.First().HostNic)
                    .Expand<HostReservation>(hr => hr.HostNicToReservations.First().StaticIPv4NetworkProfile)
                    .Expand<HostReservation>(hr => hr.ResourcePool)
                    .Filter<HostReservation>(hr => hr.HostReservationID == guidId.Value)
                    .FirstOrDefault() : null;
            // Each expanded storage and NIC link gets a back-reference to the loaded
            // HostReservation, so walking from a link to its reservation reaches this same object;
            // when nothing matched, both blocks are skipped.
            if (reservation != null && reservation.HostReservationToStorages != null)
            {
                foreach (HostReservationToStorage reservationToStorage in reservation.HostReservationToStorages)
                {
                    reservationToStorage.HostReservation = reservation.HostReservation;
                }
            }
            if (reservation != null && reservation.HostNicToReservations != null)
            {
                foreach (HostNicToReservation networkToStorage in reservation.HostNicToReservations)
                {
                    networkToStorage.HostReservation = reservation.HostReservation;
                }
            }

            return reservation;
        }

        /// <summary>
        /// AddReservation returns the HostReservation being saved, and the following calls all pass
        /// isNew true, so no stored links are loaded or deleted.
        /// </summary>
        public override void Add(VirtualReservation item)
        {
            HostReservation reservation = AddReservation(item);
            UpdateLink<HostReservation>(reservation, s => s.ResourcePool, reservation.ResourcePool, "ResourcePools", true);
            UpdateStorages(reservation, true);
            UpdateNetworks(reservation, true);
        }

        /// <summary>
        /// This follows the same order as Add but with isNew false, so the stored storage and NIC
        /// links are loaded and reconciled against the incoming ones.
        /// </summary>
        public override void Update(VirtualReservation item)
        {
            HostReservation reservation = UpdateReservation(item);
            UpdateLink<HostReservation>(reservation, s => s.ResourcePool, reservation.ResourcePool, "ResourcePools", false);
            UpdateStorages(reservation, false);
            UpdateNetworks(reservation, false);
        }

        /// <summary>
        /// A null collection leaves the stored links untouched, while an empty one deletes every
        /// stored link on update. Example: with stored links A and B and incoming links B and C, B
        /// is copied onto the stored object and updated, A is deleted, and C is added under a new
        /// ID.
        /// </summary>
        private void UpdateStorages(HostReservation reservation, bool isNew)
        {
            if (reservation.HostReservationToStorages != null) {
                var updatedStorages = reservation.HostReservationToStorages.ToList();
                // On a new reservation nothing is loaded, so existingStorages stays null and every
                // incoming link goes to the add branch below.
                var existingStorages = isNew ? null : Context.LoadProperty<HostReservation>(reservation, r => r.HostReservationToStorages).Cast<HostReservationToStorage>().ToList();

                if (existingStorages != null)
                {
                    existingStorages.ForEach(s =>
                    {
                        // Links are matched on HostReservationToStorageID; the stored object, not
                        // the incoming one, is kept and sent as the update.
                        HostReservationToStorage updatedStorage = updatedStorages.FirstOrDefault(n => n.HostReservationToStorageID == s.HostReservationToStorageID);
                        if (updatedStorage != null)
                        {
                            s.CopyProperties(updatedStorage);
                            UpdateStorageEndpoints(s);
                            Context.UpdateObject(s);
                        }
                        else
                        {
                            Context.DeleteObject(s);
                        }
                    });
                }
                updatedStorages.ForEach(s =>
                {
                    HostReservationToStorage existingStorage = existingStorages == null ? null : existingStorages.FirstOrDefault(e => e.HostReservationToStorageID == s.HostReservationToStorageID);
                    if (existingStorage == null)
                    {
                        // An incoming link with no stored match gets a fresh Guid even if it
                        // arrived with an ID, so an ID the server does not hold is not reused.
                        s.HostReservationToStorageID = Guid.NewGuid();
                        UpdateStorageEndpoints(s);
                        Context.AddToHostReservationToStorages(s);
                        Context.AddLink(reservation, r => r.HostReservationToStorages, s);
                        // The storage is attached before SetLink so the context tracks both ends
                        // of the link; a link without a HostToStorage is added with no storage
                        // link set.
                        HostToStorage storage = s.HostToStorage;
                        if (storage != null)
                        {
                            Context.AttachIfNeeded("HostToStorage", storage);
                            Context.SetLink<HostReservationToStorage>(s, rs => rs.HostToStorage, storage);                        
                        }
                    }
                });
            }
        }

        /// <summary>
        /// This does nothing unless both HostToStorage and its Storage are set. Otherwise it
        /// attaches the Storage, relinks its current ManagementEndpoint and marks the storage
        /// updated, so endpoint changes reached through a link are saved too.
        /// </summary>
        private void UpdateStorageEndpoints(HostReservationToStorage reservationToStorage)
        {
            if (reservationToStorage.HostToStorage != null && reservationToStorage.HostToStorage.Storage != null)
            {
                Storage storage = reservationToStorage.HostToStorage.Storage;
                ManagementEndpoint endpoint = storage.ManagementEndpoint;
                Context.AttachIfNeeded("Storage", storage);
                UpdateLink<Storage>(storage, st => st.ManagementEndpoint, endpoint, "ManagementEndpoints", false);
                Context.UpdateObject(storage);
            }
        }

        /// <summary>
        /// This works like UpdateStorages, but it matches links on HostNicID rather than the link's
        /// own ID. It also relinks each link's StaticIPv4NetworkProfile instead of storage
        /// endpoints.
        /// </summary>
        private void UpdateNetworks(HostReservation reservation, bool isNew)
        {
            if (reservation.HostNicToReservations != null)
            {
                var updatedNetworks = reservation.HostNicToReservations.ToList();
                // An incoming link takes its HostNicID from its HostNic when that is set, so both
                // loops match on the same key and CopyProperties keeps the stored link's key.
                updatedNetworks.ForEach(un => { if (un.HostNic != null) un.HostNicID = un.HostNic.HostNicID; });
                var existingNetworks = isNew ? null : Context.LoadProperty<HostReservation>(reservation, r => r.HostNicToReservations).Cast<HostNicToReservation>().ToList();

                if (existingNetworks != null)
                {
                    existingNetworks.ForEach(en =>
                    {
                        HostNicToReservation updatedNetwork = updatedNetworks.FirstOrDefault(n => n.HostNicID == en.HostNicID);
                        if (updatedNetwork != null)
                        {
                            en.CopyProperties(updatedNetwork);
                            Context.UpdateObject(en);
                            UpdateLink<HostNicToReservation>(en, n => n.StaticIPv4NetworkProfile, en.StaticIPv4NetworkProfile, "StaticIPv4NetworkProfiles", false);
                        }
                        else
                        {
                            // A stored NIC link whose HostNicID appears on no incoming link is
                            // deleted, which detaches that NIC from the reservation.
                            Context.DeleteObject(en);
                        }
                    });
                }
                updatedNetworks.ForEach(un =>
                {
                    // Incoming links are matched on their HostNicID, taken from the HostNic when set.
                    HostNicToReservation existingNetwork = existingNetworks == null ? null : existingNetworks.FirstOrDefault(e => e.HostNicID == un.HostNicID);
                    if (existingNetwork == null)
                    {
                        // New NIC links take the reservation's key directly before being added,
                        // rather than through AddLink as storage links are.
                        un.HostReservationID = reservation.HostReservationID;
                        un.HostNicID = un.HostNic != null ? un.HostNic.HostNicID : un.HostNicID;
                        Context.AddToHostNicToReservations(un);
                        UpdateLink<HostNicToReservation>(un, n => n.StaticIPv4NetworkProfile, un.StaticIPv4NetworkProfile, "StaticIPv4NetworkProfiles", true);
                    }
                });
            }
        }
    }
}
