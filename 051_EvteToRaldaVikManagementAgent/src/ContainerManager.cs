/*
 * Builds one Unity container in the static constructor, on first use of ContainerManager, and
 * exposes it for resolving the agent's services. ManagementAgent and the configuration wrapper are
 * registered as one instance per container. The other mappings use Unity's default lifetime and
 * give a new object on each resolve.
 */
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using EvteTo.Cafe;

namespace EvteTo.RaldaVik.Management.Agent
{
    public static class ContainerManager
    {
        static ContainerManager()
        {
            Container = BuildUnityContainer();
        }
       
        public static IUnityContainer Container { get; private set; }
       
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            Justification = "Instances referenced by a static object")]
        private static IUnityContainer BuildUnityContainer()
        {
            UnityContainer container = new UnityContainer();
            container.RegisterType<ManagementAgent>(new ContainerControlledLifetimeManager());
            container.RegisterType<IConfigurationManagerWrapper, ConfigurationManagerWrapper>(new ContainerControlledLifetimeManager());
            container.RegisterType<IApplicationSettingsService, ApplicationSettingsService>();
            // The injection constructor selects the client constructor that takes a Uri, a
            // security context and a certificate predicate, and the container resolves those
            // arguments.
            container.RegisterType<IManagementEndpointClient,ManagementEndpointClient>( 
                new InjectionConstructor(typeof(System.Uri), typeof(ManagementEndpointSecurityContext), typeof(TrustedCertificatePredicate)));
            container.RegisterType<IManagementEndpointClientFactory, ManagementEndpointClientFactory>();
            container.RegisterType<IManagementEndpointService, ManagementEndpointService>();
            container.RegisterType<ICommandFrameworkService, CommandFrameworkService>();
            container.RegisterType<ILoggingService, LoggingService>();
            return container;
        }
    }
}
