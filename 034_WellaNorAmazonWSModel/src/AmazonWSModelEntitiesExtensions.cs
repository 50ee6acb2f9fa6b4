using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using WellaNor.Common.Enums;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.Tracking;

namespace WellaNor.AmazonWSModel
{
    /// <summary>
    /// Extension helpers that queue adds, links and deletes on the AWS model context, and in places
    /// on the management context. Most of them only queue changes; the endpoint, host, region and
    /// validation paths also call SaveChanges. Methods return false when a required argument is
    /// null rather than throwing.
    /// </summary>
    public static class AmazonWSModelEntitiesExtensions
    {
        #region Error string literals
        private const string InstanceNotFoundError = "Cannot find instance with ID: {0}";
        private const string InstanceWithNoAZOrSubnetError = "Instance with ID {0} has no AvailabiltyZone or Subnet!";
        private const string VolumeNotFoundError = "Cannot find volume with ID: {0}";
        private const string VolumeOrInstanceNotFoundError = "Cannot find volume with ID, or the volume is not attached to an instance: {0}";
        private const string DeletingRegionWithManagedInstancesError = "Cannot delete a region with managed instances. Please destroy all managed instances before deleting the region {0}";
        private const string NullParameterError = "Null object passed to {0}, at parameter index: {1}";
        #endregion

        /// <summary>
        /// Stores the AccessKey in the database and sets the URI to be contained in the AccessKeys collection
        /// </summary>
        /// <param name="model">The model context to be used to store the AccessKey</param>
        /// <param name="accessKey">The AccessKey object to be stored</param>
        /// <returns>True if stored successfully, false if there is already an AmazonAccessKey with the same ID</returns>
        public static bool AddAccessKey(this AmazonWSModelEntities model, AccessKey accessKey)
        {
            if (!ValidateParametersNotNull("AddAccessKey", accessKey))
            {
                return false;
            }

            // AmazonAccessKeyID is the uniqueness key. A duplicate is rejected without updating
            // the existing row.
            var existingAccessKey = model.AccessKeys.Where(i => i.AmazonAccessKeyID == accessKey.AmazonAccessKeyID).FirstOrDefault();
            if (existingAccessKey == null)
            {
                model.AddToAccessKeys(accessKey);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the Region in the database, associates it with the AccessKey, and sets the URI to be contained in the Regions collection
        /// </summary>
        /// <param name="model">The model context to be used to store the Region</param>
        /// <param name="accessKey"></param>
        /// <param name="region">The Region object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool AddRegion(this AmazonWSModelEntities model, AccessKey accessKey, Region region)
        {
            if (!ValidateParametersNotNull("AddRegion", accessKey, region))
            {
                return false;
            }

            // The region is added to the in-memory accessKey.Regions as well as linked, so code
            // that reads that collection before a save sees the new region.
            model.AddToRegions(region);

            accessKey.Regions.Add(region);

            // set link one way while the object is added as pending
            model.SetLink(region, r => r.AccessKey, accessKey);
            model.UpdateObject(region);

            return true;
        }
        
        /// <summary>
        /// provides connection address for the vm
        /// Reason for providing this method is that upon launch of an instance, we get the 
        /// PrivateIP adddress and PrivateDNSName for the instance. (This information is not available in the mgmt context)
        /// Upon transition to 'Running', we eventually call this method, which sets the VMDNSName to PrivateDNSName, OR to PrivateIPAddress in
        /// case the PrivateDNSName is null or empty string (which can happen in Eucalyptus depending on how one set's it up)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="virtualMachine"></param>
        public static string GetConnectionAddress(this AmazonWSModelEntities model, VirtualMachine virtualMachine)
        {
            // A stored VMDNSName always wins. Otherwise the private DNS name is used, or the
            // private IP when that name is null or empty. If no instance matches, the empty or
            // null VMDNSName is returned as is.
            if(String.IsNullOrEmpty(virtualMachine.VMDNSName))
            {
                var instance = model.Instances.Where(i => i.VirtualMachineId == virtualMachine.VirtualMachineID).FirstOrDefault();
                if (instance != null)
                {
                    if (!String.IsNullOrEmpty(instance.PrivateDNSName))
                    {
                        return instance.PrivateDNSName;
                    }
                    return instance.PrivateIPAddress;
                }
            }
            return virtualMachine.VMDNSName;
        }

        /// <summary>
        /// Stores the KeyPair in the database, associates it with the Region, and sets the URI to be contained in the KeyPairs collection
        /// </summary>
        /// <param name="model">The model context to be used to store the KeyPair</param>
        /// <param name="region"></param>
        /// <param name="keyPair">The KeyPair object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool AddKeyPair(this AmazonWSModelEntities model, Region region, KeyPair keyPair)
        {
            if (!ValidateParametersNotNull("AddKeyPair", region, keyPair))
            {
                return false;
            }

            model.AddToKeyPairs(keyPair);
            model.SetLink(keyPair, k => k.Region, region);
            model.UpdateObject(keyPair);

            return true;
        }

        /// <summary>
        /// Deletes the KeyPair from the database and deletes the URI from the KeyPairs collection.
        /// Removes the AmazonHostReservations that reference the KeyPair however does not delete them
        /// Sets the KeyPair to deleted if there are Instances that reference it, otherwise
        ///     it removes the Instances link and deletes the KeyPair
        /// </summary>
        /// <param name="model">The model context to be used to store the KeyPair</param>
        /// <param name="region"></param>
        /// <param name="keyPair">The KeyPair key to be deleted</param>
        /// <returns>True if deleted successfully</returns>
        public static bool DeleteKeyPair(this AmazonWSModelEntities model, Region region, KeyPair keyPair)
        {
            if (!ValidateParametersNotNull("DeleteKeyPair", region, keyPair))
            {
                return false;
            }

            // remove host reservation links to the Key Pair
            model.LoadProperty(keyPair, k => k.AmazonHostReservations);
            foreach (var ahr in keyPair.AmazonHostReservations)
            {
                // Only the links are removed; the reservations themselves are kept.
                model.DeleteLink(keyPair, k => k.AmazonHostReservations, ahr);
            }

            model.LoadProperty(keyPair, k => k.Instances);
            // A key pair still used by instances is kept and only flagged IsDeleted, so those
            // instances keep their reference. It is removed outright only when no instance uses
            // it.
            if (keyPair.Instances.Count > 0)
            {
                keyPair.IsDeleted = true;
                model.UpdateObject(keyPair);
            }
            else
            {
                model.DeleteLink(region, a => a.KeyPairs, keyPair);
                model.DeleteObject(keyPair);
            }
            
            return true;
        }

        /// <summary>
        /// Stores the SecurityGroup in the database, associates it with its Region, and sets the URI to be contained in the SecurityGroups collection
        /// </summary>
        /// <param name="model">The model context to be used to store the SecurityGroup</param>
        /// <param name="region"></param>
        /// <param name="securityGroup">The SecurityGroup object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool AddSecurityGroup(this AmazonWSModelEntities model, Region region, SecurityGroup securityGroup)
        {
            if (!ValidateParametersNotNull("AddSecurityGroup", region, securityGroup))
            {
                return false;
            }

            model.AddToSecurityGroups(securityGroup);

            // if the SG is legacy EC2 then link it to the region, otherwise to the vpc
            if (securityGroup.VirtualPrivateCloud == null)
            {
                model.SetLink(securityGroup, sg => sg.Region, region);
            }
            else
            {
                model.SetLink(securityGroup, sg => sg.VirtualPrivateCloud, securityGroup.VirtualPrivateCloud);
            }
            
            model.UpdateObject(securityGroup);

            return true;
        }

        /// <summary>
        /// Deletes the SecurityGroup from the database and deletes the URI from the SecurityGroups collection.
        /// </summary>
        /// <param name="model">The model context to be used to store the SecurityGroup</param>
        /// <param name="region"></param>
        /// <param name="securityGroup">The SecurityGroup object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool DeleteSecurityGroup(this AmazonWSModelEntities model, Region region, SecurityGroup securityGroup)
        {
            if (!ValidateParametersNotNull("DeleteSecurityGroup", region, securityGroup))
            {
                return false;
            }

            // remove instance reservation links to the Security Group
            model.LoadProperty(securityGroup, s => s.Instances);
            // Instances and reservations are unlinked before DeleteObject, so no pending link
            // points at the deleted group.
            foreach (var i in securityGroup.Instances)
            {
                model.DeleteLink(securityGroup, s => s.Instances, i);
            }
            model.LoadProperty(securityGroup, s => s.CloudReservations);
            foreach (var r in securityGroup.CloudReservations)
            {
                model.DeleteLink(securityGroup, s => s.CloudReservations, r);
            }
            model.DeleteObject(securityGroup);

            return true;
        }

        /// <summary>
        /// Stores the AvailabilityZone in the database, associates it with the Region, and sets the URI to the AvailabilityZones collection
        /// </summary>
        /// <param name="model">The model context to be used to store the AvailabilityZone</param>
        /// <param name="region"></param>
        /// <param name="availabilityZone">The AvailabilityZone to be stored</param>
        /// <returns>True if successful</returns>
        public static bool AddAvailabilityZone(this AmazonWSModelEntities model, Region region, AvailabilityZone availabilityZone)
        {
            if (!ValidateParametersNotNull("AddAvailabilityZone", region, availabilityZone))
            {
                return false;
            }

            model.AddToAvailabilityZones(availabilityZone);
            model.SetLink(availabilityZone, az => az.Region, region);
            model.UpdateObject(availabilityZone);

            return true;
        }

        /// <summary>
        /// Deletes the AvailabilityZone from the database
        ///     and deletes the URI from the AvailabilityZones collection
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="region">Not used. Kept it to repeat the rest of the methods signature</param>
        /// <param name="availabilityZone"></param>
        /// <returns>True if successful</returns>
        public static bool DeleteAvailabilityZone(this AmazonWSModelEntities model, Region region, AvailabilityZone availabilityZone)
        {
            // region is not validated or used, so a null region is accepted here, unlike in most
            // other methods.
            if (!ValidateParametersNotNull("DeleteAvailabilityZone", availabilityZone))
            {
                return false;
            }

            model.PrepareDeleteAvailabilityZone(availabilityZone);
            
            // don't need to remove links to non-deleted entities with navigation properties that point to deleted entities,
            // the relationship table will get updated when the deleted entity is removed
            model.DeleteObject(availabilityZone);

            return true;
        }

        /// <summary>
        /// Prepare the deletion of the given availability zone
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="availabilityZone">The availability zone to be deleted</param>
        /// <returns>True if successful</returns>
        public static bool PrepareDeleteAvailabilityZone(this AmazonWSModelEntities model, AvailabilityZone availabilityZone)
        {
            if (!ValidateParametersNotNull("PrepareDeleteAvailabilityZone", availabilityZone))
            {
                return false;
            }

            // Remove subnet link from availability zone
            model.LoadProperty(availabilityZone, az => az.Subnets);
            foreach (var s in availabilityZone.Subnets)
            {
                model.PrepareDeleteSubnet(s);
            }

            // Remove ELB link from availability zone
            model.LoadProperty(availabilityZone, az => az.ElasticLoadBalancers);
            // ELB and reservation links are removed from the other side, because those entities
            // outlive the zone.
            foreach (var elb in availabilityZone.ElasticLoadBalancers)
            {
                model.DeleteLink(elb, e => e.AvailabilityZones, availabilityZone);
            }

            // Disassociate all instances from the availabilty zone
            model.LoadProperty(availabilityZone, az => az.Instances);
            foreach (var instance in availabilityZone.Instances)
            {
                // Instances in the zone are deleted, not just unlinked; their volumes and elastic
                // IPs are kept and marked available.
                model.PrepareDeleteInstance(instance);
                model.DeleteObject(instance);
            }

            // Delete all AWS host reservations
            model.LoadProperty(availabilityZone, az => az.CloudReservations);
            foreach (var r in availabilityZone.CloudReservations)
            {
                model.DeleteLink(r, h => h.AvailabilityZones, availabilityZone);
            }

            return true;
        }

        /// <summary>
        /// Stores the VirtualPrivateCloud in the database, associates it with the Region, and sets the URI to the VirtualPrivateClouds collection
        /// </summary>
        /// <param name="model">The model context to be used to store the VirtualPrivateCloud</param>
        /// <param name="region"></param>
        /// <param name="virtualPrivateCloud">The VirtualPrivateCloud to be stored</param>
        /// <returns>True if successful</returns>
        public static bool AddVirtualPrivateCloud(this AmazonWSModelEntities model, Region region, VirtualPrivateCloud virtualPrivateCloud)
        {
            if (!ValidateParametersNotNull("AddVirtualPrivateCloud", region, virtualPrivateCloud))
            {
                return false;
            }

            model.AddToVirtualPrivateClouds(virtualPrivateCloud);
            region.VirtualPrivateClouds.Add(virtualPrivateCloud);
            model.SetLink(virtualPrivateCloud, vpc => vpc.Region, region);
            model.UpdateObject(virtualPrivateCloud);

            return true;
        }

        /// <summary>
        /// Deletes the VirtualPrivateCloud from the database
        ///     and deletes the URI from the VirtualPrivateClouds collection
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="region">Not used. Kept it for uniformity with the rest of the methods</param>
        /// <param name="virtualPrivateCloud">The VirtualPrivateCloud to be deleted</param>
        /// <returns>True if successful</returns>
        public static bool DeleteVirtualPrivateCloud(this AmazonWSModelEntities model, Region region, VirtualPrivateCloud virtualPrivateCloud)
        {
            // Unlike DeleteAvailabilityZone, this one requires a non-null region even though it
            // does not use it.
            if (!ValidateParametersNotNull("DeleteVirtualPrivateCloud", region, virtualPrivateCloud))
            {
                return false;
            }

            // Remove subnet link from VPC
            model.LoadProperty(virtualPrivateCloud, vpc => vpc.Subnets);
            foreach (var s in virtualPrivateCloud.Subnets)
            {
                model.PrepareDeleteSubnet(s);
            }

            // Detach all instances
            model.LoadProperty(virtualPrivateCloud, vpc => vpc.SecurityGroups);
            // The VPC's security groups are detached from instances and reservations but not
            // deleted here; they go when the VPC row is removed.
            foreach (SecurityGroup sg in virtualPrivateCloud.SecurityGroups)
            {
                model.LoadProperty(sg, s => s.Instances);
                foreach (Instance i in sg.Instances)
                {
                    model.DeleteLink(i, inst => inst.SecurityGroups, sg);
                }

                model.LoadProperty(sg, s => s.CloudReservations);
                foreach (AmazonHostReservation r in sg.CloudReservations)
                {
                    model.DeleteLink(r, h => h.SecurityGroups, sg);
                }
            }
            
            // don't need to remove links to non-deleted entities with navigation properties that point to deleted entities,
            // the relationship table will get updated when the deleted entity is removed
            model.DeleteObject(virtualPrivateCloud);

            return true;
        }

        /// <summary>
        /// Stores the Subnet in the database, associates it with the VirtualPrivateCloud and Region, and sets the URI to the Subnets collection
        /// </summary>
        /// <param name="model">The model context to be used to store the Subnet</param>
        /// <param name="subnet">The Subnet to be stored</param>
        /// <returns>True if successful</returns>
        public static bool AddSubnet(this AmazonWSModelEntities model, Subnet subnet)
        {
            // subnet.AvailabilityZone is read inside the argument list, so a null subnet throws
            // NullReferenceException before validation runs. The zone and VPC must be set on the
            // subnet before this call.
            if (!ValidateParametersNotNull("AddSubnet", subnet, subnet.AvailabilityZone, subnet.VirtualPrivateCloud))
            {
                return false;
            }

            model.AddToSubnets(subnet);
            model.SetLink(subnet, s => s.VirtualPrivateCloud, subnet.VirtualPrivateCloud);
            model.SetLink(subnet, s => s.AvailabilityZone, subnet.AvailabilityZone);
            model.UpdateObject(subnet);

            return true;
        }

        /// <summary>
        /// Deletes the Subnet from the database, and deletes the URI from the Subnets collection
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="subnet">The Subnet to be deleted</param>
        /// <returns>True if successful</returns>
        public static bool DeleteSubnet(this AmazonWSModelEntities model, Subnet subnet)
        {
            if (!ValidateParametersNotNull("DeleteSubnet", subnet))
            {
                return false;
            }
            
            model.PrepareDeleteSubnet(subnet);

            // don't need to remove links to non-deleted entities with navigation properties that point to deleted entities,
            // the relationship table will get updated when the deleted entity is removed
            model.DeleteObject(subnet);
            
            return true;
        }

        /// <summary>
        /// Prepare the deletion of the given subnet
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="subnet">The subnet to be deleted</param>
        /// <returns>True if successful</returns>
        public static bool PrepareDeleteSubnet(this AmazonWSModelEntities model, Subnet subnet)
        {
            if (!ValidateParametersNotNull("PrepareDeleteSubnet", subnet))
            {
                return false;
            }

            // Remove ELB link from subnet
            model.LoadProperty(subnet, s => s.ElasticLoadBalancers);
            foreach (var elb in subnet.ElasticLoadBalancers)
            {
                model.DeleteLink(elb, e => e.Subnets, subnet);
            }

            // Delete all AWS host reservations
            model.LoadProperty(subnet, vpc => vpc.CloudReservations);
            foreach (var r in subnet.CloudReservations)
            {
                model.DeleteLink(r, h => h.Subnets, subnet);
            }

            // Disassociate all instances from the subnet
            model.LoadProperty(subnet, vpc => vpc.Instances);
            // Instances in the subnet are deleted, not just detached. ELB and reservation links
            // are cut first, because those entities survive.
            foreach (var instance in subnet.Instances)
            {
                model.PrepareDeleteInstance(instance);
                model.DeleteObject(instance);
            }

            return true;
        }

        /// <summary>
        /// Prepare the deletion of the given instance
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="instance">The instance to be deleted</param>
        /// <returns>True if successful</returns>
        public static bool PrepareDeleteInstance(this AmazonWSModelEntities model, Instance instance)
        {
            if (!ValidateParametersNotNull("PrepareDeleteInstance", instance))
            {
                return false;
            }

            // remove instance links
            model.LoadProperty(instance, v => v.SecurityGroups);
            foreach (var group in instance.SecurityGroups)
            {
                model.DeleteLink(group, s => s.Instances, instance);
            }
            // Loading KeyPair lets the null check below tell "no key pair" apart from "not
            // loaded".
            model.LoadProperty(instance, i => i.KeyPair);
            if (instance.KeyPair != null) 
            {
                // manually remove the link from the KeyPair because can't delete objects with possible duplicate keys
                model.DeleteLink(instance.KeyPair, k => k.Instances, instance);
                instance.KeyPair.Instances.Remove(instance);
            }

            // remove all volumes
            model.LoadProperty(instance, i => i.ElasticBlockStorageVolumes);
            foreach (var volume in instance.ElasticBlockStorageVolumes)
            {
                // Volumes are kept and returned to the "available" state with no device or attach
                // time, so they can be attached again.
                volume.Status = "available";
                volume.AttachTime = null;
                volume.DeviceName = null;
                // don't delete and increment number of ebs attached
                model.SetLink(volume, v => v.Instance, null);
                model.UpdateObject(volume);
            }

            // remove elastic ip
            model.LoadProperty(instance, i => i.ElasticIpAddress);
            if (instance.ElasticIpAddress != null)
            {
                // The address is kept and freed; only the association and the instance link are
                // cleared.
                instance.ElasticIpAddress.Status = "available";
                instance.ElasticIpAddress.AmazonAssociationId = null;
                model.SetLink(instance.ElasticIpAddress, eip => eip.Instance, null);
                model.UpdateObject(instance.ElasticIpAddress);
            }

            return true;
        }

        /// <summary>
        /// Deletes the Instance from the database, and deletes the URI from the Instances collection
        /// Removes the links to SecurityGroup, Region, ElasticIPAddress and ElasticBlockStorageVolume
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="instance">The Instance to be deleted</param>
        /// <returns>True if successful</returns>
        public static bool DeleteInstance(this AmazonWSModelEntities model, Instance instance)
        {
            if (!ValidateParametersNotNull("DeleteInstance", instance))
            {
                return false;
            }

            model.PrepareDeleteInstance(instance);
            model.DeleteObject(instance);

            return true;
        }

        /// <summary>
        /// Stores the ElasticIpAddress in the database, associates it with the Region, and Instance if not null, and sets the URI to be contained in the ElasticIpAddresses collection
        /// </summary>
        /// <param name="model">The model context to be used to store the ElasticIpAddress</param>
        /// <param name="instance"></param>
        /// <param name="region"></param>
        /// <param name="elasticIpAddress">The ElasticIpAddress object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool AddElasticIpAddress(this AmazonWSModelEntities model, Region region, Instance instance, ElasticIpAddress elasticIpAddress)
        {
            if (!ValidateParametersNotNull("AddElasticIpAddress", region, elasticIpAddress))
            {
                return false;
            }

            model.AddToElasticIpAddresses(elasticIpAddress);

            // A null instance is allowed and leaves the address unassociated.
            if (instance != null)
            {
                model.SetLink(elasticIpAddress, v => v.Instance, instance);
            }
            model.SetLink(elasticIpAddress, v => v.Region, region);
            model.UpdateObject(elasticIpAddress);

            return true;
        }

        /// <summary>
        /// Assigns the ElasticIpAddress to the Instance
        /// </summary>
        /// <param name="model">The model context to be used to update the ElasticIpAddress</param>
        /// <param name="elasticIpAddress">The ElasticIpAddress object to be updated</param>
        /// <param name="instance">The Instance object to be associated with the ElasticIpAddress</param>
        /// <param name="amazonAssociationId">The amazon Association Id</param>
        /// <returns>True if stored successfully</returns>
        public static bool AssignElasticIpAddress(this AmazonWSModelEntities model, ElasticIpAddress elasticIpAddress, Instance instance, string amazonAssociationId)
        {
            if (!ValidateParametersNotNull("AssignElasticIpAddress", elasticIpAddress, instance))
            {
                return false;
            }

            elasticIpAddress.Status = "in-use";
            elasticIpAddress.AmazonAssociationId = amazonAssociationId;
            model.SetLink(elasticIpAddress, v => v.Instance, instance);
            model.UpdateObject(elasticIpAddress);

            return true;
        }

        /// <summary>
        /// Unassigns the ElasticIpAddress from the Instance
        /// </summary>
        /// <param name="model">The model context to be used to update the ElasticIpAddress</param>
        /// <param name="elasticIpAddress">The ElasticIpAddress object to be updated</param>
        /// <param name="instance">The Instance object to be associated with the ElasticIpAddress</param>
        /// <returns>True if stored successfully</returns>
        public static bool UnassignElasticIpAddress(this AmazonWSModelEntities model, ElasticIpAddress elasticIpAddress, Instance instance)
        {
            if (!ValidateParametersNotNull("UnassignElasticIpAddress", elasticIpAddress, instance))
            {
                return false;
            }

            // The instance argument must be non-null, but only the address is changed.
            elasticIpAddress.Status = "available";
            elasticIpAddress.AmazonAssociationId = null;
            model.SetLink(elasticIpAddress, v => v.Instance, null);
            model.UpdateObject(elasticIpAddress);

            return true;
        }

        /// <summary>
        /// Find ElasticBlockStorageVolume with Expand function with account name and region name
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="volumeId">the volume id</param>
        /// <param name="expandFunc">Expand function</param>
        /// <param name="accessKeyId">AmazonAccessKeyId</param>
        /// <param name="regionName">Amazon Region name</param>
        /// <returns>An instance of type ElasticBlockStorageVolume </returns>
        /// <exception cref="ArgumentException">Thrown if volume is not found</exception>
        public static ElasticBlockStorageVolume GetVolume(this AmazonWSModelEntities model, string volumeId, Expression<Func<ElasticBlockStorageVolume, object>> expandFunc, string accessKeyId, string regionName)
        {
            // Throws if no match; the message reuses the text that also mentions instances.
            var volume = model.ElasticBlockStorageVolumes.Expand(expandFunc).Where(
                v => v.AmazonEbsVolumeId == volumeId && 
                v.AvailabilityZone.Region.Name == regionName && 
                v.AvailabilityZone.Region.AccessKey.AmazonAccessKeyID == accessKeyId).FirstOrDefault();
            if (volume == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, VolumeOrInstanceNotFoundError, volumeId));
            }

            return volume;
        }

        /// <summary>
        /// Get ElasticBlockStorageVolume
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="volumeId">The volume Id</param>
        /// <param name="expandFunc">Expand function</param>
        /// <returns>An instance of type ElasticBlockStorageVolume </returns>
        /// <exception cref="ArgumentException">Thrown if volume is not found</exception>
        public static ElasticBlockStorageVolume GetVolume(this AmazonWSModelEntities model, int volumeId, Expression<Func<ElasticBlockStorageVolume, object>> expandFunc)
        {
            var volume = model.ElasticBlockStorageVolumes.Expand(expandFunc).Where(
                v => v.Id == volumeId)
                .FirstOrDefault();
            if (volume == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, VolumeOrInstanceNotFoundError, volumeId));
            }

            return volume;
        }

        /// <summary>
        /// Stores the ElasticBlockStorageVolume in the database, associates it with the AvailabilityZone, and Instance if not null, and sets the URI to be contained in the ElasticBlockStorageVolumes collection
        /// </summary>
        /// <param name="model">The model context to be used to store the ElasticBlockStorageVolume</param>
        /// <param name="instance"></param>
        /// <param name="availabilityZone"></param>
        /// <param name="elasticBlockStorageVolume">The ElasticBlockStorageVolume object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool AddElasticBlockStorageVolume(this AmazonWSModelEntities model, AvailabilityZone availabilityZone, Instance instance, ElasticBlockStorageVolume elasticBlockStorageVolume)
        {
            if (!ValidateParametersNotNull("AddElasticBlockStorageVolume", availabilityZone, elasticBlockStorageVolume))
            {
                return false;
            }

            model.AddToElasticBlockStorageVolumes(elasticBlockStorageVolume);
            // The instance link is set only when the passed instance is non-null. The link goes
            // to the instance argument, not to the volume's own value.
            if (instance != null)
            {
                model.SetLink(elasticBlockStorageVolume, v => v.Instance, instance);
            }
            model.SetLink(elasticBlockStorageVolume, v => v.AvailabilityZone, availabilityZone);
            model.UpdateObject(elasticBlockStorageVolume);

            return true;
        }

        /// <summary>
        /// Stores the elasticLoadBalancer in the database, associates it with the Region, and one or more of the AvailabilityZones, Subnets or Listeners, and sets the URI to be contained in the ElasticLoadBalancers collection
        /// </summary>
        /// <param name="model">The model context to be used to store the ElasticLoadBalancer</param>
        /// <param name="availabilityZones"></param>
        /// <param name="subnets"></param>
        /// <param name="listeners"></param>
        /// <param name="region"></param>
        /// <param name="elasticLoadBalancer">The ElasticLoadBalancer object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool AddElasticLoadBalancer(this AmazonWSModelEntities model, Collection<AvailabilityZone> availabilityZones, 
            Collection<Subnet> subnets, Collection<Listener> listeners, Region region, ElasticLoadBalancer elasticLoadBalancer)
        {
            // The collections may be empty but must not be null. Subnets take precedence: when any
            // are given, the availability zones are ignored.
            if (!ValidateParametersNotNull("AddElasticLoadBalancer", model, availabilityZones, subnets, listeners, region, elasticLoadBalancer))
            {
                return false;
            }

            model.AddToElasticLoadBalancers(elasticLoadBalancer);
            model.SetLink(elasticLoadBalancer, e => e.Region, region);
            if (subnets.Count > 0)
            {
                foreach (Subnet s in subnets)
                {
                    model.AddLink(elasticLoadBalancer, v => v.Subnets, s);
                }
            }
            else if (availabilityZones.Count > 0)
            {
                foreach (AvailabilityZone az  in availabilityZones)
                {
                    model.AddLink(elasticLoadBalancer, v => v.AvailabilityZones, az);
                }
            }

            foreach (Listener listener in listeners)
            {
                AddListener(model, elasticLoadBalancer, listener);
            }

            // set link one way while the object is added as pending
            model.SetLink(elasticLoadBalancer, elb => elb.Region, elasticLoadBalancer.Region);

            model.UpdateObject(elasticLoadBalancer);

            return true;
        }

        /// <summary>
        /// Delete the ELB from the database and removes its links with AvailabilityZones and AmazonHostReservations
        /// </summary>
        /// <param name="model">The model context to be used to store the ElasticLoadBalancer</param>
        /// <param name="elasticLoadBalancer">The ElasticLoadBalancer object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool DeleteElasticLoadBalancer(this AmazonWSModelEntities model, ElasticLoadBalancer elasticLoadBalancer)
        {
            if (!ValidateParametersNotNull("DeleteElasticLoadBalancer", elasticLoadBalancer))
            {
                return false;
            }

            model.LoadProperty(elasticLoadBalancer, v => v.AvailabilityZones);
            model.LoadProperty(elasticLoadBalancer, v => v.Subnets);
            model.LoadProperty(elasticLoadBalancer, v => v.AmazonHostReservations);

            // Reservations, subnets and zones all outlive the ELB, so only their links to it are
            // removed before the delete.
            foreach(AmazonHostReservation reservation in elasticLoadBalancer.AmazonHostReservations)
            {
                model.DeleteLink(reservation, r => r.ElasticLoadBalancers, elasticLoadBalancer);
                model.UpdateObject(reservation);
            }

            foreach(Subnet s in elasticLoadBalancer.Subnets)
            {
                model.DeleteLink(s, sub => sub.ElasticLoadBalancers, elasticLoadBalancer);
            }

            foreach(AvailabilityZone az in elasticLoadBalancer.AvailabilityZones)
            {
                model.DeleteLink(az, z => z.ElasticLoadBalancers, elasticLoadBalancer);
            }

            model.DeleteObject(elasticLoadBalancer);

            return true;
        }

        /// <summary>
        /// Stores the Listener in the database, associates it with the ELB, and sets the URI to be contained in the Listener collection in ELB
        /// </summary>
        /// <param name="model">The model context to be used to store the Listener</param>
        /// <param name="elasticLoadBalancer"></param>
        /// <param name="listener">The Listener object to be stored</param>
        /// <returns>True if stored successfully</returns>
        public static bool AddListener(this AmazonWSModelEntities model, ElasticLoadBalancer elasticLoadBalancer, Listener listener)
        {
            if (!ValidateParametersNotNull("AddListener", elasticLoadBalancer, listener))
            {
                return false;
            }

            model.AddToListeners(listener);
            model.AddLink(elasticLoadBalancer, v => v.Listeners, listener);
            model.UpdateObject(listener);

            return true;
        }

        /// <summary>
        /// Set the association of the given ElasticLoadBalancerInstanceState to the given instance and its ELB (which is not necessarily the one referenced by 'elasticLoadBalancerInstanceState')
        /// </summary>
        /// <param name="model"> The model containing the ELBIS</param>
        /// <param name="elasticLoadBalancerInstanceState"></param>
        /// <param name="instance"></param>
        public static bool AddElasticLoadBalancerInstanceState(this AmazonWSModelEntities model, ElasticLoadBalancerInstanceState elasticLoadBalancerInstanceState, Instance instance)
        {
            // The check runs under the name "AddListener". A null state throws
            // NullReferenceException while its ElasticLoadBalancer is being read, before
            // validation.
            if (!ValidateParametersNotNull("AddListener", model, elasticLoadBalancerInstanceState, instance, elasticLoadBalancerInstanceState.ElasticLoadBalancer))
            {
                return false;
            }
            
            model.AddToElasticLoadBalancerInstanceStates(elasticLoadBalancerInstanceState);
            model.SetLink(elasticLoadBalancerInstanceState, v => v.Instance, instance);
            model.SetLink(elasticLoadBalancerInstanceState, v => v.ElasticLoadBalancer, elasticLoadBalancerInstanceState.ElasticLoadBalancer);

            return true;
        }

        /// <summary>
        /// Set the association of the given ElasticLoadBalancerInstanceState to the given Instance and ELB
        /// </summary>
        /// <param name="model">The model containing the ELBIS</param>
        /// <param name="instance"></param>
        /// <param name="elasticLoadBalancer"></param>
        /// <param name="elasticLoadBalancerInstanceState"></param>
        public static bool AddElasticLoadBalancerInstanceState(this AmazonWSModelEntities model, Instance instance, ElasticLoadBalancer elasticLoadBalancer, ElasticLoadBalancerInstanceState elasticLoadBalancerInstanceState)
        {
            // The state object itself is not checked; a null one fails at
            // AddToElasticLoadBalancerInstanceStates.
            if (!ValidateParametersNotNull("AddElasticLoadBalancerInstanceState", instance, elasticLoadBalancer))
            {
                return false;
            }
            
            model.AddToElasticLoadBalancerInstanceStates(elasticLoadBalancerInstanceState);
            model.SetLink(elasticLoadBalancerInstanceState, elbis => elbis.ElasticLoadBalancer, elasticLoadBalancer);
            model.SetLink(elasticLoadBalancerInstanceState, elbis => elbis.Instance, instance);

            return true;
        }

        /// <summary>
        /// Sets the Instance link in the Volume
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="accessKeyId">AmazonAccessKeyId</param>
        /// <param name="regionName">Amazon Region name</param>
        /// <param name="instanceId">The string id for the instance to be associated</param>
        /// <param name="volumeId">The string id for the volume to be associated</param>
        /// <exception cref="ArgumentException">Thrown if either volume or instance not found</exception>
        public static void AttachInstanceToElasticBlockStorageVolume(this AmazonWSModelEntities model, string accessKeyId, string regionName, string instanceId, string volumeId)
        {
            // Both lookups are scoped to the access key and region name, so equal cloud IDs in
            // other accounts or regions do not match.
            var instance = GetInstance(model, i => i.ElasticBlockStorageVolumes, instanceId, accessKeyId, regionName);
            if (instance == null)
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, InstanceNotFoundError, instanceId));

            var volume = model.ElasticBlockStorageVolumes.Expand(v => v.Instance).Where(
                v => v.AmazonEbsVolumeId == volumeId && v.AvailabilityZone.Region.Name == regionName && v.AvailabilityZone.Region.AccessKey.AmazonAccessKeyID == accessKeyId)
                .FirstOrDefault();
            if (volume == null)
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, VolumeNotFoundError, volumeId));

            // Only the link changes; the volume's Status, AttachTime and DeviceName are left as
            // they are, and nothing is saved here.
            model.SetLink(volume, v => v.Instance, instance);
        }

        /// <summary>
        /// Sets the Instance link in the Volume to null
        /// </summary>
        /// <param name="model">The model context</param>
        /// <param name="accessKeyId">AmazonAccessKeyId</param>
        /// <param name="regionName">Amazon Region name</param>
        /// <param name="volumeId">The string id for the volume</param>
        /// <exception cref="ArgumentException">Thrown if volume not found</exception>
        public static void DetachInstanceFromElasticBlockStorageVolume(this AmazonWSModelEntities model, string accessKeyId, string regionName, string volumeId)
        {
            var volume = model.ElasticBlockStorageVolumes.Expand(v => v.Instance).Where(
                v => v.AmazonEbsVolumeId == volumeId && v.AvailabilityZone.Region.Name == regionName && v.AvailabilityZone.Region.AccessKey.AmazonAccessKeyID == accessKeyId)
                .FirstOrDefault();
            if (volume == null)
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, VolumeNotFoundError, volumeId));

            model.SetLink(volume, v => v.Instance, null);
        }

        /// <summary>
        /// Get the associated region
        /// </summary>
        /// <param name="instance">The instance</param>
        /// <returns>The associated region</returns>
        /// <exception cref="ArgumentException">Thrown if instance does not have an availability zone</exception>
        public static Region GetRegion(this Instance instance)
        {
            // The instance is either in an availability zone directly or in a subnet, and the
            // subnet supplies the zone. Both navigation properties must already be loaded; an
            // unloaded one reads as null and causes a throw or a null dereference.
            if (instance.AvailabilityZone == null)
            {
                if (instance.Subnet == null)
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, InstanceWithNoAZOrSubnetError, instance.AmazonInstanceId));
                }
                return instance.Subnet.AvailabilityZone.Region;
            }
                return instance.AvailabilityZone.Region;
        }

        /// <summary>
        /// Processes endpoint deletetion by searching and deleting all regions associated with the endpoint. Must be called before the endpoint deletion in mgmt context is processed.
        /// </summary>
        /// <param name="model">The model context to search for the region to delete that references the endpoint</param>
        /// <param name="mgmtContext">The management context that contains the endpoint to be deleted</param>
        /// <param name="endpoint">The endpoint to be deleted</param>
        /// <returns>True if the endpoint associated with the entity in the AWS db is found and regions successfully deleted.</returns>
        public static bool EndpointDeleted(this AmazonWSModelEntities model, ManagementModelEntities mgmtContext, ManagementEndpoint endpoint)
        {
            // Only endpoint is checked; a null mgmtContext fails later inside DeleteRegion.
            if (!ValidateParametersNotNull("EndpointDeleted", endpoint))
            {
                return false;
            }

            var accessKey = model.AccessKeys.Expand(key => key.Regions).Where(key => key.ManagementEndpointId == endpoint.ManagementEndpointID).FirstOrDefault();
            var rslt = true;

            // delete all regions
            if (accessKey != null)
            {
                // The && short-circuits, so after the first false no further region is deleted.
                // DeleteRegion here only returns false for a null region, though, and it throws
                // for a managed VM.
                foreach (var r in accessKey.Regions)
                {
                    rslt = rslt && DeleteRegion(model, r, mgmtContext);
                }

                // delete the endpoint from AWS db. All the Hosts will be deleted from the management context also due to cascade delete on the endpoint
                model.DeleteObject(accessKey);
                model.SaveChanges();
            }

            return rslt;
        }

        /// <summary>
        /// Processes host deletetion by searching and deleting the region associated with the region/host. Must be called before the host deletion in mgmt context is processed.
        /// </summary>
        /// <param name="model">The model context to search for the region to delete that references the host to be deleted</param>
        /// <param name="mgmtContext">The management context that contains the endpoint to be deleted</param>
        /// <param name="host">The host to be deleted</param>
        /// <returns>True if the host associated with the entity in the AWS db is found and the region successfully deleted.</returns>
        public static bool HostDeleted(this AmazonWSModelEntities model, ManagementModelEntities mgmtContext, Host host)
        {
            if (!ValidateParametersNotNull("HostDeleted", host))
            {
                return false;
            }

            // The region is expanded with its child collections, but DeleteRegion reloads most of
            // them with LoadProperty anyway.
            var region = model.Regions.Expand(r => r.AccessKey).Expand(r => r.AvailabilityZones).Expand(r => r.ElasticIpAddresses).Expand(r => r.ElasticLoadBalancers).
                Expand(r => r.KeyPairs).Expand(r => r.SecurityGroups).Expand(r => r.VirtualPrivateClouds).
                Where(r => r.HostId == host.HostID).FirstOrDefault();
            
            // A host with no matching region counts as success.
            if (region != null)
            {
                if (!DeleteRegion(model, region, mgmtContext))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads a navigation property if it is empty, otherwise does nothing
        /// </summary>
        /// <typeparam name="T">The type of the entity containing the given property</typeparam>
        /// <typeparam name="U">The type of the collection stored in 'property'</typeparam>
        /// <param name="model">The model context for the entity</param>
        /// <param name="entity">The entity containing the given property</param>
        /// <param name="property">The property being checked for Counts</param>
        /// <param name="expressionToLoad">The expression for loading the given property</param>
        public static void LoadPropertyIfEmpty<T, U>(this AmazonWSModelEntities model, T entity, Collection<U> property, Expression<Func<T, object>> expressionToLoad)
        {
            // A null collection is treated like an empty one and triggers a load. A non-empty
            // collection is never refreshed, even if it holds only part of the server's data.
            if (null == property || 0 == property.Count)
            {
                model.LoadProperty(entity, expressionToLoad);
            }
        }

        /// <summary>
        /// Deletes objects associated with region without considering the region host, and then deletes the region.
        /// </summary>
        /// <param name="model">The model context to search for database object to delete that references the region</param>
        /// <param name="region">The region to be deleted</param>
        /// <param name="mgmtContext"> </param>
        /// <returns>True if the region successfully deleted.</returns>
        public static bool DeleteRegion(this AmazonWSModelEntities model, Region region, ManagementModelEntities mgmtContext)
        {
            // Order matters: VMs are checked first, so a managed VM aborts the deletion before any
            // AWS entity is touched. Then come AZs, reservation links, VPCs, images, the host and
            // finally the region. The intermediate SaveChanges calls commit each stage, so a later
            // failure leaves the earlier stages already persisted.
            if (!ValidateParametersNotNull("DeleteRegion", region))
            {
                return false;
            }

            // Can throw if the region host still has a managed VM; nothing has been saved at that
            // point.
            DeleteVirtualMachinesInRegion(model, mgmtContext, region);

            // Delete all availability zones
            model.LoadProperty(region, r => r.AvailabilityZones);
            foreach (var az in region.AvailabilityZones)
            {
                // PrepareDeleteAvailabilityZone also deletes every instance and subnet-held
                // instance in the zone, and detaches their volumes and elastic IPs.
                model.PrepareDeleteAvailabilityZone(az);
                model.DeleteObject(az); // delete the AZ from the database
            }

            // must remove the host reservation links. They belong to the current user and are shared across the remaining AWS regions belonging to the current account
            if (model.AmazonHostReservations.Count() > 0)
            {
                model.LoadProperty(region, r => r.KeyPairs);
                foreach (var kp in region.KeyPairs)
                {
                    model.LoadProperty(kp, k => k.AmazonHostReservations);
                    foreach (var ahr in kp.AmazonHostReservations)
                    {
                        // KeyPair is a single reference on the reservation, so it is nulled with
                        // SetLink; the ELB and security group links are collections and use
                        // DeleteLink.
                        model.SetLink(ahr, r => r.KeyPair, null);
                    }
                }

                model.LoadProperty(region, r => r.ElasticLoadBalancers);
                foreach (var elb in region.ElasticLoadBalancers)
                {
                    model.LoadProperty(elb, e => e.AmazonHostReservations);
                    foreach (var ahr in elb.AmazonHostReservations)
                    {
                        model.DeleteLink(ahr, r => r.ElasticLoadBalancers, elb);
                    }
                }

                model.LoadProperty(region, r => r.SecurityGroups);
                foreach (var sg in region.SecurityGroups)
                {
                    model.LoadProperty(sg, s => s.CloudReservations);
                    foreach (var ahr in sg.CloudReservations)
                    {
                        model.DeleteLink(ahr, r => r.SecurityGroups, sg);
                    }
                }
            }

            // Commits the AZ deletions and reservation unlinks before the VPC pass reloads
            // security groups from the server.
            model.SaveChanges();

            // Delete all vpcs
            model.LoadProperty(region, r => r.VirtualPrivateClouds);
            foreach (var vpc in region.VirtualPrivateClouds)
            {
                // Reservation links on VPC security groups are removed before the groups are
                // deleted. The region-level pass above only reached security groups linked
                // directly to the region.
                model.LoadProperty(vpc, v => v.SecurityGroups);
                foreach (var sg in vpc.SecurityGroups)
                {
                    model.LoadProperty(sg, s => s.CloudReservations);
                    foreach (var ahr in sg.CloudReservations)
                    {
                        model.DeleteLink(ahr, r => r.SecurityGroups, sg);
                    }
                }
                // Reloaded before deleting; the groups are the same ones unlinked in the loop just
                // above.
                model.LoadProperty(vpc, v => v.SecurityGroups);
                foreach (var sg in vpc.SecurityGroups)
                {
                    model.DeleteObject(sg);
                }
                model.DeleteObject(vpc);
            }

            model.SaveChanges();

            // Remove or Update corresponding Image and Image-Region entities
            DeleteImagesInRegion(model, region);
            
            // Remove management host for the current region. The account and the rest of the regions are unchanged. Removelinks first, then entity
            DeleteHostForRegion(region, mgmtContext);
            
            // delete the region in question
            model.DeleteObject(region);

            // The AWS store is saved before the management store, so if mgmtContext.SaveChanges
            // fails, the region is already gone from the AWS side while the host remains.
            model.SaveChanges();
            mgmtContext.SaveChanges();

            return true;
        }

        /// <summary>
        /// Deletes the management Host row whose HostID matches the region's HostId, if any.
        /// Admin-group links are removed first, and WorkItems are detached from their
        /// DataCollectionStatus before that status is deleted, so no pending link still points at a
        /// deleted entity. Nothing is saved here; the caller's mgmtContext.SaveChanges commits it.
        /// </summary>
        public static void DeleteHostForRegion(Region region, ManagementModelEntities mgmtContext)
        {
            Host regionHost = mgmtContext.Hosts.Expand(h => h.EnterpriseAdminGroups).Where(h => h.HostID == region.HostId).FirstOrDefault();
            if (regionHost != null)
            {
                foreach (var g in regionHost.EnterpriseAdminGroups)
                {
                    mgmtContext.DeleteLink(g, g1 => g1.Hosts, regionHost);
                }

                var dcs = mgmtContext.DataCollectionStatuses.Expand(d => d.WorkItems).Where(dcs1 => dcs1.EntityID == regionHost.HostID);
                foreach (var d in dcs)
                {
                    foreach (var w in d.WorkItems)
                    {
                        mgmtContext.SetLink(w, w1 => w1.DataCollectionStatus, null);
                    }
                    mgmtContext.DeleteObject(d);
                }

                mgmtContext.DeleteObject(regionHost);
            }
        }

        /// <summary>
        /// Removes the region from every image that lists it. An image is deleted only when it has
        /// fewer than two regions and no blueprints; the Regions count is read after DeleteLink, so
        /// whether the removed region is still counted depends on what DeleteLink does to the
        /// loaded collection.
        /// </summary>
        public static void DeleteImagesInRegion(AmazonWSModelEntities model, Region region)
        {
            // delete corresponding images
            var images = model.Images.Expand(i => i.CloudBlueprints).Expand(i => i.Regions).ToList().Where(i => i.Regions.Contains(region)).ToList();
            int count = 0;
            foreach (var i in images)
            {
                // remove region links
                model.DeleteLink(i, image => image.Regions, region);
                // remove image entity
                if (i.Regions.Count < 2 && i.CloudBlueprints.Count == 0)
                {
                    model.DeleteObject(i);
                }
                // disallow too many objects in one SaveChanges
                count++;
                // Saves once more than 500 images have been handled, so each SaveChanges carries
                // at most 501 image changes. Images left over after the last batch are saved by
                // the caller's next SaveChanges.
                if (count > 500)
                {
                    model.SaveChanges();
                    count = 0;
                }
            }
        }

        /// <summary>
        /// Deletes the management VMs on the region's host whose endpoint interface type is
        /// "AmazonEC2". If one of them is managed, it throws ArgumentException partway through the
        /// loop. Deletes already queued for earlier VMs stay pending in mgmtContext until something
        /// saves it.
        /// </summary>
        public static void DeleteVirtualMachinesInRegion(AmazonWSModelEntities model, ManagementModelEntities mgmtContext, Region region)
        {
            /* IF TARGET_REGION_HOST = EC2_HOST(1:1) -> DELETE VM */
            var vms = mgmtContext.VirtualMachines.Where(vm => vm.Host.ManagementEndpoint.InterfaceType == "AmazonEC2" && vm.Host.HostID == region.HostId);
            foreach (var vm in vms)
            {
                if (vm.IsManaged)
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, DeletingRegionWithManagedInstancesError, region.Name));
                }

                // clean up VM
                mgmtContext.DeleteObject(vm);
            }
        }

        /// <summary>
        /// Disables the cloud host reservations whose Amazon reservation has no subnet and no
        /// availability zone, or no security group, or selects a specific key pair but has none. It
        /// also disables cloud blueprints whose Amazon template has no image. Reservations and
        /// templates that are already disabled are left untouched.
        /// </summary>
        public static void ValidateReservationsAndBlueprints(this AmazonWSModelEntities model, ManagementModelEntities managementDataContext)
        {
            // Both lists are loaded up front so each lookup in the loops below runs in memory
            // instead of sending another query.
            var hostReservations = managementDataContext.HostReservations.Where(hr => hr.MachineType == (Int32)MachineType.Cloud).ToList();
            var vmTemplates = managementDataContext.VirtualMachineTemplates.Where(vmt => vmt.MachineType == (Int32)MachineType.Cloud).ToList();

            foreach (AmazonHostReservation amazonReservation in model.AmazonHostReservations.Expand(ahr => ahr.AvailabilityZones).Expand(ahr => ahr.KeyPair).Expand(ahr => ahr.SecurityGroups).Expand(ahr => ahr.Subnets))
            {
                // KeyPairSelection is stored as the enum name, so the check compares strings. A
                // null KeyPairSelection would throw here.
                if ((amazonReservation.Subnets.Count == 0 && amazonReservation.AvailabilityZones.Count == 0) || amazonReservation.SecurityGroups.Count == 0 || 
                    (amazonReservation.KeyPairSelection.Equals(Enum.GetName(typeof(KeyPairSelection), KeyPairSelection.SpecificKeyPair)) && amazonReservation.KeyPair == null))
                {
                    // Only cloud-type reservations were loaded, so a match missing from that list
                    // is logged and skipped.
                    var reservation = hostReservations.Where(hr => hr.HostReservationID == amazonReservation.HostReservationId).FirstOrDefault();
                    if (reservation == null)
                    {
                        Logs.WriteDebug(String.Format(CultureInfo.InvariantCulture, AmazonStrings.AmazonReservationWithoutHostReservation, amazonReservation.Id));
                    }
                    else if (reservation.Enabled.Value)
                    {
                        reservation.Enabled = false;
                        managementDataContext.UpdateObject(reservation);
                    }
                }
            }

            foreach (AmazonVirtualMachineTemplate amazonTemplate in model.AmazonVirtualMachineTemplates.Expand(avmt => avmt.Image))
            {
                if (amazonTemplate.Image == null)
                {
                    var template = vmTemplates.Where(vmt => vmt.VirtualMachineTemplateID == amazonTemplate.VirtualMachineTemplateId).FirstOrDefault();
                    if (template == null)
                    {
                        Logs.WriteDebug(String.Format(CultureInfo.InvariantCulture, AmazonStrings.AmazonBlueprintWithoutAmazonVirtualMachineTemplate, amazonTemplate.Id));
                    }
                    else if (template.Enabled)
                    {
                        template.Enabled = false;
                        managementDataContext.UpdateObject(template);
                    }
                }
            }

            // All disable updates are committed in one save on the management context. The AWS
            // model context is only read here.
            managementDataContext.SaveChanges();
        }

        /// <summary>
        /// Find Instance with default Expand function
        /// </summary>
        /// <param name="context">The model context</param>
        /// <param name="instanceId">The instance id</param>
        /// <param name="accessKeyId">AmazonAccessKeyId</param>
        /// <param name="regionName">Amazon Region name</param>
        /// <returns>An instance of type Instance or null if "instanceId" is not found</returns>
        public static Instance GetInstance(this AmazonWSModelEntities context, string instanceId, string accessKeyId, string regionName)
        {
            // An instance matches through either its own zone or its subnet's zone, because it has
            // only one of the two.
            return context.Instances.Where(
                i => i.AmazonInstanceId == instanceId
                && ((i.AvailabilityZone.Region.Name == regionName && i.AvailabilityZone.Region.AccessKey.AmazonAccessKeyID == accessKeyId)
                || (i.Subnet.AvailabilityZone.Region.Name == regionName && i.Subnet.AvailabilityZone.Region.AccessKey.AmazonAccessKeyID == accessKeyId)))
                .FirstOrDefault();
        }

        /// <summary>
        /// Find Instance with Expand function
        /// </summary>
        /// <param name="context">The model context</param>
        /// <param name="expandFunc">Expand function</param>
        /// <param name="instanceId">The instance id</param>
        /// <param name="accessKeyId">AmazonAccessKeyId</param>
        /// <param name="regionName">Amazon Region name</param>
        /// <returns>An instance of type Instance or null if "instanceId" is not found</returns>
        public static Instance GetInstance(this AmazonWSModelEntities context, Expression<Func<Instance, object>> expandFunc, string instanceId, string accessKeyId, string regionName)
        {
            return context.Instances.Expand(expandFunc).Where(
                i => i.AmazonInstanceId == instanceId
                && ((i.AvailabilityZone.Region.Name == regionName && i.AvailabilityZone.Region.AccessKey.AmazonAccessKeyID == accessKeyId)
                || (i.Subnet.AvailabilityZone.Region.Name == regionName && i.Subnet.AvailabilityZone.Region.AccessKey.AmazonAccessKeyID == accessKeyId)))
                .FirstOrDefault();
        }

        /// <summary>
        /// Validate that parameters are not null
        /// </summary>
        /// <param name="methodName">The method name</param>
        /// <param name="parameters">The parameters to validate</param>
        /// <returns>True if none of the parameters are null, otherwise false</returns>
        public static bool ValidateParametersNotNull(string methodName, params object[] parameters)
        {
            // A null params array only happens when a single explicit null array is passed, and it
            // counts as valid.
            if (parameters == null)
            {
                return true;
            }

            int index = 0;
            foreach (var parameter in parameters)
            {
                // Returns false on the first null without logging; index and methodName do not
                // affect the result.
                if (parameter == null)
                {
                    return false;
                }
                index++;
            }

            return true;
        }
    }
}
