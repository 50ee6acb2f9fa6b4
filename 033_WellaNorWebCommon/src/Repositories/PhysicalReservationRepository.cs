/*
 * Restricts a generic reservation repository to host reservations whose machine type is physical,
 * and keeps the links between a reservation and its virtual machines in step on save. GetById
 * builds on the filtered GetAll and adds eager expansions. Add and Update save the reservation
 * through base helpers, then hand the returned HostReservation to UpdateMachines, which diffs its
 * machine list against the loaded one.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class PhysicalReservationRepository : ReservationRepository<PhysicalReservation>,
                                         IRepository<PhysicalReservation>
    {
        public PhysicalReservationRepository(IBusinessSession session) : base(session)
        {
        }

        public override IServerBackedCollection<PhysicalReservation> GetAll()
        {
            // Queries built on this, including GetById, inherit the filter, so a reservation of
            // another machine type is never returned even by its ID.
            return base.GetAll().Filter<HostReservation>(hr => hr.MachineType == (byte)MachineTypeT.Physical);
        }

        public override PhysicalReservation GetById(object id)
        {
            // Only an id that is a boxed Guid passes; any other type, or null, returns null
            // without querying.
            var guidId = id as Guid?;

            // The First() calls inside the expansions only name the navigation path through each
            // virtual machine.
            var returnVal = guidId == null
                                ? null
                                : GetAll()
                                        .Expand<HostReservation>(hr => hr.Host)
                                        .Expand<HostReservation>(hr => hr.HostReservationPolicy)
                                        .Expand<HostReservation>(hr => hr.HostReservationProperties)
                                        .Expand<HostReservation>(hr => hr.Alert.AlertEmailAddresses)
                                        .Expand<HostReservation>(hr => hr.Alert.AlertItems)
                                        .Expand<HostReservation>(hr => hr.VirtualMachines.First().VirtualMachineExt)
                                        .Expand<HostReservation>(hr => hr.VirtualMachines.First().PhysicalMachine.PhysicalController.ManagementEndpoint)
                                        .Filter<HostReservation>(hr => hr.HostReservationID == guidId.Value)
                                        .FirstOrDefault();
            if (returnVal != null)
            // Need to do this to make list views load correctly
                if (returnVal.VirtualMachines != null)
                    foreach (var vm in returnVal.VirtualMachines)
                        vm.HostReservation = returnVal.HostReservation;
            return returnVal;

        }
        public override void Add(PhysicalReservation item)
        {
            var reservation = AddReservation(item);

            // isNew true skips loading existing machines, so every machine on the item gets
            // linked.
            UpdateMachines(reservation, true);
        }
        public override void Update(PhysicalReservation item)
        {
            var reservation = UpdateReservation(item);

            UpdateMachines(reservation, false);
        }
        /// <summary>
        /// A null VirtualMachines list changes nothing, while an empty list on an update unlinks
        /// every existing machine.
        /// </summary>
        private void UpdateMachines(HostReservation reservation, bool isNew)
        {
            if (reservation.VirtualMachines != null)
            {
                var updatedMachines = reservation.VirtualMachines.ToList();

                // Only load the existing virtual machines if the reservation already existed
                var existingMachines = isNew ? null : Context.LoadProperty(reservation, r => r.VirtualMachines).Cast<VirtualMachine>().ToList();

                if (existingMachines != null)
                    existingMachines.ForEach(em =>
                    {
                        // Matching is by VirtualMachineID alone; existing {A,B} and updated {B,C}
                        // clears A's link, leaves B untouched and links C.
                        var updatedMachine = updatedMachines.FirstOrDefault(um => um.VirtualMachineID == em.VirtualMachineID);

                        if (updatedMachine == null)
                            // This machine was removed - set the reservation link to null
                            UpdateLink(em, m => m.HostReservation, null, "HostReservations", false);  
                    });

                updatedMachines.ForEach(um =>
                {
                    var existingMachine = existingMachines == null ? null :existingMachines.FirstOrDefault(em => um.VirtualMachineID == em.VirtualMachineID);

                    if (existingMachine == null)
                    {
                        // This machine is new - add the link                            
                        Context.AttachIfNeeded("VirtualMachines", um);
                        // The attach beforehand lets the context track a machine it did not load
                        // itself.
                        UpdateLink(um, m => m.HostReservation, reservation, "HostReservations", true);
                    }
                });
            }
        }
    }
}
