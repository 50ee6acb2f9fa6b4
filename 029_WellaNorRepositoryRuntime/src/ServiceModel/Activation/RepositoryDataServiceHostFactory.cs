using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Services.Common;
using System.Globalization;
using System.Linq;
using System.Data.Objects;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Data.Services;
using WellaNor.Common.Entity;
using WellaNor.Common.Tracking;
using WellaNor.Repository.Runtime.Common;
using WellaNor.Repository.Runtime.CoreModel;
using WellaNor.Repository.Runtime.RepositoryModel;
using WellaNor.Repository.Runtime.SecurityModel;
using WellaNor.Repository.Runtime.ServiceModel.Data;
using WellaNor.Repository.Runtime.TrackingModel;

namespace WellaNor.Repository.Runtime.ServiceModel.Activation
{
    /// <summary>
    /// Activation factory for model data services. The constructor string names a cached model.
    /// Each call compiles a service type for that model and hosts it with one web endpoint per base
    /// address.
    /// </summary>
    internal class RepositoryDataServiceHostFactory : DataServiceHostFactory
    {
        //
        // Public members
        //

        // ReSharper disable InconsistentNaming
        public const string ServiceClassName = "{0}DataService";
        // ReSharper restore InconsistentNaming

        //
        // Public methods
        //

        /// <summary>
        /// Gets the model and creates the service type from the model template. The service type's
        /// default constructor will then initialize itself from the model. Then return a ServiceHost
        /// to host and expose the service.
        /// </summary>
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            // Base addresses drive endpoint creation below, so null is rejected here. An empty
            // array is allowed and gives a host with no endpoints, because the configured ones are
            // cleared.
            if (baseAddresses == null)
            {
                throw new ArgumentNullException("baseAddresses");
            }

            // The constructor string is the cache key. A missing model fails activation with
            // ModelNotFound instead of hosting an empty service.
            Model model = RepositoryRuntime.GetCachedModel(constructorString);

            if (model == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RuntimeStrings.ModelNotFound, constructorString));
            }

            // Generate the service type.
            Type serviceType = GenerateServiceType(model);

            // This is logged only after compilation succeeded, because compile errors throw before
            // this line.
            Logs.WriteInfoFormatted(RuntimeStrings.ModelServiceInitialized, model.Name);

            // Get a contract description for the service type
            ContractDescription contractDescription = ContractDescription.GetContract(serviceType);

            // Create a ServiceHost to host and expose the service
            ServiceHost serviceHost = base.CreateServiceHost(serviceType, baseAddresses);

            // Since we don't want our service to have any svc endpoint configured on the IIS metabase,
            // clear the those endpoints. Otherwise ServiceHost.Open will throw an exception saying
            // the service has two endpoints with the same path.
            // Once client sends a request to the paths specified in baseAddresses, our service
            // handles the request for us with the dynamically generated endpoints.
            serviceHost.Description.Endpoints.Clear();

            // Create an endpoint for each baseAddress
            foreach (Uri uri in baseAddresses)
            {
                // HTTPS gets Transport security. Any other scheme gets TransportCredentialOnly,
                // which authenticates the caller without encrypting the channel. Credentials are
                // inherited from the host, so the hosting environment's authentication settings
                // decide what clients must present.
                WebHttpSecurityMode mode = uri.Scheme == Uri.UriSchemeHttps ? WebHttpSecurityMode.Transport : WebHttpSecurityMode.TransportCredentialOnly;

                // Create endpoint for consumers such as Microsoft Excel.
                WebHttpEndpoint webHttpEndpoint = new WebHttpEndpoint(contractDescription, new EndpointAddress(uri))
                                                  {
                                                      Name = model.Name,
                                                      Binding = new WebHttpBinding(mode)
                                                                {
                                                                    MaxBufferSize = 15728640,
                                                                    MaxReceivedMessageSize = 15728640,
                                                                    TransferMode = TransferMode.Buffered,
                                                                    Security = new WebHttpSecurity()
                                                                               {
                                                                                   Mode = mode,
                                                                                   Transport = new HttpTransportSecurity()
                                                                                               {
                                                                                                   ClientCredentialType = HttpClientCredentialType.InheritedFromHost
                                                                                               }
                                                                               }
                                                                },
                                                      ListenUri = uri,
                                                      Behaviors = { new CacheEndpointBehavior() }
                                                  };
                // Both buffer limits are 15728640 bytes (15 × 1024 × 1024), so the binding rejects
                // any message over 15 MiB. Each endpoint also carries CacheEndpointBehavior and is
                // named after the model.
                serviceHost.AddServiceEndpoint(webHttpEndpoint);
            }

            // The host is returned unopened, and the hosting environment opens it.
            return serviceHost;
        }

        //
        // Private methods
        //

        /// <summary>
        /// Generates the service type based on the underlying context
        /// </summary>
        private static Type GenerateServiceType(Model model)
        {
            // Bare file names are left for the compiler to resolve. The Location entries are full
            // paths so the generated source can reach the built-in contexts and data service
            // types. Assemblies loaded for custom models are appended below, and the list is read
            // only when compiling.
            List<string> referencedAssemblies = new List<string>
                                                {
                                                    "mscorlib.dll",
                                                    "System.dll",
                                                    "System.Core.dll",
                                                    "System.Net.dll",
                                                    "System.Web.dll",
                                                    "System.Data.dll",
                                                    "System.Data.Entity.dll",
                                                    "System.ServiceModel.dll",
                                                    "System.ServiceModel.Web.dll",
                                                    "System.Configuration.dll",
                                                    "System.Transactions.dll",
                                                    typeof(DbContext).Assembly.Location,
                                                    typeof(RepositoryModelEntities).Assembly.Location,
                                                    typeof(Application).Assembly.Location,
                                                    typeof(IEncryptable).Assembly.Location,
                                                    typeof(DataServiceConfiguration).Assembly.Location,
                                                    typeof(DataServiceProtocolVersion).Assembly.Location,
                                                };

            // Every branch below either assigns this or throws, so it is never null at
            // TransformText.
            DataServiceTemplate transformation = null;
            // This stays false for the four built-in contexts. Only a context loaded from the
            // model's own assemblies is served read-only.
            bool readOnly = false;

            // if it's one of our entities.
            if (model.ClrType.TypeName == typeof(RepositoryModelEntities).AssemblyQualifiedName)
            {
                // Built-in contexts are matched by exact assembly-qualified name. A TypeName that
                // differs in version or key token falls through to the assembly-loading branch.
                transformation = new DataServiceTemplate(model,
                                                         typeof(RepositoryModelEntities),
                                                         typeof(RepositoryModelEntities),
                                                         readOnly);
            }
            else if (model.ClrType.TypeName == typeof(SecurityModelContext).AssemblyQualifiedName)
            {
                transformation = new DataServiceTemplate(model,
                                                         typeof(SecurityModelContext),
                                                         typeof(SecurityModelContext),
                                                         readOnly);
            }
            else if (model.ClrType.TypeName == typeof(TrackingModelEntities).AssemblyQualifiedName)
            {
                transformation = new DataServiceTemplate(model,
                                                         typeof(TrackingModelEntities),
                                                         typeof(TrackingModelEntities),
                                                         readOnly);
            }
            else if (model.ClrType.TypeName == typeof(CoreModelEntities).AssemblyQualifiedName)
            {
                transformation = new DataServiceTemplate(model,
                                                         typeof(CoreModelEntities),
                                                         typeof(CoreModelEntities),
                                                         readOnly);
            }
            else
            {
                // Cache and load the context's assembly and its referenced assemblies from the database.
                var assemblies = AssemblyHelpers.CacheAndLoadAssemblyFiles(model);

                // For every assembly that was loaded that is a referenced assembly, add to the list.
                // Note that referencedAssemblies should be added to at the end of this method with
                // all referenced assemblies before the call to ServiceHostFactoryHelpers.CompileServiceType
                assemblies.ToList().ForEach(a => referencedAssemblies.Add(a.Location));

                // Get the type that this model represents from the assembly that exports it
                Type contextType = (from a in assemblies
                                    where a.GetExportedTypes().Count(t => t.AssemblyQualifiedName == model.ClrType.TypeName) > 0
                                    select a.GetExportedTypes().FirstOrDefault(t => t.AssemblyQualifiedName == model.ClrType.TypeName)).FirstOrDefault();

                // This is null when no loaded assembly exports a type with exactly this
                // assembly-qualified name. If several do, the first assembly in load order wins.
                if (contextType == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RuntimeStrings.ContextTypeNotFound, model.ClrType.TypeName));
                }

                readOnly = true;

                // An ObjectContext type is passed as both type arguments. Any other context type
                // is paired with ObjectContext as the second argument.
                if (typeof(ObjectContext).IsAssignableFrom(contextType))
                {
                    transformation = new DataServiceTemplate(model,
                                                             contextType,
                                                             contextType,
                                                             readOnly);
                } 
                else
                {
                    transformation = new DataServiceTemplate(model,
                                                             contextType,
                                                             typeof(ObjectContext),
                                                             readOnly);
                }
            }

            // Add all of the referenced assemblies before compiling.
            string serviceTypeName = string.Format(CultureInfo.InvariantCulture, ServiceClassName, model.Name);
            // The name is ServiceClassName filled with the model name, e.g. model "Orders" gives
            // "OrdersDataService". CompileServiceType matches this simple name, so the template
            // must emit a class with exactly that name or the result is null.
            return ServiceHostFactoryHelpers.CompileServiceType(serviceTypeName, 
                                                                referencedAssemblies.ToArray(), 
                                                                transformation.TransformText());
        }

    }
}
