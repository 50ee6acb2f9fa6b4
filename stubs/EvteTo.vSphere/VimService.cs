// Stand-in for the vendor's vSphere SOAP proxy class (EvteTo.vSphere.VimService). Each call goes
// to the in-memory server (VimInventory) registered under Url; with none there the call fails as
// an unreachable server does. A proxy is one session: Login opens it, Logout closes it.
using System;
using System.Globalization;
using System.Net;

namespace EvteTo.vSphere
{
    /// <summary>
    /// Each public method looks up the server for the current Url, checks this proxy's own login
    /// flag and then runs its work while holding the server's Sync lock. If no server is
    /// registered, the call fails with a WebException before the login check runs. Methods ending
    /// in _Task hand their work to RunTask along with a name and an entity, and return the
    /// reference that RunTask gives back. Specs and config objects are passed through
    /// VimInventory.Copy before the server uses them.
    /// </summary>
    public class VimService : IDisposable
    {
        /// <summary>
        /// The session lives in this flag, not in a cookie. CookieContainer and Timeout are stored
        /// but never read, whereas the real SOAP proxy sends its cookies and gives up on requests
        /// that run past Timeout.
        /// </summary>
        private bool loggedIn;

        public string Url { get; set; }

        public int Timeout { get; set; }

        public CookieContainer CookieContainer { get; set; }

        private VimInventory Server
        {
            get
            {
                var server = VimInventory.Find(Url);
                if (server == null)
                {
                    throw new WebException(string.Format(CultureInfo.InvariantCulture, "Unable to connect to the remote server {0}", Url), WebExceptionStatus.ConnectFailure);
                }
                return server;
            }
        }

        private T Call<T>(Func<VimInventory, T> call)
        {
            var server = Server;
            if (!loggedIn)
            {
                throw VimInventory.Fault(new MethodFault(), "The session is not authenticated.");
            }
            lock (server.Sync)
            {
                return call(server);
            }
        }

        private void Call(Action<VimInventory> call)
        {
            Call<object>(s =>
            {
                call(s);
                return null;
            });
        }

        private ManagedObjectReference Task(string name, ManagedObjectReference entity, Func<VimInventory, object> work)
        {
            return Call(s => s.RunTask(name, entity, () => work(s)));
        }

        public ServiceContent RetrieveServiceContent(ManagedObjectReference _this)
        {
            var server = Server;
            lock (server.Sync)
            {
                return VimInventory.Copy(server.Content);
            }
        }

        /// <summary>
        /// The locale argument is ignored here, while the real Login sets the session's locale from
        /// it.
        /// </summary>
        public UserSession Login(ManagedObjectReference _this, string userName, string password, string locale)
        {
            var server = Server;
            lock (server.Sync)
            {
                if (!server.CheckLogin(userName, password))
                {
                    throw VimInventory.Fault(new InvalidLogin(), "Cannot complete login due to an incorrect user name or password.");
                }
            }
            loggedIn = true;
            return new UserSession { key = Guid.NewGuid().ToString(), userName = userName, loginTime = DateTime.UtcNow };
        }

        public void Logout(ManagedObjectReference _this)
        {
            Call(s => { });
            loggedIn = false;
        }

        public DateTime CurrentTime(ManagedObjectReference _this)
        {
            return Call(s => DateTime.UtcNow);
        }

        public ObjectContent[] RetrieveProperties(ManagedObjectReference _this, PropertyFilterSpec[] specSet)
        {
            return Call(s => s.RetrieveProperties(specSet));
        }

        public ManagedObjectReference FindByInventoryPath(ManagedObjectReference _this, string inventoryPath)
        {
            return Call(s => s.FindByInventoryPath(inventoryPath));
        }

        public ManagedObjectReference FindByUuid(ManagedObjectReference _this, ManagedObjectReference datacenter, string uuid, bool vmSearch, bool instanceUuid, bool instanceUuidSpecified)
        {
            // The datacenter argument is ignored here, whereas the real call limits the search to
            // that datacenter.
            return Call(s => s.FindByUuid(uuid, vmSearch, instanceUuidSpecified && instanceUuid));
        }

        public ManagedObjectReference FindChild(ManagedObjectReference _this, ManagedObjectReference entity, string name)
        {
            return Call(s => s.FindChild(entity, name));
        }

        public ManagedObjectReference CreateFolder(ManagedObjectReference _this, string name)
        {
            return Call(s => s.CreateFolder(_this, name));
        }

        public ManagedObjectReference CreateVM_Task(ManagedObjectReference _this, VirtualMachineConfigSpec config, ManagedObjectReference pool, ManagedObjectReference host)
        {
            return Task("CreateVM_Task", _this, s => VimInventory.Copy(s.CreateVm(s.Get<FolderMo>(_this), s.Get<ResourcePoolMo>(pool), host == null ? null : s.Get<HostMo>(host), VimInventory.Copy(config)).Self));
        }

        public ManagedObjectReference CloneVM_Task(ManagedObjectReference _this, ManagedObjectReference folder, string name, VirtualMachineCloneSpec spec)
        {
            return Task("CloneVM_Task", _this, s => VimInventory.Copy(s.CloneVm(s.Get<VirtualMachineMo>(_this), s.Get<FolderMo>(folder), name, VimInventory.Copy(spec)).Self));
        }

        public ManagedObjectReference ReconfigVM_Task(ManagedObjectReference _this, VirtualMachineConfigSpec spec)
        {
            return Task("ReconfigVM_Task", _this, s =>
            {
                var vm = s.Get<VirtualMachineMo>(_this);
                string relative;
                var datastore = s.SplitDatastorePath(vm.config.files.vmPathName, out relative);
                var folder = relative.Contains("/") ? relative.Substring(0, relative.LastIndexOf('/')) : vm.name;
                s.ApplyConfigSpec(vm, VimInventory.Copy(spec), datastore, folder);
                return null;
            });
        }

        public ManagedObjectReference RelocateVM_Task(ManagedObjectReference _this, VirtualMachineRelocateSpec spec, VirtualMachineMovePriority priority, bool prioritySpecified)
        {
            // The priority argument is ignored.
            return Task("RelocateVM_Task", _this, s =>
            {
                s.RelocateVm(s.Get<VirtualMachineMo>(_this), VimInventory.Copy(spec));
                return null;
            });
        }

        public ManagedObjectReference PowerOnVM_Task(ManagedObjectReference _this, ManagedObjectReference host)
        {
            return Task("PowerOnVM_Task", _this, s =>
            {
                s.PowerOn(s.Get<VirtualMachineMo>(_this), host == null ? null : s.Get<HostMo>(host));
                return null;
            });
        }

        public ManagedObjectReference PowerOffVM_Task(ManagedObjectReference _this)
        {
            return Task("PowerOffVM_Task", _this, s =>
            {
                s.PowerOff(s.Get<VirtualMachineMo>(_this));
                return null;
            });
        }

        public ManagedObjectReference SuspendVM_Task(ManagedObjectReference _this)
        {
            return Task("SuspendVM_Task", _this, s =>
            {
                var vm = s.Get<VirtualMachineMo>(_this);
                s.RequirePoweredOn(vm);
                vm.runtime.powerState = VirtualMachinePowerState.suspended;
                return null;
            });
        }

        public ManagedObjectReference ResetVM_Task(ManagedObjectReference _this)
        {
            return Task("ResetVM_Task", _this, s =>
            {
                var vm = s.Get<VirtualMachineMo>(_this);
                s.RequirePoweredOn(vm);
                vm.runtime.bootTime = DateTime.UtcNow;
                return null;
            });
        }

        /// <summary>
        /// RebootGuest here only sets a new boot time once tools are running.
        /// </summary>
        public void RebootGuest(ManagedObjectReference _this)
        {
            Call(s =>
            {
                var vm = s.Get<VirtualMachineMo>(_this);
                s.RequireToolsRunning(vm);
                vm.runtime.bootTime = DateTime.UtcNow;
            });
        }

        /// <summary>
        /// The machine is powered off before this call returns, whereas the real ShutdownGuest only
        /// asks the guest to shut down and returns at once.
        /// </summary>
        public void ShutdownGuest(ManagedObjectReference _this)
        {
            Call(s =>
            {
                var vm = s.Get<VirtualMachineMo>(_this);
                s.RequireToolsRunning(vm);
                s.PowerOff(vm);
            });
        }

        public ManagedObjectReference Destroy_Task(ManagedObjectReference _this)
        {
            return Task("Destroy_Task", _this, s =>
            {
                s.DestroyVm(s.Get<VirtualMachineMo>(_this));
                return null;
            });
        }

        public ManagedObjectReference Rename_Task(ManagedObjectReference _this, string newName)
        {
            return Task("Rename_Task", _this, s =>
            {
                s.RenameEntity(s.Get<EntityMo>(_this), newName);
                return null;
            });
        }

        public ManagedObjectReference MoveIntoFolder_Task(ManagedObjectReference _this, ManagedObjectReference[] list)
        {
            return Task("MoveIntoFolder_Task", _this, s =>
            {
                s.MoveIntoFolder(s.Get<FolderMo>(_this), list);
                return null;
            });
        }

        public ManagedObjectReference CustomizeVM_Task(ManagedObjectReference _this, CustomizationSpec spec)
        {
            return Task("CustomizeVM_Task", _this, s =>
            {
                s.CustomizeVm(s.Get<VirtualMachineMo>(_this), spec);
                return null;
            });
        }

        public CustomizationSpecItem GetCustomizationSpec(ManagedObjectReference _this, string name)
        {
            return Call(s => s.GetCustomizationSpec(name));
        }

        public Event[] QueryEvents(ManagedObjectReference _this, EventFilterSpec filter)
        {
            return Call(s => s.QueryEvents(filter));
        }

        public CustomFieldDef AddCustomFieldDef(ManagedObjectReference _this, string name, string moType, object fieldDefPolicy, object fieldPolicy)
        {
            return Call(s => s.AddCustomFieldDef(name, moType));
        }

        public void setCustomValue(ManagedObjectReference _this, string key, string value)
        {
            Call(s => s.SetCustomValue(_this, key, value));
        }

        public ConfigTarget QueryConfigTarget(ManagedObjectReference _this, ManagedObjectReference host)
        {
            return Call(s => s.QueryConfigTarget(_this, host));
        }

        public VirtualMachineConfigOption QueryConfigOption(ManagedObjectReference _this, string key, ManagedObjectReference host)
        {
            // The key and host arguments are ignored, so the same option comes back whatever
            // descriptor or host the caller names.
            return Call(s => s.QueryConfigOption(_this));
        }

        public ManagedObjectReference SearchDatastore_Task(ManagedObjectReference _this, string datastorePath, HostDatastoreBrowserSearchSpec searchSpec)
        {
            return Task("SearchDatastore_Task", _this, s => s.SearchDatastore(_this, datastorePath, searchSpec));
        }

        public ManagedObjectReference SearchDatastoreSubFolders_Task(ManagedObjectReference _this, string datastorePath, HostDatastoreBrowserSearchSpec searchSpec)
        {
            return Task("SearchDatastoreSubFolders_Task", _this, s => s.SearchDatastoreSubFolders(_this, datastorePath, searchSpec));
        }

        public void MakeDirectory(ManagedObjectReference _this, string name, ManagedObjectReference datacenter, bool createParentDirectories, bool createParentDirectoriesSpecified)
        {
            Call(s => s.MakeDirectory(name, createParentDirectoriesSpecified && createParentDirectories));
        }

        public ManagedObjectReference DeleteDatastoreFile_Task(ManagedObjectReference _this, string name, ManagedObjectReference datacenter)
        {
            return Task("DeleteDatastoreFile_Task", _this, s =>
            {
                s.DeleteDatastorePath(name);
                return null;
            });
        }

        public ManagedObjectReference RegisterVM_Task(ManagedObjectReference _this, string path, string name, bool asTemplate, ManagedObjectReference pool, ManagedObjectReference host)
        {
            return Task("RegisterVM_Task", _this, s => s.RegisterVm(s.Get<FolderMo>(_this), path, name, asTemplate,
                pool == null ? null : s.Get<ResourcePoolMo>(pool), host == null ? null : s.Get<HostMo>(host)));
        }

        public void MountToolsInstaller(ManagedObjectReference _this)
        {
            Call(s =>
            {
                var vm = s.Get<VirtualMachineMo>(_this);
                s.RequirePoweredOn(vm);
                vm.ToolsInstallerMounted = true;
            });
        }

        public ManagedObjectReference UpgradeTools_Task(ManagedObjectReference _this, string installerOptions)
        {
            return Task("UpgradeTools_Task", _this, s =>
            {
                s.UpgradeTools(s.Get<VirtualMachineMo>(_this));
                return null;
            });
        }

        public StoragePlacementResult RecommendDatastores(ManagedObjectReference _this, StoragePlacementSpec storageSpec)
        {
            return Call(s => s.RecommendDatastores(storageSpec));
        }

        public ManagedObjectReference ApplyStorageDrsRecommendation_Task(ManagedObjectReference _this, string[] key)
        {
            return Task("ApplyStorageDrsRecommendation_Task", _this, s => s.ApplyStorageDrsRecommendation(key));
        }

        /// <summary>
        /// The modify flag is ignored, so the spec is handled the same way whether it should update
        /// or replace the pod settings. The task is recorded against pod, not _this.
        /// </summary>
        public ManagedObjectReference ConfigureStorageDrsForPod_Task(ManagedObjectReference _this, ManagedObjectReference pod, StorageDrsConfigSpec spec, bool modify)
        {
            return Task("ConfigureStorageDrsForPod_Task", pod, s =>
            {
                s.ConfigureStorageDrsForPod(pod, spec);
                return null;
            });
        }

        public PerfMetricId[] QueryAvailablePerfMetric(ManagedObjectReference _this, ManagedObjectReference entity, DateTime beginTime, bool beginTimeSpecified, DateTime endTime, bool endTimeSpecified, int intervalId, bool intervalIdSpecified)
        {
            return Call(s => s.QueryAvailablePerfMetric(entity, beginTimeSpecified ? beginTime : (DateTime?)null, endTimeSpecified ? endTime : (DateTime?)null, intervalIdSpecified ? intervalId : 300));
        }

        public PerfEntityMetricBase[] QueryPerf(ManagedObjectReference _this, PerfQuerySpec[] querySpec)
        {
            return Call(s => s.QueryPerf(querySpec));
        }

        public OvfCreateImportSpecResult CreateImportSpec(ManagedObjectReference _this, string ovfDescriptor, ManagedObjectReference resourcePool, ManagedObjectReference datastore, OvfCreateImportSpecParams cisp)
        {
            return Call(s => s.CreateImportSpec(ovfDescriptor, datastore, cisp));
        }

        public ManagedObjectReference ImportVApp(ManagedObjectReference _this, ImportSpec spec, ManagedObjectReference folder, ManagedObjectReference host)
        {
            return Call(s => s.ImportVApp(Url, _this, spec, folder, host));
        }

        public void HttpNfcLeaseProgress(ManagedObjectReference _this, int percent)
        {
            Call(s => s.LeaseProgress(_this, percent));
        }

        public void HttpNfcLeaseComplete(ManagedObjectReference _this)
        {
            Call(s => s.CompleteLease(_this, true, null));
        }

        public void HttpNfcLeaseAbort(ManagedObjectReference _this, LocalizedMethodFault fault)
        {
            Call(s => s.CompleteLease(_this, false, fault));
        }

        public void Dispose()
        {
            loggedIn = false;
        }
    }
}
