using System;
using System.Web;
using System.Web.Compilation;

namespace WellaNor.Web.SelfService.Utilities {
    /// <summary>
    /// Global resources come from compiled assembly resources; local page resources still use
    /// ASP.NET's built-in ResX factory.
    /// </summary>
    public class AppResourceProviderFactory :ResourceProviderFactory {
        /// <summary>
        /// The built-in factory type is not public, so it is looked up by name through reflection.
        /// Mono's System.Web names its built-in factory DefaultResourceProviderFactory.
        /// </summary>
        private static readonly Type resXProviderType = typeof(ResourceProviderFactory).Assembly.GetType("System.Web.Compilation.ResXResourceProviderFactory")
            ?? typeof(ResourceProviderFactory).Assembly.GetType("System.Web.Compilation.DefaultResourceProviderFactory");
        private ResourceProviderFactory defaultFactory;

        public AppResourceProviderFactory() {
            defaultFactory = (ResourceProviderFactory)Activator.CreateInstance(resXProviderType);
        }

        public override IResourceProvider CreateGlobalResourceProvider(string classKey) {
            return new AppResourceProvider(classKey);
        }

        public override IResourceProvider CreateLocalResourceProvider(string virtualPath) {
            return defaultFactory.CreateLocalResourceProvider(virtualPath);
        }
    }
}
