/*
 * Contract for maintaining virtual, physical and Amazon cloud reservations. Each kind has its own
 * get, create, update and delete methods. A family of GetAvailable methods supplies the choices a
 * reservation form can offer. Types from WellaNor.AmazonWSModel are reached through the AmazonWS
 * alias.
 */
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
    /// Manages virtual, physical and cloud reservations.
    /// </summary>
    public interface IReservationService
    {
        /// <summary>
        /// Returns all kinds together as BaseReservation; the typed getters below each return one
        /// kind.
        /// </summary>
        IServerBackedCollection<BaseReservation> GetAllReservations();
        /// <summary>
        /// Getters take a nullable Guid, whereas the delete methods below require one.
        /// </summary>
        VirtualReservation GetVirtualReservation(Guid? reservationId);
        PhysicalReservation GetPhysicalReservation(Guid? reservationId);
        AmazonCloudReservation GetAmazonCloudReservation(Guid? reservationId);
        void CreateVirtualReservation(VirtualReservation virtualReservation);
        void UpdateVirtualReservation(VirtualReservation virtualReservation);
        void DeleteVirtualReservation(Guid reservationId);
        void CreatePhysicalReservation(PhysicalReservation physicalReservation);
        void UpdatePhysicalReservation(PhysicalReservation physicalReservation);
        void DeletePhysicalReservation(Guid reservationId);
        void CreateAmazonCloudReservation(AmazonCloudReservation amazonCloudReservation);
        void UpdateAmazonCloudReservation(AmazonCloudReservation amazonCloudReservation);
        void DeleteAmazonCloudReservation(Guid reservationId);
        /// <summary>
        /// Takes the base type, so one method serves every reservation kind. UpdateReservationHost
        /// likewise takes a BaseReservation and a nullable host id.
        /// </summary>
        IEnumerable<Host> GetAvailableHostsForReservation(BaseReservation reservation);
        /// <summary>
        /// This lookup, the reservation policy lookup and GetAvailableFlexCloneEndpoints take no
        /// reservation argument.
        /// </summary>
        IEnumerable<ProvisioningGroupView> GetAvailableProvisioningGroupsForReservation();
        IEnumerable<HostReservationPolicy> GetAvailableReservationPoliciesForReservation();
        void UpdateReservationHost(BaseReservation reservation, Guid? hostId);
        /// <summary>
        /// The storage, network, network profile and resource pool lookups each take the virtual
        /// reservation being edited.
        /// </summary>
        IEnumerable<HostReservationToStorageView> GetAvailableVirtualStorages(VirtualReservation virtualReservation);
        IEnumerable<HostNicToReservation> GetAvailableVirtualNetworks(VirtualReservation virtualReservation);
        IEnumerable<StaticIPv4NetworkProfile> GetAvailableVirtualNetworkProfiles(VirtualReservation virtualReservation);
        IEnumerable<ResourcePool> GetAvailableVirtualResourcePools(VirtualReservation virtualReservation);
        IEnumerable<ManagementEndpoint> GetAvailableFlexCloneEndpoints();
        IEnumerable<VirtualMachine> GetAvailablePhysicalMachines(PhysicalReservation physicalReservation);
        /// <summary>
        /// Amazon lookups take the cloud reservation. Key pairs come back both as
        /// AmazonWS.KeyPairSelection values and as HostKeyPair records.
        /// </summary>
        IEnumerable<AmazonWS.KeyPairSelection> GetAvailableAmazonCloudKeyPairSelections(AmazonCloudReservation amazonCloudReservation);
        IEnumerable<HostKeyPair> GetAvailableAmazonCloudKeyPairs(AmazonCloudReservation amazonCloudReservation);
        IEnumerable<AmazonWS.AvailabilityZone> GetAvailableAmazonCloudAvailabilityZones(AmazonCloudReservation amazonCloudReservation);
        IEnumerable<AmazonWS.SecurityGroup> GetAvailableAmazonCloudSecurityGroups(AmazonCloudReservation amazonCloudReservation);
        IEnumerable<AmazonWS.VirtualPrivateCloud> GetAvailableAmazonCloudVirtualPrivateClouds(AmazonCloudReservation amazonCloudReservation);
        IEnumerable<AmazonWS.ElasticLoadBalancer> GetAvailableAmazonCloudLoadBalancers(AmazonCloudReservation amazonCloudReservation);
    }
}
