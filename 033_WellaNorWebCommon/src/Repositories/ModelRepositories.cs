/*
 * Reads and stages changes for requests and host reservations through the data services context
 * inherited from BaseRepository. Reads build server-backed collections whose Expand calls bring
 * related entities back with the main query, and GetById narrows them by key and adds more
 * expansions. Writes only queue work on the context: new entities are added and linked, existing
 * ones attached and marked updated or deleted, and none of these methods sends the changes.
 * ReservationRepository wraps each HostReservation row in a typed reservation chosen by its
 * machine type, and the cloud subclass limits reads to cloud rows.
 */
namespace WellaNor.Web.Common.Repositories {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
	using System.Linq.Expressions;
    using System.Data.Services.Client;

    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Repositories;
    using WellaNor.Web.Common.Utilities;

	public class RequestRepository : BaseRepository<Request, ManagementModelEntities> {
        #region Construction
        public RequestRepository(IBusinessSession session) : base(session) { }
		#endregion

		#region IRepository Members
		/// <summary>
		/// Queries the "Requests" entity set and expands the virtual machine with its extension,
		/// the request properties and the provisioning group, so callers get these without further
		/// round trips.
		/// </summary>
		public override IServerBackedCollection<Request> GetAll() {
            return ServerBackedCollectionFactory.Create(Context.CreateQuery<Request>("Requests")).Expand(r => r.VirtualMachine.VirtualMachineExt).Expand(r => r.RequestProperties).Expand(r => r.ProvisioningGroup);
        }
        public override Request GetById(object id) {
            // The "as Guid?" test gives null for a null or non-Guid id, so such ids return null
            // instead of failing in the cast; the approval policy is expanded only for single
            // lookups.
            return (id as Guid?) == null ? null : GetAll().Expand(r => r.VirtualMachine.VirtualMachineTemplate.ApprovalPolicy).Filter(r => r.RequestID == (Guid)id).FirstOrDefault();
        }
        /// <summary>
        /// Queues the request as an insert and sets each single-valued link from the item's own
        /// navigation values, so the relationships go out with the insert.
        /// </summary>
        public override void Add(Request item) {
            Context.AddToRequests(item);
            Context.SetLink(item, r => r.RequestUser, item.RequestUser);
            Context.SetLink(item, r => r.VirtualMachine, item.VirtualMachine);
            Context.SetLink(item, r => r.VirtualMachineTemplate, item.VirtualMachineTemplate);
            Context.SetLink(item, r => r.ProvisioningGroup, item.ProvisioningGroup);
            // Properties are entity rows of their own, so each is queued separately and linked
            // back to this request; a null collection is skipped.
            if(item.RequestProperties != null) {
                foreach(var requestProperty in item.RequestProperties) {
                    Context.AddToRequestProperties(requestProperty);
                    Context.SetLink(requestProperty, p => p.Request, item);
                }
            }
        }

		#endregion
	}

    public class ReservationRepository<TRes> : BaseRepository<TRes, ManagementModelEntities> where TRes : BaseReservation {
        #region Construction
        public ReservationRepository(IBusinessSession session) : base(session) { }
		#endregion

		#region IRepository Members
        /// <summary>
        /// Reads every host reservation of every machine type, expanding group, stats and virtual
        /// machines, then projects each row into a wrapper object that callers work with instead of
        /// the raw entity.
        /// </summary>
        public override IServerBackedCollection<TRes> GetAll() {
            var serverQuery = Context.HostReservations;
            return ServerBackedCollectionFactory.Create(serverQuery)
                    .Expand<HostReservation>(hr => hr.ProvisioningGroup)
                    .Expand<HostReservation>(hr => hr.HostReservationStats)
                    .Expand<HostReservation>(hr => hr.VirtualMachines)
                    .Project<TRes>(hr => {
                        BaseReservation res = null;
                        // For example, a row whose MachineType equals the byte of
                        // MachineTypeT.Physical becomes a PhysicalReservation; the DesktopVirtual
                        // value of VirtualMachineType also maps to VirtualReservation, and a value
                        // matching no case leaves res null.
                        switch(hr.MachineType) {
                            case (byte)MachineTypeT.Virtual:
                                res = new VirtualReservation(hr);
                                break;
                            case (byte)MachineTypeT.Physical:
                                res = new PhysicalReservation(hr);
                                break;
                            case (byte)MachineTypeT.Cloud:
                                res = new AmazonCloudReservation(hr);
                                break;
                            case (byte)VirtualMachineType.DesktopVirtual:
                                res = new VirtualReservation(hr);
                                break;
                        }
                        return (TRes)res;
                    });
        }

        /// <summary>
        /// Loads the host, policy, properties and alert with its items and e-mail addresses as
        /// well, so the graph that Update and Delete walk is present after a lookup.
        /// </summary>
        public override TRes GetById(object id) {
            var guidId = id as Guid?;
            return guidId == null ? null : GetAll().Expand<HostReservation>(hr => hr.Host).Expand<HostReservation>(hr => hr.HostReservationPolicy).Expand<HostReservation>(hr => hr.HostReservationProperties)
                .Expand<HostReservation>(hr => hr.Alert.AlertEmailAddresses).Expand<HostReservation>(hr => hr.Alert.AlertItems)
				.Filter<HostReservation>(hr => hr.HostReservationID == guidId.Value).FirstOrDefault();
		}
        /// <summary>
        /// Both delegate to the protected helpers so subclasses can reuse the same staging.
        /// </summary>
        public override void Add(TRes item) { AddReservation(item); }
        public override void Update(TRes item) { UpdateReservation(item); }
        /// <summary>
        /// Virtual machines are kept: each is attached, its reservation link cleared and marked
        /// updated, and only the alert and the reservation itself are queued for deletion.
        /// </summary>
        public override void Delete(TRes item) {
			var reservation = item.HostReservation;
			Context.AttachIfNeeded("HostReservations", reservation);
            foreach(var vm in item.VirtualMachines) {
                Context.AttachIfNeeded("VirtualMachines", vm);
				Context.SetLink(vm, "HostReservation", (HostReservation)null);
                Context.UpdateObject(vm);
            }
            var alert = reservation.Alert;
            if(alert != null) {
                Context.AttachIfNeeded("Alerts", alert);
                Context.DeleteObject(alert);
            }
            Context.DeleteObject(reservation);
        }
        /// <summary>
        /// Passes isNew as true, so links are treated as new and no existing children are loaded
        /// from the server.
        /// </summary>
        protected HostReservation AddReservation(TRes item) {
            var reservation = item.HostReservation;
            Context.AddToHostReservations(reservation);
            UpdateBaseReservationLinks(reservation, true);
            return reservation;
		}
		/// <summary>
		/// Attaches the reservation only if the context is not tracking it yet, then marks it
		/// modified before its links and children are synchronized.
		/// </summary>
		protected HostReservation UpdateReservation(TRes item) {
            var reservation = item.HostReservation;
            Context.AttachIfNeeded("HostReservations", reservation);
            Context.UpdateObject(reservation);
            UpdateBaseReservationLinks(reservation, false);
            return reservation;
		}
        /// <summary>
        /// Handles the three single-valued links first, then the property collection and the alert
        /// with its children.
        /// </summary>
        void UpdateBaseReservationLinks(HostReservation reservation, bool isNew) {
            UpdateLink(reservation, r => r.Host, reservation.Host, "Hosts", isNew);
            UpdateLink(reservation, r => r.ProvisioningGroup, reservation.ProvisioningGroup, "ProvisioningGroups", isNew);
            UpdateLink(reservation, r => r.HostReservationPolicy, reservation.HostReservationPolicy, "HostReservationPolicies", isNew);

            UpdateReservationProperties(reservation, isNew);
            UpdateReservationAlerts(reservation, isNew);
        }
        /// <summary>
        /// Syncs children by Id: for an existing reservation the current children are loaded from
        /// the server; each existing one is updated from the matching incoming item or deleted if
        /// none matches, and incoming items with no match are inserted. Example: existing Ids {1,
        /// 2}, incoming {2, 0} gives 1 deleted, 2 updated, 0 inserted. A null incoming collection
        /// leaves existing children untouched.
        /// </summary>
        void UpdateReservationProperties(HostReservation reservation, bool isNew) {
            if(reservation.HostReservationProperties != null) {
                var updatedProperties = reservation.HostReservationProperties.ToList();
                var existingProperties = isNew ? null : Context.LoadProperty(reservation, r => r.HostReservationProperties).Cast<HostReservationProperty>().ToList();
                if(existingProperties != null) {
                    existingProperties.ForEach(p => {
                        var pr = updatedProperties.FirstOrDefault(n => n.Id == p.Id);
                        if(pr != null) {
                            p.CopyProperties(pr);
                            Context.UpdateObject(p);
                        } else
                            Context.DeleteObject(p);
                    });
                }
                updatedProperties.ForEach(p => {
                    var existing = existingProperties == null ? null : existingProperties.FirstOrDefault(e => e.Id == p.Id);
                    if(existing == null) {
                        // Id is reset to 0 before the insert, so an incoming item carrying an Id
                        // not found among the existing children, say 7, is stored as a new row
                        // rather than under that Id.
                        p.Id = 0;
                        Context.AddToHostReservationProperties(p);
                        Context.SetLink(p, pr => pr.HostReservation, reservation);
                    }
                });
            }
        }
        /// <summary>
        /// A new alert is added, an existing one attached and marked updated; either way the
        /// reservation is linked to it. Items and e-mail addresses are synchronized only while
        /// EnableAlert is true, so disabling an alert leaves its stored children as they are.
        /// </summary>
        void UpdateReservationAlerts(HostReservation reservation, bool isNew) {
            var alert = reservation.Alert;
            if(alert != null) {
                if(isNew)
                    Context.AddToAlerts(alert);
                else {
                    Context.AttachIfNeeded("Alerts", alert);
                    Context.UpdateObject(alert);
                }
                Context.SetLink(reservation, hr => hr.Alert, alert);
                if(alert.EnableAlert) {
                    var updatedItems = alert.AlertItems.ToList();
                    // Uses the same Id-matching sync as the reservation properties: match updates,
                    // no incoming match deletes, no existing match inserts with Id 0.
                    var existingItems = isNew ? null : Context.LoadProperty(alert, a => a.AlertItems).Cast<AlertItem>().ToList();
                    if(existingItems != null) {
                        existingItems.ForEach(item => {
                            var ai = updatedItems.FirstOrDefault(n => n.Id == item.Id);
                            if(ai != null) {
                                item.CopyProperties(ai);
                                Context.UpdateObject(item);
                            } else
                                Context.DeleteObject(item);
                        });
                    }
                    updatedItems.ForEach(item => {
                        var existing = existingItems == null ? null : existingItems.FirstOrDefault(e => e.Id == item.Id);
                        if(existing == null) {
                            item.Id = 0;
                            Context.AddToAlertItems(item);
                            Context.SetLink(item, ai => ai.Alert, alert);
                        }
                    });
                    // E-mail addresses follow the same three-way sync as the alert items and are
                    // linked to the same alert.
                    var updatedEmails = alert.AlertEmailAddresses.ToList();
                    var existingEmails = isNew ? null : Context.LoadProperty(alert, a => a.AlertEmailAddresses).Cast<AlertEmailAddress>().ToList();
                    if(existingEmails != null) {
                        existingEmails.ForEach(email => {
                            var ai = updatedEmails.FirstOrDefault(n => n.Id == email.Id);
                            if(ai != null) {
                                email.CopyProperties(ai);
                                Context.UpdateObject(email);
                            } else
                                Context.DeleteObject(email);
                        });
                    }
                    updatedEmails.ForEach(email => {
                        var existing = existingEmails == null ? null : existingEmails.FirstOrDefault(e => e.Id == email.Id);
                        if(existing == null) {
                            email.Id = 0;
                            Context.AddToAlertEmailAddresses(email);
                            Context.SetLink(email, ai => ai.Alert, alert);
                        }
                    });
                }
            }
        }
        #endregion
    }

	/// <summary>
	/// Reservation repository limited to cloud host reservations, reusing the base projection and
	/// staging.
	/// </summary>
	public class AmazonCloudReservationRepository : ReservationRepository<AmazonCloudReservation> {
		#region Construction
        public AmazonCloudReservationRepository(IBusinessSession session) : base(session) { }
		#endregion

		#region IRepository Members

        public override IServerBackedCollection<AmazonCloudReservation> GetAll() {
			// The MachineType filter is added to the base query, so only cloud rows reach the
			// projection, and each of them becomes an AmazonCloudReservation.
			return base.GetAll().Filter<HostReservation>(hr => hr.MachineType == (byte)MachineTypeT.Cloud);
		}

		/// <summary>
		/// Same expansions and key filter as the base lookup, but applied on top of the cloud-only
		/// query, so an id belonging to another machine type returns null.
		/// </summary>
		public override AmazonCloudReservation GetById(object id) {
			var guidId = id as Guid?;
			return guidId == null ? null : GetAll().Expand<HostReservation>(hr => hr.Host).Expand<HostReservation>(hr => hr.HostReservationPolicy).Expand<HostReservation>(hr => hr.HostReservationProperties)
				.Expand<HostReservation>(hr => hr.Alert.AlertEmailAddresses).Expand<HostReservation>(hr => hr.Alert.AlertItems)
				.Filter<HostReservation>(hr => hr.HostReservationID == guidId.Value).FirstOrDefault();
		}
        /// <summary>
        /// Staging is identical to the base class; the reservation's MachineType is not set here.
        /// </summary>
        public override void Add(AmazonCloudReservation item) { AddReservation(item); }
        public override void Update(AmazonCloudReservation item) { UpdateReservation(item); }
		#endregion

	}
}
