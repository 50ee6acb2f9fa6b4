/*
 * Implements the MVC dependency resolver on top of Unity. A core container holds the core
 * extension plus any configured custom extensions. Each configured custom view gets its own
 * container, which places that view's extension between the core and custom extensions. Every
 * resolution reads the current user's view through IUserPreferencesService from the core
 * container, then resolves from that view's container or falls back to the core container.
 * IProfileService always bypasses that lookup, and disposing the resolver releases the core
 * container and every view container.
 */
using System;
using System.Collections.Generic;
using System.Web;
using WellaNor.Web.Common.Utilities;
using Unity;
using Unity.Extension;
using Unity.Lifetime;
using System.Web.Mvc;
using WellaNor.Web.Common.Configuration;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.SelfService.Unity {
    public class CustomUnityDependencyResolver : IDependencyResolver, IDisposable {
        /// <summary>
        /// Holds the base registrations and also supplies IUserPreferencesService. It is the
        /// fallback whenever the user's view has no container of its own.
        /// </summary>
        IUnityContainer coreContainer;
        /// <summary>
        /// Keyed by configured view name. A view gets an entry only when its extension type name is
        /// non-empty and creates a UnityContainerExtension.
        /// </summary>
        IDictionary<string, IUnityContainer> customViewContainers;

        public CustomUnityDependencyResolver() {
            CoreUnityContainerExtension coreExtension = new CoreUnityContainerExtension();
            IEnumerable<UnityContainerExtension> customExtensions = GetCustomExtensions();

            // The same coreExtension and customExtensions instances are later added again to each
            // view container, so both kinds of container share those extension objects.
            BuildMainContainer(coreExtension, customExtensions);

            //startup configuration / build custom view containers
            customViewContainers = new Dictionary<string, IUnityContainer>();
            IEnumerable<AvailableCustomizationElement> views = AppSettings.AvailableCustomViews;
            foreach(AvailableCustomizationElement el in views) {
                // Dictionary.Add throws on a duplicate view name in configuration, which makes
                // construction of the resolver fail.
                BuildCustomViewContainer(el.Name, el.ViewExtension, coreExtension, customExtensions);
            }
        }

        public object GetService(Type serviceType) {
            //used to avoid unnecessary loading of user preferences (keeps login much faster depending on audit DB's speed)
            if(serviceType == typeof(IProfileService)) {
                // Resolving straight from the core container skips GetViewContainer, so no user
                // preferences lookup happens here.
                return coreContainer.Resolve<IProfileService>();
            }

            IUnityContainer viewContainer = GetViewContainer();
            // Returning null for a type the view container does not have registered lets MVC fall
            // back to its own default way of creating instances.
            if(viewContainer == null || !viewContainer.IsRegistered(serviceType))
                return null;
            else
                return viewContainer.Resolve(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType) {
            //used to avoid unnecessary loading of user preferences (keeps login much faster depending on audit DB's speed)
            if(serviceType == typeof(IProfileService)) {
                return coreContainer.ResolveAll<IProfileService>();
            }

            IUnityContainer viewContainer = GetViewContainer();
            return viewContainer != null ? viewContainer.ResolveAll(serviceType) : null;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The containers are disposed whatever the value of disposing, the core container first
        /// and then each view container.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(coreContainer != null)
                coreContainer.Dispose();

            if(customViewContainers != null) {
                foreach(IUnityContainer val in customViewContainers.Values) {
                    val.Dispose();
                }
            }
        }

        private static IEnumerable<UnityContainerExtension> GetCustomExtensions() {
            List<UnityContainerExtension> custExtensions = new List<UnityContainerExtension>();
            IEnumerable<string> customExtensions = AppSettings.CustomExtensions;
            if(customExtensions != null) {
                foreach(string typeName in customExtensions) {
                    // With throwOnError set to true, an unknown type name throws here, so a bad
                    // CustomExtensions entry stops the resolver from being constructed.
                    Type type = Type.GetType(typeName, true);    
                    if(type != null) {
                        custExtensions.Add(Activator.CreateInstance(type) as UnityContainerExtension);
                    }
                }
            }
            return custExtensions;
        }

        private void BuildMainContainer(UnityContainerExtension coreExtension, IEnumerable<UnityContainerExtension> customExtensions) {
            coreContainer = new UnityContainer();

            //add base definitions
            coreContainer.AddExtension(coreExtension);

            //add any custom definitions
            if(customExtensions != null) {
                foreach(UnityContainerExtension ext in customExtensions) {
                    // The custom extensions are added after the core extension, in configuration
                    // order. In Unity a later registration for the same type replaces an earlier
                    // one.
                    coreContainer.AddExtension(ext);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void BuildCustomViewContainer(string view, string viewExtensionTypeName, UnityContainerExtension coreExtension, IEnumerable<UnityContainerExtension> customExtensions) {
            // When the extension type name is empty, no container is built and users of this view
            // resolve from the core container.
            if(!String.IsNullOrEmpty(viewExtensionTypeName)) {
                Type type = Type.GetType(viewExtensionTypeName, true);
                UnityContainerExtension viewExtension = null;
                if(type != null) {
                    viewExtension = Activator.CreateInstance(type) as UnityContainerExtension;
                }
                if(viewExtension != null) {
                    // Precedence follows the order the extensions are added: custom registrations
                    // override the view's, and the view's override the core ones.
                    IUnityContainer viewContainer = new UnityContainer();
                    //add base definitions
                    viewContainer.AddExtension(coreExtension);

                    //add view extension
                    viewContainer.AddExtension(viewExtension);

                    //add any custom definitions (they may have already been added to the core container
                    //and may be overridden in the custom view container
                    if(customExtensions != null) {
                        foreach(UnityContainerExtension ext in customExtensions) {
                            viewContainer.AddExtension(ext);
                        }
                    }

                    customViewContainers.Add(view, viewContainer);
                }
            }
        }

        /// <summary>
        /// Obtains current components specific to user's view
        /// </summary>
        /// <returns></returns>
        private IUnityContainer GetViewContainer() {
            // Example: a user whose view is "X" but who has no entry in customViewContainers gets
            // coreContainer, just as a user with an empty view does.
            string view = GetCurrentView();

            if(!String.IsNullOrEmpty(view)) {
                IUnityContainer container = null;

                customViewContainers.TryGetValue(view, out container);
                if(container != null) {
                    //view-specific component
                    return container;
                }
            }

            //unspecified / base component
            return coreContainer;
        }

        /// <summary>
        /// Retrieves user preferences to find view to present to user
        /// </summary>
        /// <returns>view name</returns>
        private string GetCurrentView() {
            // Runs on every GetService and GetServices call except for IProfileService, so each of
            // those resolutions performs this preferences lookup.
            var profileService = coreContainer.Resolve<IUserPreferencesService>();
            return profileService == null ? null : profileService.View;
        }
    }
}
