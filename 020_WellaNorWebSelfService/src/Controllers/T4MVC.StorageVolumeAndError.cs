namespace WellaNor.Web.SelfService.Controllers
{
    public partial class StorageVolumeController
    {
        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        protected StorageVolumeController(T4MVC.Dummy d) { }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public StorageVolumeController Actions { get { return MVCCore.StorageVolume; } }
        [System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";
        [System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "StorageVolume";
        [System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "StorageVolume";

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public ActionNamesClass ActionNames { get { return s_actions; } }
        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public class ActionNamesClass
        {
            public readonly string EditMachineAmazonStorageVolumes = "EditMachineAmazonStorageVolumes";
            public readonly string NewRequestStorageVolumes = "NewRequestStorageVolumes";
            public readonly string ReconfigureMachineStorageVolumes = "ReconfigureMachineStorageVolumes";
            public readonly string StorageVolumesJson = "StorageVolumesJson";
            public readonly string AddStorageVolumeJson = "AddStorageVolumeJson";
            public readonly string EditStorageVolumeJson = "EditStorageVolumeJson";
            public readonly string DeleteStorageVolumeJson = "DeleteStorageVolumeJson";
            public readonly string ValidateStorageVolume = "ValidateStorageVolume";
            public readonly string StorageVolumeCustomProperties = "StorageVolumeCustomProperties";
            public readonly string StorageVolumeCustomPropertiesJson = "StorageVolumeCustomPropertiesJson";
            public readonly string AddStorageVolumeCustomPropertyJson = "AddStorageVolumeCustomPropertyJson";
            public readonly string EditStorageVolumeCustomPropertyJson = "EditStorageVolumeCustomPropertyJson";
            public readonly string DeleteStorageVolumeCustomPropertyJson = "DeleteStorageVolumeCustomPropertyJson";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }
        private static readonly ActionNamesClass s_actions = new ActionNamesClass();

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public class ActionNameConstants
        {
            public const string EditMachineAmazonStorageVolumes = "EditMachineAmazonStorageVolumes";
            public const string NewRequestStorageVolumes = "NewRequestStorageVolumes";
            public const string ReconfigureMachineStorageVolumes = "ReconfigureMachineStorageVolumes";
            public const string StorageVolumesJson = "StorageVolumesJson";
            public const string AddStorageVolumeJson = "AddStorageVolumeJson";
            public const string EditStorageVolumeJson = "EditStorageVolumeJson";
            public const string DeleteStorageVolumeJson = "DeleteStorageVolumeJson";
            public const string ValidateStorageVolume = "ValidateStorageVolume";
            public const string StorageVolumeCustomProperties = "StorageVolumeCustomProperties";
            public const string StorageVolumeCustomPropertiesJson = "StorageVolumeCustomPropertiesJson";
            public const string AddStorageVolumeCustomPropertyJson = "AddStorageVolumeCustomPropertyJson";
            public const string EditStorageVolumeCustomPropertyJson = "EditStorageVolumeCustomPropertyJson";
            public const string DeleteStorageVolumeCustomPropertyJson = "DeleteStorageVolumeCustomPropertyJson";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }
    }
}

namespace WellaNor.Web.SelfService.Controllers
{
    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
    public class T4MVC_DisplayIconController: WellaNor.Web.SelfService.Controllers.DisplayIconController
    {
        public T4MVC_DisplayIconController() : base(T4MVC.Dummy.Instance) { }
    }
}

namespace WellaNor.Web.SelfService.Controllers
{
    public partial class ErrorController
    {
        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public ErrorController() { }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        protected ErrorController(T4MVC.Dummy d) { }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public ErrorController Actions { get { return MVCCore.Error; } }
        [System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";
        [System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "Error";
        [System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "Error";

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public ActionNamesClass ActionNames { get { return s_actions; } }
        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public class ActionNamesClass
        {
            public readonly string Index = "Index";
            public readonly string ServiceUnreachable = "ServiceUnreachable";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }
        private static readonly ActionNamesClass s_actions = new ActionNamesClass();

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
        public class ActionNameConstants
        {
            public const string Index = "Index";
            public const string ServiceUnreachable = "ServiceUnreachable";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }
    }
}

namespace WellaNor.Web.SelfService.Controllers
{
    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("T4MVC", "2.0")]
    public class T4MVC_ErrorController: WellaNor.Web.SelfService.Controllers.ErrorController
    {
        public T4MVC_ErrorController() : base(T4MVC.Dummy.Instance) { }
    }
}
