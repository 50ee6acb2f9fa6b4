namespace WellaNor.UcsModel
{
    using System;
    using System.Data.Services.Client;
    using System.Linq;

    /// <summary>
    /// Manual additions to the UcsModelEntities class.
    /// </summary>
    public static class UcsModelEntitiesExtensions
    {
        /// <summary>
        /// Deletes a tenant and all of its children
        /// </summary>
        /// <param name="dataContext">The ucs model data context to operate against.</param>
        /// <param name="tenant">Existing Tenant that you want to delete, this tenant and all of its children will be deleted.</param>
        public static void DeleteTenant(this UcsModelEntities dataContext, Tenant tenant)
        {
            // Load the tenant's children if they were not already loaded.
            if (tenant.Children.Count() == 0)
            {
                // An empty collection counts as not loaded, so a tenant with no children is still
                // queried once.
                dataContext.LoadProperty(tenant, t => t.Children);
            }

            // Recursively delete the children.
            foreach (var child in tenant.Children)
            {
                // Recursion depth follows the tenant hierarchy, which runs from
                // TenantLevel.RootLevel to Level5.
                DeleteTenant(dataContext, child);
            }

            // Finally delete the tenant itself.            
            dataContext.DeleteObject(tenant);
            // Saving at each level means children are deleted on the service before their parent,
            // because each recursive call saves before control returns here. Every tenant in the
            // tree costs one round trip.
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Deletes a pool and updates any bound properties.
        /// </summary>
        /// <param name="dataContext">The ucs model data context to operate against.</param>
        /// <param name="pool">Existing pool that you want to delete.</param>
        public static void DeletePool(this UcsModelEntities dataContext, Pool pool)
        {
            // Load the pool's PhysicalMachines if not already loaded.
            if (pool.PhysicalMachines.Count() == 0)
            {
                dataContext.LoadProperty(pool, p => p.PhysicalMachines);
            }

            // Delete all of the links between PhysicalMachines and the pool.
            foreach (var physicalMachine in pool.PhysicalMachines)
            {
                // Links are removed before the pool is deleted so that no link still points at a
                // deleted entity. Nothing here is saved; the caller must call SaveChanges.
                dataContext.DeleteLink(pool, p => p.PhysicalMachines, physicalMachine);
            }

            // Finally delete the pool itself.
            dataContext.DeleteObject(pool);
        }

        /// <summary>
        /// Deletes a ServiceProfile and cleans up any left over dangling properties.
        /// </summary>
        /// <param name="dataContext">The ucs model data context to operate against.</param>
        /// <param name="profile">Existing profile that you want to delete.</param>
        public static void DeleteServiceProfile(this UcsModelEntities dataContext, ServiceProfile profile)
        {
            // Load the servie profile's vitual machine.
            if (profile.VirtualMachine == null)
            {
                dataContext.LoadProperty(profile, p => p.VirtualMachine);
            }

            // Load the the virtual machine's associated properties.
            if (profile.VirtualMachine.VirtualMachineProperties.Count() == 0)
            {
                // An empty property list triggers a reload, the same as for tenant children.
                dataContext.LoadProperty(profile.VirtualMachine, v => v.VirtualMachineProperties);
            }

            // Delete the dangling Service Profile DN property.
            var dnProp = profile.VirtualMachine.VirtualMachineProperties.Where(p => p.PropertyName == UcsModelConstants.CiscoServiceProfileDn).FirstOrDefault();
            // A missing DN property is not an error; the profile is deleted either way.
            if (dnProp != null)
            {
                dataContext.DeleteObject(dnProp);
            }

            // The name is cleared and the object updated rather than deleted, so the virtual
            // machine outlives its profile. This takes effect only when the caller saves.
            profile.VirtualMachine.VirtualMachineName = string.Empty;
            dataContext.UpdateObject(profile.VirtualMachine);
            
            // Finally delete the Service Profile
            dataContext.DeleteObject(profile);
        }

        /// <summary>
        /// Creates a Tenant on a Physical Controller. If the Controller's root Tenant doesn't currently
        /// exist, it will be created.
        /// </summary>
        /// <param name="dataContext">The ucs model data context to operate against</param>
        /// <param name="tenant">The new Tenant</param>
        /// <param name="controller">The Physical Controller</param>
        public static void CreateTenant(this UcsModelEntities dataContext, Tenant tenant, PhysicalController controller)
        {
            // Grab all of the tenants for the controller
            var tenants = dataContext.Tenants.Where(t => t.PhysicalController.PhysicalControllerID == controller.PhysicalControllerID).ToList();

            // Check to see if the controller's root tenant exists
            if (tenants.Where(t => t.Dn == UcsModelConstants.RootTenantDN).Count() == 0)
            {
                // Root doesn't exist, so create it.
                var rootTenant = new Tenant
                {
                    Dn = UcsModelConstants.RootTenantDN,
                    Name = UcsModelConstants.RootTenantName,
                    PhysicalController = controller,
                    Description = string.Empty,
                    Level = TenantLevel.RootLevel
                };

                dataContext.AddToTenants(rootTenant);
                dataContext.SetLink(rootTenant, t => t.PhysicalController, controller);
                // The root is saved right away, so it exists on the service before the new tenant
                // is linked beneath it.
                dataContext.SaveChanges();

                // Add the root tenant to the list
                tenants.Add(rootTenant);
            }

            // Insert the new Tenant
            dataContext.AddToTenants(tenant);
            // Setting the property updates the local object graph, while SetLink records the
            // relationship for the service. Both are needed.
            tenant.PhysicalController = controller;
            dataContext.SetLink(tenant, t => t.PhysicalController, controller);

            // Establish the Parent Tenant
            var parent = tenants.Where(t => t.Dn == tenant.Dn.Substring(0, tenant.Dn.LastIndexOf("/", StringComparison.OrdinalIgnoreCase))).FirstOrDefault();
            // The parent DN is everything before the last "/", so "org-root/org-WellaNor" gives
            // "org-root". A DN without "/" makes Substring throw. If no matching tenant is found,
            // the parent is null. Nothing is saved here.
            tenant.Parent = parent;
            dataContext.SetLink(tenant, t => t.Parent, parent);
        }
    }
}
