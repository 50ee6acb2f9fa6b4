/*
 * Removes a blueprint's network-side records across two data contexts: a management-model context
 * supplied by the caller and a VCNS-model context the helper creates itself. DeleteVcnsBlueprint
 * loads the VCNS blueprint with its network scope, profiles, load balancer pools and component
 * security data expanded. It then marks the edge, network profiles, load balancer parts and
 * security group links for deletion before marking the blueprint row itself. VCNS deletions stay
 * queued until SaveChanges is called. Nothing here saves the management context, so the caller
 * must commit the management deletions. The helper also reports whether a blueprint uses profile
 * type 1 networks, and lists or deletes reservation links for edges that are not distributed
 * routers.
 */
namespace EvteTo.Cafe.Client.Util
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.VCNSModel;

    using VCNSModelAddressGroupToReservation = WellaNor.VCNSModel.AddressGroupToReservation;

    internal class VcnsHelper
    {
        /// <summary>
        /// Owned by the caller; this class only marks management rows for deletion in it and never
        /// saves it.
        /// </summary>
        private readonly ManagementModelEntities managementContext;

        /// <summary>
        /// Created once per helper instance and committed only through SaveChanges.
        /// </summary>
        private readonly VCNSModelEntities vcnsContext;

        public VcnsHelper(ManagementModelEntities managementContext)
        {
            this.managementContext = managementContext;
            this.vcnsContext = ModelContextFactory.CreateModelContext<VCNSModelEntities>();
        }

        /// <summary>
        /// Does nothing when no VCNS blueprint is linked to the template ID, so it is harmless for
        /// blueprints without network settings.
        /// </summary>
        public void DeleteVcnsBlueprint(VirtualMachineTemplate blueprint)
        {
            var vcnsBlueprint = this.GetVcnsBlueprint(blueprint.VirtualMachineTemplateID);
            if (vcnsBlueprint == null)
            {
                return;
            }

            this.DeleteVcnsBlueprint(blueprint, vcnsBlueprint);
        }

        /// <summary>
        /// Commits only the VCNS deletions and link removals; management deletions made by
        /// DeleteEdge and DeleteNetworkProfiles must be saved on the caller's context.
        /// </summary>
        public void SaveChanges()
        {
            this.vcnsContext.SaveChanges();
        }

        /// <summary>
        /// Returns false when the blueprint is missing or has no VCNS profiles, and true as soon as
        /// one profile matches a static IPv4 profile with ProfileType 1.
        /// </summary>
        public bool VcnsBlueprintHasPrivateNetworks(Guid blueprintId)
        {
            var hasNetworks = false;
            var vcnsBlueprint = this.GetVcnsBlueprint(blueprintId);

            if (vcnsBlueprint != null)
            {
                foreach (var vcnsNetworkProfile in vcnsBlueprint.VCNSNetworkProfiles)
                {
                    var nps = this.managementContext.StaticIPv4NetworkProfiles.Where(
                        np =>
                            np.ID == vcnsNetworkProfile.NetworkProfileID &&
                            np.ProfileType == 1);
                    // The flag is overwritten on every pass, so the break is what keeps an earlier
                    // match from being replaced by a later miss.
                    hasNetworks = nps.Count() > 0;
                    if (hasNetworks)
                    {
                        break;
                    }
                }
            }

            return hasNetworks;
        }

        public List<VCNSModelAddressGroupToReservation> GetPLREdgeAddressGroupToReservations()
        {
            // Expanding VCNSHostReservation loads each link's reservation with the query; links on
            // edges whose EdgeType is distributedRouter are left out.
            var allAgtrs =
                this.vcnsContext.AddressGroupToReservations.Expand(agtr => agtr.VCNSHostReservation)
                    .Where(agtr => agtr.AddressGroup.NetworkInterface.Edge.EdgeType != "distributedRouter");

            return allAgtrs.ToList();
        }

        /// <summary>
        /// Only marks the link; it is removed when SaveChanges runs.
        /// </summary>
        public void DeleteAddressGroupToReservation(VCNSModelAddressGroupToReservation addressGroupToReservation)
        {
            this.vcnsContext.DeleteObject(addressGroupToReservation);
        }

        /// <summary>
        /// Picks the app service component whose VM template is the edge template recorded on the
        /// VCNS blueprint, skipping components without a VM template; null sends DeleteEdge to its
        /// legacy branch.
        /// </summary>
        private static AppServiceComponentTemplate GetEdgeComponent(
            VirtualMachineTemplate blueprint,
            VCNSAppServiceTemplate vcnsBlueprint)
        {
            return
                blueprint.AppServiceTemplate.AppServiceComponentTemplates.FirstOrDefault(
                    ct =>
                        ct.VirtualMachineTemplate != null &&
                        ct.VirtualMachineTemplate.VirtualMachineTemplateID == vcnsBlueprint.EdgeVirtualMachineTemplateId);
        }

        /// <summary>
        /// The expanded paths cover every navigation the delete methods enumerate, so they arrive
        /// with the blueprint; returns null when no row has this template ID.
        /// </summary>
        private VCNSAppServiceTemplate GetVcnsBlueprint(Guid blueprintId)
        {
            var vcnsBlueprint =
                this.vcnsContext.VCNSAppServiceTemplates.Expand(vbp => vbp.NetworkScope.Clusters)
                    .Expand(vbp => vbp.VCNSNetworkProfiles)
                    .Expand(vbp => vbp.LoadBalancer.Backendpools.First().VirtualIPs)
                    .Expand(vbp => vbp.LoadBalancer.Backendpools.First().ServicePorts.First().HealthCheck)
                    .Expand(vbp => vbp.VCNSAppServiceComponentTemplates.First().SecurityGroups)
                    .Expand(vbp => vbp.VCNSAppServiceComponentTemplates.First().SecurityPolicies)
                    .Expand(vbp => vbp.VCNSAppServiceComponentTemplates.First().SecurityTags)
                    .Expand(vbp => vbp.VCNSAppServiceComponentTemplates.First().Backendpool.First().VirtualIPs)
                    .Expand(vbp => vbp.VCNSAppServiceComponentTemplates.First().Backendpool.First().ServicePorts.First().HealthCheck)
                    .Where(vbp => vbp.VirtualMachineTemplateId == blueprintId)
                    .FirstOrDefault();

            return vcnsBlueprint;
        }

        /// <summary>
        /// Dependent records are handled first, while the blueprint's navigation collections are
        /// still there to enumerate, and the blueprint row is marked last.
        /// </summary>
        private void DeleteVcnsBlueprint(
            VirtualMachineTemplate blueprint,
            VCNSAppServiceTemplate vcnsBlueprint)
        {
            this.DeleteEdge(blueprint, vcnsBlueprint);
            this.DeleteNetworkProfiles(vcnsBlueprint.VCNSNetworkProfiles);
            this.DeleteLoadBalancer(vcnsBlueprint);
            this.DeleteSecurityGroups(vcnsBlueprint.VCNSAppServiceComponentTemplates);
            this.vcnsContext.DeleteObject(vcnsBlueprint);
        }

        private void DeleteEdge(
            VirtualMachineTemplate blueprint,
            VCNSAppServiceTemplate vcnsBlueprint)
        {
            var edgeComponentTemplate = GetEdgeComponent(blueprint, vcnsBlueprint);
            // With a matching component, both the component and its VM template are deleted from
            // the management context.
            if (edgeComponentTemplate != null)
            {
                this.managementContext.DeleteObject(edgeComponentTemplate);
                this.managementContext.DeleteObject(edgeComponentTemplate.VirtualMachineTemplate);
            }
            else
            {
                // legacy edge blueprint gets deleted along with the component vm blueprint
                var edgeTemplate =
                    this.managementContext.VirtualMachineTemplates.Where(
                        vmt => vmt.VirtualMachineTemplateID == vcnsBlueprint.EdgeVirtualMachineTemplateId)
                        .FirstOrDefault();
                if (edgeTemplate != null)
                {
                    this.managementContext.DeleteObject(edgeTemplate);
                }
            }
        }

        /// <summary>
        /// The management static IPv4 profile is deleted only if one exists, but the VCNS profile
        /// is deleted in every case.
        /// </summary>
        private void DeleteNetworkProfiles(IEnumerable<VCNSNetworkProfile> vcnsProfiles)
        {
            foreach (var vcnsProfile in vcnsProfiles)
            {
                var profile =
                    this.managementContext.StaticIPv4NetworkProfiles.Where(p => p.ID == vcnsProfile.NetworkProfileID)
                        .FirstOrDefault();
                if (profile != null)
                {
                    this.managementContext.DeleteObject(profile);
                }

                this.vcnsContext.DeleteObject(vcnsProfile);
            }
        }

        private void DeleteLoadBalancer(VCNSAppServiceTemplate vcnsBlueprint)
        {
            if (vcnsBlueprint == null) return;

            // Pools directly under the load balancer are removed before the load balancer itself.
            if (vcnsBlueprint.LoadBalancer != null)
            {
                foreach (var backendPool in vcnsBlueprint.LoadBalancer.Backendpools)
                {
                    this.DeleteBackendPool(backendPool);
                }

                this.vcnsContext.DeleteObject(vcnsBlueprint.LoadBalancer);
            }

            // Component-level pools are removed separately, whether or not the blueprint has a
            // load balancer.
            if (vcnsBlueprint.VCNSAppServiceComponentTemplates != null)
            {
                foreach (var cbp in vcnsBlueprint.VCNSAppServiceComponentTemplates)
                {
                    if (cbp.Backendpool != null)
                    {
                        foreach (var backendPool in cbp.Backendpool)
                        {
                            this.DeleteBackendPool(backendPool);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Virtual IPs and service ports go first, then the pool they belong to.
        /// </summary>
        private void DeleteBackendPool(Backendpool backendPool)
        {
            foreach (var virtualIp in backendPool.VirtualIPs)
            {
                this.vcnsContext.DeleteObject(virtualIp);
            }

            foreach (var servicePort in backendPool.ServicePorts)
            {
                this.DeleteServicePort(servicePort);
            }

            this.vcnsContext.DeleteObject(backendPool);
        }

        private void DeleteServicePort(ServicePort servicePort)
        {
            // A port may have no health check; in that case only the port is deleted.
            if (servicePort.HealthCheck != null)
            {
                this.vcnsContext.DeleteObject(servicePort.HealthCheck);
            }

            this.vcnsContext.DeleteObject(servicePort);
        }

        private void DeleteSecurityGroups(IEnumerable<VCNSAppServiceComponentTemplate> vcnsComponentBlueprints)
        {
            foreach (var vcbp in vcnsComponentBlueprints)
            {
                this.DeleteSecurityGroups(vcbp);
            }
        }

        /// <summary>
        /// DeleteLink removes only the association between the component and each group; the
        /// security group records themselves are kept.
        /// </summary>
        private void DeleteSecurityGroups(VCNSAppServiceComponentTemplate vcnsComponentBlueprint)
        {
            foreach (var secGroup in vcnsComponentBlueprint.SecurityGroups)
            {
                this.vcnsContext.DeleteLink(vcnsComponentBlueprint, cm => cm.SecurityGroups, secGroup);
            }
        }
    }
}
