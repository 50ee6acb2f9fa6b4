using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace WellaNor.Vrm.Agent.Xen
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode, CompilerGenerated]
    internal class Resource
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("WellaNor.Vrm.Agent.Xen.Resource", typeof(Resource).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string CreateSupportsMaximumFourDisks
        {
            get
            {
                return ResourceManager.GetString("CreateSupportsMaximumFourDisks", resourceCulture);
            }
        }

        internal static string FailedToConnect
        {
            get
            {
                return ResourceManager.GetString("FailedToConnect", resourceCulture);
            }
        }

        internal static string MachineAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("MachineAlreadyExists", resourceCulture);
            }
        }

        internal static string MachinesDoesNotExistTemplate
        {
            get
            {
                return ResourceManager.GetString("MachinesDoesNotExistTemplate", resourceCulture);
            }
        }

        internal static string NetworkNameDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("NetworkNameDoesNotExist", resourceCulture);
            }
        }

        internal static string NoMasterHostInPool
        {
            get
            {
                return ResourceManager.GetString("NoMasterHostInPool", resourceCulture);
            }
        }

        internal static string PowerOnUnknownPowerStateTemplate
        {
            get
            {
                return ResourceManager.GetString("PowerOnUnknownPowerStateTemplate", resourceCulture);
            }
        }

        internal static string RebootFailedTemplate
        {
            get
            {
                return ResourceManager.GetString("RebootFailedTemplate", resourceCulture);
            }
        }

        internal static string ShutdownFailedTemplate
        {
            get
            {
                return ResourceManager.GetString("ShutdownFailedTemplate", resourceCulture);
            }
        }

        internal static string StoragePoolNameDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("StoragePoolNameDoesNotExist", resourceCulture);
            }
        }

        internal static string XenUriTemplate
        {
            get
            {
                return ResourceManager.GetString("XenUriTemplate", resourceCulture);
            }
        }

        internal Resource()
        {
        }
    }
}
