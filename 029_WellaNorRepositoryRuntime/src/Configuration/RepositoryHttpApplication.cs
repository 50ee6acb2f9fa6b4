/*
 * Registers entity resources and initializes the repository runtime on application start, then
 * publishes the Cafe client factory to IxneTor.
 */
using System;
using System.Web;
using WellaNor.Repository.Runtime.Common;
using EvteTo.Cafe;
using EvteTo.SSOAuthentication;

namespace WellaNor.Repository.Runtime.Configuration
{
    public class RepositoryHttpApplication : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            WellaNor.Common.Entity.EntityResources.Register();

            WellaNor.Repository.Runtime.Common.RepositoryRuntime.Initialize();

            // This relies on RepositoryRuntime.Initialize having set Instance; if ClientFactory is
            // not a ComponentRegistryClientFactory, the "as" cast stores null.
            IxneTor.ComponentRegistryClientFactory = 
                CafeClientAbstractFactory.Instance.ClientFactory as ComponentRegistryClientFactory;
        }
    }
}
