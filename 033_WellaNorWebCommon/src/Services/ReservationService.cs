using WellaNor.Common.Enums;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using WellaNor.Web.Common.Resources;
using AmazonWS = WellaNor.AmazonWSModel;

namespace WellaNor.Web.Common.Services
{
	/// <summary>
	/// Provides methods for the manipulation of reservations.
	/// </summary>
	public class ReservationService : IReservationService
	{

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ReservationService"/> class.
		/// </summary>
		public ReservationService(IBusinessSessionFactory sessionFactory, IAppAppearanceService appAppearanceService, IProvisioningGroupService provisioningGroupService,
			IReservationPolicyService reservationPolicyService, ILicenseService licenseService, IKeyPairService keyPairService)
		{
			SessionFactory = sessionFactory;
			AppAppearanceService = appAppearanceService;
			ProvisioningGroupService = provisioningGroupService;
			ReservationPolicyService = reservationPolicyService;
			LicenseService = licenseService;
			KeyPairService = keyPairService;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the session factory.
		/// </summary>
		/// <value>The session factory.</value>
		protected IBusinessSessionFactory SessionFactory { get; set; }

		/// <summary>
		/// Gets or sets the App Appearance service.
		/// </summary>
		/// <value>The App Appearance service.</value>
		protected IAppAppearanceService AppAppearanceService { get; set; }

		/// <summary>
		/// Gets or sets the provisioning group service.
		/// </summary>
		/// <value>The provisioning group service.</value>
		protected IProvisioningGroupService ProvisioningGroupService { get; set; }

		/// <summary>
		/// Gets or sets the reservation policy service.
		/// </summary>
		/// <value>The reservation policy service.</value>
		protected IReservationPolicyService ReservationPolicyService { get; set; }

		/// <summary>
		/// Gets or sets the license service.
		/// </summary>
		/// <value>The license service.</value>
		protected ILicenseService LicenseService { get; set; }

		/// <summary>
		/// Gets or sets the key pair service.
		/// </summary>
		/// <value>The key pair service.</value>
		protected IKeyPairService KeyPairService { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Gets a list of all reservations.
		/// </summary>
		/// <returns>A list of all reservations.</returns>
		public virtual IServerBackedCollection<BaseReservation> GetAllReservations()
		{
			using (IBusinessSession session = SessionFactory.CreateSession())
			{
				return session.GetRepository<BaseReservation>().GetAll();
			}
		}

		/// <summary>
		/// Gets a Virtual reservation with the given <paramref name="reservationId"/>.
		/// </summary>
		/// <param name="reservationId">The reservation ID of the reservation to look up.</param>
		/// <returns>A Virtual reservation with the given <paramref name="reservationId"/>.</returns>
		public virtual VirtualReservation GetVirtualReservation(Guid? reservationId)
		{
			LicenseService.ValidateLicenseForType(MachineType.Virtual);

			// A null reservationId yields a new, unsaved reservation. A non-null ID is looked up
			// and may come back null when it is not found.
			HostReservation hostReservation;
			if (reservationId == null)
			{
				hostReservation = CreateNewHostReservation(MachineType.Virtual);
				return new VirtualReservation(hostReservation);
			}
			else
			{
				using (IBusinessSession session = SessionFactory.CreateSession())
				{
					return session.GetRepository<VirtualReservation>().GetById(reservationId);
				}
			}
		}

		/// <summary>
		/// Gets a Physical reservation with the given <paramref name="reservationId"/>.
		/// </summary>
		/// <param name="reservationId">The reservation ID of the reservation to look up.</param>
		/// <returns>A Physical reservation with the given <paramref name="reservationId"/>.</returns>
		public virtual PhysicalReservation GetPhysicalReservation(Guid? reservationId)
		{
			LicenseService.ValidateLicenseForType(MachineType.Virtual);

			HostReservation hostReservation;
			if (reservationId == null)
			{
				hostReservation = CreateNewHostReservation(MachineType.Physical);
				return new PhysicalReservation(hostReservation);
			}
			else
			{
				using (IBusinessSession session = SessionFactory.CreateSession())
				{
					return session.GetRepository<PhysicalReservation>().GetById(reservationId);
				}
			}
		}

		/// <summary>
		/// Gets an AmazonCloud reservation with the given <paramref name="reservationId"/>.
		/// </summary>
		/// <param name="reservationId">The reservation ID of the reservation to look up.</param>
		/// <returns>An AmazonCloud reservation with the given <paramref name="reservationId"/>.</returns>
		public virtual AmazonCloudReservation GetAmazonCloudReservation(Guid? reservationId)
		{
			LicenseService.ValidateLicenseForType(MachineType.Virtual);

			if (reservationId == null)
			{
				HostReservation hostReservation = CreateNewHostReservation(MachineType.Cloud);
				AmazonWS.AmazonHostReservation amazonHostReservation = new AmazonWS.AmazonHostReservation();
				return new AmazonCloudReservation(hostReservation) { AmazonHostReservation = amazonHostReservation };
			}
			else
			{
				using (IBusinessSession session = SessionFactory.CreateSession())
				{
					AmazonCloudReservation amazonCloudReservation = session.GetRepository<AmazonCloudReservation>().GetById(reservationId);
					if (amazonCloudReservation != null)
					{
						// The Amazon-specific data is a separate entity, matched on
						// HostReservationId. It stays null when no matching row exists.
						AmazonWS.AmazonHostReservation amazonHostReservation = session.GetRepository<AmazonWS.AmazonHostReservation>().GetAll()
							.Filter(ahr => ahr.HostReservationId == amazonCloudReservation.ReservationId).FirstOrDefault();
						amazonCloudReservation.AmazonHostReservation = amazonHostReservation;
					}
					return amazonCloudReservation;
				}
			}
		}

		/// <summary>
		/// Creates a Virtual reservation in the database.
		/// </summary>
		/// <param name="virtualReservation">The reservation to add.</param>
		public virtual void CreateVirtualReservation(VirtualReservation virtualReservation)
		{
			// Defaults are applied before validation. The create path therefore always enables the
			// reservation and resets the allocation indexes, overwriting any values the caller
			// supplied.
			SetDefaultReservationProperties(virtualReservation);
			ValidateReservation(virtualReservation);

			// Write sessions are opened with the "Manage Virtual Reservations" operation for every
			// machine type handled here.
			using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
			{
				session.GetRepository<VirtualReservation>().Add(virtualReservation);
				session.Save();
			}
		}

		/// <summary>
		/// Updates a Virtual reservation in the database.
		/// </summary>
		/// <param name="virtualReservation">The reservation to update.</param>
		public virtual void UpdateVirtualReservation(VirtualReservation virtualReservation)
		{
			ValidateReservation(virtualReservation);

			using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
			{
				session.GetRepository<VirtualReservation>().Update(virtualReservation);
				session.Save();
			}
		}

		/// <summary>
		/// Deletes a Virtual reservation in the database.
		/// </summary>
		/// <param name="reservationId">The reservation ID of the Virtual reservation to delete.</param>
		public virtual void DeleteVirtualReservation(Guid reservationId)
		{
			// The reservation is reloaded by ID. An ID that is not found, or a reservation that
			// still has managed machines, makes this method return without deleting anything and
			// without reporting an error.
			VirtualReservation virtualReservation = GetVirtualReservation(reservationId);

			if (CanDeleteReservation(virtualReservation))
			{
				using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
				{
					session.GetRepository<VirtualReservation>().Delete(virtualReservation);
					session.Save();
				}
			}
		}

		/// <summary>
		/// Creates a Physical reservation in the database.
		/// </summary>
		/// <param name="physicalReservation">The reservation to add.</param>
		public virtual void CreatePhysicalReservation(PhysicalReservation physicalReservation)
		{
			SetDefaultReservationProperties(physicalReservation);

			using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
			{
				// Physical reservations are always attached to the host whose ID is Guid.Empty,
				// whatever host the caller set. It is loaded here, before validation, so that the
				// Host-required check in ValidateReservation sees a host.
				Host unmanagedHost = session.GetRepository<Host>().GetById(Guid.Empty);
				physicalReservation.Host = unmanagedHost;
				// Validation has to run after the host is assigned, or a new physical reservation
				// would always fail with the compute-resource error.
				ValidateReservation(physicalReservation);

				session.GetRepository<PhysicalReservation>().Add(physicalReservation);
				session.Save();
			}
		}

		/// <summary>
		/// Updates a Physical reservation in the database.
		/// </summary>
		/// <param name="physicalReservation">The reservation to update.</param>
		public virtual void UpdatePhysicalReservation(PhysicalReservation physicalReservation)
		{
			ValidateReservation(physicalReservation);

			using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
			{
				session.GetRepository<PhysicalReservation>().Update(physicalReservation);
				session.Save();
			}
		}

		/// <summary>
		/// Deletes a Physical reservation in the database.
		/// </summary>
		/// <param name="reservationId">The reservation ID of the Physical reservation to delete.</param>
		public virtual void DeletePhysicalReservation(Guid reservationId)
		{
			PhysicalReservation physicalReservation = GetPhysicalReservation(reservationId);

			if (CanDeleteReservation(physicalReservation))
			{
				using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
				{
					session.GetRepository<PhysicalReservation>().Delete(physicalReservation);
					session.Save();
				}
			}
		}

		/// <summary>
		/// Creates an AmazonCloud reservation in the database.
		/// </summary>
		/// <param name="amazonCloudReservation">The reservation to add.</param>
		public virtual void CreateAmazonCloudReservation(AmazonCloudReservation amazonCloudReservation)
		{
			SetDefaultReservationProperties(amazonCloudReservation);
			ValidateReservation(amazonCloudReservation);

			using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
			{
				session.GetRepository<AmazonCloudReservation>().Add(amazonCloudReservation);
				AmazonWS.AmazonHostReservation amazonHostReservation = amazonCloudReservation.AmazonHostReservation;
				if (amazonHostReservation != null)
				{
					// The Amazon-specific row is linked through HostReservationId, so the
					// reservation ID is copied here before the row is added. Both rows are written
					// by the same Save call.
					amazonHostReservation.HostReservationId = amazonCloudReservation.ReservationId;
					// StorageQuota is always cleared before an Amazon host reservation is stored,
					// on create and on update alike.
					amazonHostReservation.StorageQuota = null;
					session.GetRepository<AmazonWS.AmazonHostReservation>().Add(amazonHostReservation);
				}
				session.Save();
			}
		}

		/// <summary>
		/// Updates an AmazonCloud reservation in the database.
		/// </summary>
		/// <param name="amazonCloudReservation">The reservation to update.</param>
		public virtual void UpdateAmazonCloudReservation(AmazonCloudReservation amazonCloudReservation)
		{
			ValidateReservation(amazonCloudReservation);

			using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
			{
				session.GetRepository<AmazonCloudReservation>().Update(amazonCloudReservation);
				AmazonWS.AmazonHostReservation amazonHostReservation = amazonCloudReservation.AmazonHostReservation;
				if (amazonHostReservation != null)
				{
					// StorageQuota is cleared on every update, in the same way as on create.
					amazonHostReservation.StorageQuota = null;
					session.GetRepository<AmazonWS.AmazonHostReservation>().Update(amazonHostReservation);
				}
				session.Save();
			}
		}

		/// <summary>
		/// Deletes an AmazonCloud reservation in the database.
		/// </summary>
		/// <param name="reservationId">The reservation ID of the AmazonCloud reservation to delete.</param>
		public virtual void DeleteAmazonCloudReservation(Guid reservationId)
		{
			AmazonCloudReservation amazonCloudReservation = GetAmazonCloudReservation(reservationId);

			if (CanDeleteReservation(amazonCloudReservation))
			{
				using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
				{
					session.GetRepository<AmazonCloudReservation>().Delete(amazonCloudReservation);
					// The Amazon-specific row is removed in the same session as the reservation,
					// so both deletes are committed by one Save.
					if (amazonCloudReservation.AmazonHostReservation != null)
					{
						session.GetRepository<AmazonWS.AmazonHostReservation>().Delete(amazonCloudReservation.AmazonHostReservation);
					}
					session.Save();
				}
			}
		}

		/// <summary>
		/// Gets a list of hosts that can be used with the reservation.
		/// </summary>
		/// <param name="reservation">The reservation to get available hosts for.</param>
		/// <returns>A list of hosts that can be used with the reservation.</returns>
		public virtual IEnumerable<Host> GetAvailableHostsForReservation(BaseReservation reservation)
		{
			using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
			{
				// Only physical reservations return an empty host list. Virtual and cloud
				// reservations list hosts of their own machine type, excluding hosts whose
				// ClusterHost is set, sorted by host name.
				byte machineType = (byte)reservation.MachineType;
				if (machineType == (byte)MachineType.Physical)
				{
					// The Unmanaged Physical host should never be displayed
					return new List<Host>();
				}

				IEnumerable<Host> availableHosts = session.GetRepository<Host>().GetAll().Filter(h => h.MachineType == machineType && h.ClusterHost == null).Sort(h => h.HostName).ToEnumerable();
				return availableHosts.ToList();
			}
		}

		/// <summary>
		/// Gets the provisioning groups that the user is allowed to create reservations for.
		/// </summary>
		/// <returns>The provisioning groups that the user is allowed to create reservations for</returns>
		public virtual IEnumerable<ProvisioningGroupView> GetAvailableProvisioningGroupsForReservation()
		{
			return ProvisioningGroupService.GetAllProvisioningGroups(false, new string[] { "Manage Virtual Reservations" }).ToList();
		}

		/// <summary>
		/// Gets a list of reservation policies that can be used with the reservation.
		/// </summary>
		/// <returns>A list of reservation policies that can be used with the reservation.</returns>
		public virtual IEnumerable<HostReservationPolicy> GetAvailableReservationPoliciesForReservation()
		{
			return ReservationPolicyService.GetAvailableReservationPolicies(new string[] { "Manage Virtual Reservations" }).ToList();
		}

		/// <summary>
		/// Assigns a Host to the given reservation.
		/// </summary>
		/// <param name="reservation">The reservation to assign the host to.</param>
		/// <param name="hostId">The host ID of the host. Can be null in order to remove the host.</param>
		public virtual void UpdateReservationHost(BaseReservation reservation, Guid? hostId)
		{
			using (IBusinessSession session = SessionFactory.CreateSession())
			{
				// A null hostId clears the host. The reservation name is regenerated only when a
				// host is found, so clearing the host keeps the current name.
				Host host = hostId.HasValue ? session.GetRepository<Host>().GetById(hostId) : null;
				reservation.Host = host;

				if (host != null)
				{
					reservation.ReservationName = GenerateNewReservationName(host);
				}

				AmazonCloudReservation cloudReservation = reservation as AmazonCloudReservation;
				if (cloudReservation != null)
				{
					if (host != null)
					{
						// Dropping in a new region requires also reloading: AvailabilityZones, ElasticLoadBalancers, Subnets, SecurityGroups
						AmazonWS.Region region = session.GetRepository<AmazonWS.Region>().GetAll()
							.Expand(r => r.AvailabilityZones)
							.Expand(r => r.SecurityGroups)
							.Expand(r => r.ElasticLoadBalancers.First().AvailabilityZones)
							.Expand(r => r.VirtualPrivateClouds.First().Subnets.First().AvailabilityZone)
							.Expand(r => r.VirtualPrivateClouds.First().Subnets.First().ElasticLoadBalancers)
							.Expand(r => r.VirtualPrivateClouds.First().SecurityGroups)
							.Filter(r => r.HostId == host.HostID).FirstOrDefault();
						// Region is null when no region row has this host's ID. The Amazon lookup
						// lists that read Region then return empty lists.
						cloudReservation.Region = region;
					}
					else
					{
						cloudReservation.Region = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets a list of potential virtual storages that can be assigned to a reservation.
		/// </summary>
		/// <param name="virtualReservation">The reservation to assign storages to.</param>
		/// <returns>A list of potential virtual storages that can be assigned to a reservation.</returns>
		/// <remarks>Container managed relationships are immediately updated in case an add is used on the results of the method.</remarks>
		public virtual IEnumerable<HostReservationToStorageView> GetAvailableVirtualStorages(VirtualReservation virtualReservation)
		{
			Host host = virtualReservation.Host;
			List<HostToStorage> hostStorages = (host != null && host.HostToStorages != null) ? host.HostToStorages.ToList() : new List<HostToStorage>();
			List<HostReservationToStorage> existingReservationToStorages = (virtualReservation.HostReservationToStorages != null) ? virtualReservation.HostReservationToStorages.ToList() : new List<HostReservationToStorage>();

			// Each storage on the host is paired with the reservation's existing link when there
			// is one, so settings already chosen are kept. Otherwise a new enabled link with a
			// fresh ID and empty stats is created.
			List<HostReservationToStorageView> hostToStorages = hostStorages.Select(hs =>
			{
				HostReservationToStorage matchingHrts = existingReservationToStorages.FirstOrDefault(
					ers => ers.HostToStorage != null && ers.HostToStorage.HostToStorageID == hs.HostToStorageID);
				if (matchingHrts == null)
				{
					matchingHrts = new HostReservationToStorage
					{
						HostReservationToStorageID = Guid.NewGuid(),
						HostReservation = virtualReservation.HostReservation,
						HostReservationToStorageStats = new HostReservationToStorageStats(),
						Enabled = true,
					};
				}
				// The host storage is reassigned even on an existing link, so every returned view
				// refers to the host's current storage object.
				matchingHrts.HostToStorage = hs;
				return new HostReservationToStorageView(matchingHrts);
			}).ToList();
			return hostToStorages;
		}

		/// <summary>
		/// Gets a list of potential virtual networks that can be assigned to a reservation.
		/// </summary>
		/// <param name="virtualReservation">The reservation to assign networks to.</param>
		/// <returns>A list of potential virtual networks that can be assigned to a reservation.</returns>
		/// <remarks>Container managed relationships are immediately updated in case an add is used on the results of the method.</remarks>
		public virtual IEnumerable<HostNicToReservation> GetAvailableVirtualNetworks(VirtualReservation virtualReservation)
		{
			Host host = virtualReservation.Host;
			List<HostNic> hostNics = (host != null && host.HostNics != null) ? host.HostNics.ToList() : new List<HostNic>();
			List<HostNicToReservation> existingReservationNics = (virtualReservation.HostNicToReservations != null) ? virtualReservation.HostNicToReservations.ToList() : new List<HostNicToReservation>();

			List<HostNicToReservation> hostNicToReservations = hostNics.Select(hn =>
			{
				// Existing links are matched on HostNicID. Host NICs without an existing link get
				// a new link that points at this reservation's ID.
				HostNicToReservation matchingHnr = existingReservationNics.FirstOrDefault(ern => ern.HostNic.HostNicID == hn.HostNicID);
				if (matchingHnr == null)
				{
					matchingHnr = new HostNicToReservation { HostReservation = virtualReservation.HostReservation, HostNic = hn, HostNicID = hn.HostNicID, HostReservationID = virtualReservation.ReservationId };
				}
				return matchingHnr;
			}).ToList();
			return hostNicToReservations;
		}

		/// <summary>
		/// Gets a list of all the available Virtual network profiles.
		/// </summary>
		/// <param name="virtualReservation">The reservation to assign network profiles to.</param>
		/// <returns>A list of all the available virtual network profiles.</returns>
		public virtual IEnumerable<StaticIPv4NetworkProfile> GetAvailableVirtualNetworkProfiles(VirtualReservation virtualReservation)
		{
			Host host = virtualReservation.Host;
			// Network profiles are offered only when a host is set, but the list returned is every
			// profile, not only those of that host.
			if (host != null)
			{
				using (IBusinessSession session = SessionFactory.CreateSession())
				{
					return session.GetRepository<StaticIPv4NetworkProfile>().GetAll().ToList();
				}
			}
			return new List<StaticIPv4NetworkProfile>();
		}

		/// <summary>
		/// Gets a list of all the available Virtual resource pools.
		/// </summary>
		/// <param name="virtualReservation">The reservation to assign resource pools to.</param>
		/// <returns>A list of all the available resource pools.</returns>
		public virtual IEnumerable<ResourcePool> GetAvailableVirtualResourcePools(VirtualReservation virtualReservation)
		{
			Host host = virtualReservation.Host;
			if (host != null)
			{
				// host.ResourcePools is read directly, so the returned list reflects whatever
				// pools are already loaded on the host.
				return host.ResourcePools.ToList();
			}
			return new List<ResourcePool>();

		}

		/// <summary>
		/// Gets a list of all the available FlexClone endpoints.
		/// </summary>
		/// <returns>A list of all the available FlexClone endpoints.</returns>
		public virtual IEnumerable<ManagementEndpoint> GetAvailableFlexCloneEndpoints()
		{
			using (IBusinessSession session = SessionFactory.CreateSession())
			{
				// Only endpoints whose InterfaceType is exactly "NetAppOnTapp" are returned.
				return session.GetRepository<ManagementEndpoint>().GetAll().Filter(me => me.InterfaceType == "NetAppOnTapp").ToList();
			}
		}

		/// <summary>
		/// Gets a list of available (unmanaged) physical machines.
		/// </summary>
		/// <returns>A list of available (unmanaged) physical machines.</returns>
		public virtual IEnumerable<VirtualMachine> GetAvailablePhysicalMachines(PhysicalReservation physicalReservation)
		{
			// Both operations are requested so the expanded management endpoints can be read
			// together with the machines.
			string[] operations = new string[] { "Manage Virtual Reservations", "Manage Endpoints" };
			using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), operations)))
			{
				// Only physical machines that belong to no host reservation are candidates. The
				// management endpoint is expanded so it is available on each returned machine.
				List<VirtualMachine> availablePhysicalMachines = session.GetRepository<VirtualMachine>().GetAll()
					.Expand(vm => vm.PhysicalMachine.PhysicalController.ManagementEndpoint)
					.Filter(vm => vm.MachineType == (byte)MachineType.Physical && vm.HostReservation == null)
					.ToList();
				// The reservation's own machines come first, followed by unassigned physical
				// machines. Machines already in the reservation are skipped so that none appears
				// twice.
				List<VirtualMachine> existingMachines = physicalReservation.VirtualMachines.ToList();
				List<VirtualMachine> result = new List<VirtualMachine>();

				result.AddRange(existingMachines);
				availablePhysicalMachines.ForEach(available =>
				{
					VirtualMachine existing = existingMachines.FirstOrDefault(em => em.VirtualMachineID == available.VirtualMachineID);
					if (existing == null)
					{
						result.Add(available);
					}
				});

				return result;
			}
		}


		/// <summary>
		/// Gets a list of available selections for the KeyPairSelection.
		/// </summary>
		/// <param name="amazonCloudReservation">The reservation to assign the selections to.</param>
		/// <returns>A list of available selections for the KeyPairSelection.</returns>
		public virtual IEnumerable<AmazonWS.KeyPairSelection> GetAvailableAmazonCloudKeyPairSelections(AmazonCloudReservation amazonCloudReservation)
		{
			Host host = amazonCloudReservation.Host;
			if (host != null)
			{
				// The key pair selections are offered only once a host is assigned. Without a host
				// the list is empty.
				return new List<AmazonWS.KeyPairSelection>() {
							 AmazonWS.KeyPairSelection.NotSpecified,
							 AmazonWS.KeyPairSelection.PerProvisioningGroup,
							 AmazonWS.KeyPairSelection.PerMachine,
							 AmazonWS.KeyPairSelection.SpecificKeyPair };
			}
			return new List<AmazonWS.KeyPairSelection>();
		}

		/// <summary>
		/// Gets a list of available key pairs.
		/// </summary>
		/// <param name="amazonCloudReservation">The reservation to pull the key pairs from.</param>
		/// <returns>A list of available key pairs.</returns>
		public virtual IEnumerable<HostKeyPair> GetAvailableAmazonCloudKeyPairs(AmazonCloudReservation amazonCloudReservation)
		{
			Host host = amazonCloudReservation.Host;
			if (host != null)
			{
				return KeyPairService.GetAllHostKeyPairs(host.HostID);
			}
			return new List<HostKeyPair>();
		}

		/// <summary>
		/// Gets a list of available availability zones.
		/// </summary>
		/// <param name="amazonCloudReservation">The reservation to get availibility zones for.</param>
		/// <returns>A list of available availability zones.</returns>
		public virtual IEnumerable<AmazonWS.AvailabilityZone> GetAvailableAmazonCloudAvailabilityZones(AmazonCloudReservation amazonCloudReservation)
		{
			AmazonWS.Region region = amazonCloudReservation.Region;
			if (region == null)
				return new List<AmazonWS.AvailabilityZone>();

			return region.AvailabilityZones.OrderBy(a => a.Name).ToList();
		}

		/// <summary>
		/// Gets a list of available security groups.
		/// </summary>
		/// <param name="amazonCloudReservation">The reservation to get security groups for.</param>
		/// <returns>A list of available security groups.</returns>
		public virtual IEnumerable<AmazonWS.SecurityGroup> GetAvailableAmazonCloudSecurityGroups(AmazonCloudReservation amazonCloudReservation)
		{
			AmazonWS.Region region = amazonCloudReservation.Region;
			if (region == null)
				return new List<AmazonWS.SecurityGroup>();

			return region.SecurityGroups.OrderBy(s => s.Name).ToList();
		}

		/// <summary>
		/// Gets a list of available virtual private clouds.
		/// </summary>
		/// <param name="amazonCloudReservation">The reservation to get virtual private clouds for.</param>
		/// <returns>A list of available virtual private clouds.</returns>
		public virtual IEnumerable<AmazonWS.VirtualPrivateCloud> GetAvailableAmazonCloudVirtualPrivateClouds(AmazonCloudReservation amazonCloudReservation)
		{
			AmazonWS.Region region = amazonCloudReservation.Region;
			if (region == null)
				return new List<AmazonWS.VirtualPrivateCloud>();

			return region.VirtualPrivateClouds.ToList();
		}

		/// <summary>
		/// Gets a list of available elastic load balancers.
		/// </summary>
		/// <param name="amazonCloudReservation">The reservation to get elastic load balancers for.</param>
		/// <returns>A list of available elastic load balancers.</returns>
		public virtual IEnumerable<AmazonWS.ElasticLoadBalancer> GetAvailableAmazonCloudLoadBalancers(AmazonCloudReservation amazonCloudReservation)
		{
			AmazonWS.Region region = amazonCloudReservation.Region;
			// Load balancers whose AvailabilityZones is null are dropped first, so the zone
			// intersection below never reads a null collection.
			List<AmazonWS.ElasticLoadBalancer> allLoadBalancers = (region != null) ? region.ElasticLoadBalancers.Where(
				lb => lb.AvailabilityZones != null).ToList() : new List<AmazonWS.ElasticLoadBalancer>();

			// A load balancer is offered only if it shares at least one availability zone ID with
			// the reservation. With no zones selected the list is empty.
			IEnumerable<int> locationIds = (amazonCloudReservation.AvailabilityZones != null) ? amazonCloudReservation.AvailabilityZones.Select(az => az.Id) : new List<int>();
			return allLoadBalancers.Where(lb => lb.AvailabilityZones.Select(az => az.Id).Intersect(locationIds).Count() > 0).OrderBy(lb => lb.Name).ToList();
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Creates the new host reservation.
		/// </summary>
		/// <param name="machineType">The machine type the host reservation is for.</param>
		/// <returns>A new host reservation that has not been saved in the database yet.</returns>
		private static HostReservation CreateNewHostReservation(MachineType machineType)
		{
			// The new host reservation is not saved here. It gets a fresh ID and a disabled alert
			// so the caller can edit it before calling a Create method.
			return new HostReservation()
			{
				HostReservationID = Guid.NewGuid(),
				Alert = new Alert()
				{
					AlertType = "hostReservation",
					EnableAlert = false,
					SendingFrequency = 0,
					NotificationLastSentDate = null
				},
				MachineType = (byte)machineType
			};
		}

		/// <summary>
		/// Generates a new reservation name for the reservation to assigned to the given host.
		/// </summary>
		/// <param name="host">The host the reservation is assigned to.</param>
		/// <returns>A reservation name in the format of "HostName-Res-Number" where number is the highest existing reservation number for the host + 1.</returns>
		private static string GenerateNewReservationName(Host host)
		{
			string newReservationName = string.Empty;

			string autoGeneratedPrefix = string.Format(CultureInfo.CurrentCulture, "{0}-Res-", host.HostName);
			// The host name is escaped so that characters such as '.' or '(' match literally. The
			// anchors mean names like "web01-Res-3a" or "x-web01-Res-3" are ignored when the next
			// number is chosen.
			Regex autoNameRegex = new Regex(string.Format(CultureInfo.CurrentCulture, @"^{0}\d+$", Regex.Escape(autoGeneratedPrefix)));

			List<string> matchingNames = host.HostReservations
				.Where(hr => autoNameRegex.IsMatch(hr.HostReservationName))
				.Select(hr => hr.HostReservationName)
				.ToList();

			// Replace removes every occurrence of the prefix. Because the regex anchors the prefix
			// at the start and only digits follow it, this leaves exactly the numeric suffix.
			List<string> reservationNumbers = matchingNames
				.Select(name => name.Replace(autoGeneratedPrefix, string.Empty))
				.ToList();

			// Only names that match the prefix followed by digits reach this point, so int.Parse
			// sees digits only. For host "web01" with "web01-Res-2" and "web01-Res-7", the maximum
			// is 7 and the new name is "web01-Res-8". A run of digits too large for an int makes
			// int.Parse throw OverflowException.
			int maxReservationNumber = (reservationNumbers.Count > 0) ? reservationNumbers.Max(i => int.Parse(i, CultureInfo.CurrentCulture)) : 0;

			newReservationName = string.Format(CultureInfo.CurrentCulture, "{0}{1}", autoGeneratedPrefix, maxReservationNumber + 1);
			return newReservationName;
		}

		/// <summary>
		/// Sets the default reservation properties.
		/// </summary>
		/// <param name="reservation">The reservation to set the properties for.</param>
		private static void SetDefaultReservationProperties(BaseReservation reservation)
		{
			HostReservation hostReservation = reservation.HostReservation;
			hostReservation.Enabled = true;
			hostReservation.CurrentNetworkAllocationIndex = 0;
			hostReservation.CurrentStorageAllocationIndex = 0;
			hostReservation.StorageAllocationPolicyID = 4;
			// The ?? operator keeps a priority or power-on limit the caller supplied and fills in
			// 0 only when it is null. The fields above are overwritten unconditionally.
			hostReservation.ReservationPriority = hostReservation.ReservationPriority ?? 0;
			hostReservation.MaxVMsPowerOn = hostReservation.MaxVMsPowerOn ?? 0;
		}

		/// <summary>
		/// Determines whether the specified reservation can be deleted.
		/// </summary>
		/// <param name="reservation">The reservation.</param>
		/// <returns>True if the reservation can be deleted, false otherwise</returns>
		private static bool CanDeleteReservation(BaseReservation reservation)
		{
			// A null reservation counts as not deletable, so a missing ID is a silent no-op for
			// the Delete methods.
			return reservation != null && !reservation.HasManagedMachines;
		}

		/// <summary>
		/// Determines whether the specifed <paramref name="reservation"/> is valid.
		/// If the reservation is not valid, the errors are added to <paramref name="errors"/>.
		/// </summary>
		/// <param name="reservation">The reservation to validate.</param>
		/// <param name="errors">The list that receives the errors detailing why the reservation is not valid.</param>
		private static void ValidateVirtualReservation(VirtualReservation reservation, List<string> errors)
		{
			if (reservation.HostReservationToStorages == null || reservation.HostReservationToStorages.Count == 0)
			{
				errors.Add(ValidationMessages.ReservationStoragePathRequired);
			}
			if (reservation.HostNicToReservations == null || reservation.HostNicToReservations.Count == 0)
			{
				errors.Add(ValidationMessages.ReservationNicRequired);
			}
		}

		private static void ValidateAmazonCloudReservation(AmazonCloudReservation reservation, List<string> errors)
		{
			// A key pair is required only when the UseKeyPair selection is chosen. The other
			// selections pass with KeyPair null.
			if (reservation.KeyPairSelection == AmazonWS.KeyPairSelection.SpecificKeyPair && reservation.KeyPair == null)
			{
				errors.Add(ValidationMessages.ReservationKeyPairRequired);
			}

			bool hasSubnets = reservation.Subnets != null && reservation.Subnets.Count > 0;
			bool hasAzs = reservation.AvailabilityZones != null && reservation.AvailabilityZones.Count > 0;
			bool hasSecGroups = reservation.SecurityGroups != null && reservation.SecurityGroups.Count > 0;

			// A cloud reservation needs at least one subnet or availability zone, and in every
			// case at least one security group. One message covers both failures.
			if ((!hasSubnets && !hasAzs) || !hasSecGroups)
			{
				errors.Add(ValidationMessages.ReservationAmazonCloudResourcesInvalid);
			}
		}

		#endregion

		/// <summary>
		/// Collects every rule violation before throwing, so the caller receives all messages at
		/// once in ServiceValidationException.ValidationErrors instead of only the first one.
		/// Nothing is thrown when the list is empty.
		/// </summary>
		private void ValidateReservation(BaseReservation reservation)
		{
			List<string> errors = new List<string>();

			if (reservation.ProvisioningGroup == null)
			{
				errors.Add(ValidationMessages.ReservationProvisioningGroupRequired);
			}

			if (reservation.Host == null)
			{
				errors.Add(ValidationMessages.ReservationComputeResourceRequired);
			}

			ValidateReservationName(reservation, errors);

			VirtualReservation vr = reservation as VirtualReservation;
			if (vr != null)
			{
				ValidateVirtualReservation(vr, errors);
			}

			AmazonCloudReservation acr = reservation as AmazonCloudReservation;
			if (acr != null)
			{
				ValidateAmazonCloudReservation(acr, errors);
			}

			if (errors.Count > 0)
			{
				throw new ServiceValidationException() { ValidationErrors = errors };
			}
		}

		private void ValidateReservationName(BaseReservation reservation, List<string> errors)
		{
			// A name made only of whitespace passes this check and is trimmed to an empty string
			// below.
			if (string.IsNullOrEmpty(reservation.ReservationName))
			{
				errors.Add(ValidationMessages.ReservationNameRequired);
			}
			else
			{
				// Trimming writes back into the reservation, so the trimmed name is both what gets
				// checked for duplicates and what gets saved.
				reservation.ReservationName = reservation.ReservationName.Trim();
				using (IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Reservations" })))
				{
					// Determine if an existing host reservation has a matching reservation name
					List<BaseReservation> reservationWithMatchingNames = session.GetRepository<BaseReservation>().GetAll()
						.Filter<HostReservation>(hr => reservation.ReservationName == hr.HostReservationName && reservation.HostReservation.HostReservationID != hr.HostReservationID).ToList();
					if (reservationWithMatchingNames.Count > 0)
					{
						errors.Add(ValidationMessages.ReservationDuplicateName);
					}
				}
			}
		}
	}
}
