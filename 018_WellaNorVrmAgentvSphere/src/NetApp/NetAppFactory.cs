/*
 * Builds NetApp service clients from a provisioning property bag. CreateServices must run before
 * Services holds anything. It reads an endpoint identity from the bag, parses it as a Guid, and
 * loads the matching management endpoint and its credential from the repository. It then adds one
 * NetAppServiceProvider built from the user name, the unscrambled password, the management URI and
 * the storage pool name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Utils;
using WellaNor.ManagementModel;
using WellaNor.Repository.Tracking;

namespace WellaNor.Vrm.Agent.vSphere.NetApp
{
  class NetAppFactory
  {
    private PropertyBagHelper propertyBag;
    private readonly List<INetAppService> services;

    public NetAppFactory(PropertyBagHelper propertyBag)
    {
      this.propertyBag = propertyBag;
      this.services = new List<INetAppService>();
    }

    public List<INetAppService> Services
    {
      get
      {
        return services;
      }
    }

    private string GetStoragePoolNameFromConnectionString(string key)
    {
      // For "a.b.c", start is 2 and length is 3 - 2 = 1, giving "b". A key with no dot gives start
      // 0 and length -1, so Substring throws ArgumentOutOfRangeException.
      int startPos = key.IndexOf(".") + 1;
      int length = key.LastIndexOf(".") - startPos;
      return key.Substring(startPos, length);
    }

    private void AddNetAppService(string storagePoolName, Guid identity)
    {
      var modelContext = Repository.ModelContextFactory.CreateModelContext<ManagementModelEntities>();
      var mgmtEndPoint = modelContext.ManagementEndpoints
        .Expand(x => x.Credential)
        .Where(x => x.ManagementEndpointID == identity)
        .FirstOrDefault();

      // A missing endpoint is only logged. No service is added and no exception is raised, so
      // Services can stay empty.
      if (null == mgmtEndPoint)
      {
        var error = string.Format(Resource.CannotFindManagementEndpointForStorageTemplate, storagePoolName, identity);
        Logs.WriteError(error);
      }
      else
      {
        INetAppService service = new NetAppServiceProvider(mgmtEndPoint.Credential.UserName, Repository.ScramblerHelpersClient.Unscramble(mgmtEndPoint.Credential.Password), mgmtEndPoint.ManagementUri, storagePoolName);
        Services.Add(service);
      }
    }

    public void CreateServices()
    {
      // Without the identity key the factory does nothing, and Services stays empty.
      if (!propertyBag.KeyExists("NetApp.ManagementEndpoint.Identity"))
      {
        return;
      }

      var connectionString = propertyBag.GetPropertyValue("NetApp.ManagementEndpoint.Identity");

      var storagePoolName = propertyBag.GetPropertyValue("VirtualMachine.Storage.Name");
      
      // new Guid throws FormatException if the stored identity is not in a Guid format.
      AddNetAppService(storagePoolName, new Guid(connectionString));
    }
  }
}
