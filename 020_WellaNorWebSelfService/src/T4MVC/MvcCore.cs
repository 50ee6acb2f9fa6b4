using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Web.Mvc;
using System.Web.Routing;

#pragma warning disable 1591

[GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
public class MVCCore {

    public static class Views {
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class Account {
            public static string LogOn = "LogOn";
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class AppService {
            public static string AddComponents = "AddComponents";
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class Blueprint {
            public static string Blueprints = "Blueprints";
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class Home {
            public static string About = "About";
            public static string Home_View = "Home";
            public static string ServerStatus = "ServerStatus";
            public static string SiteMap = "SiteMap";
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class Machine {
            public static string EditMachine = "EditMachine";
            public static string EditMachineAdvancedNetwork = "EditMachineAdvancedNetwork";
            public static string EditMachineCostProfile = "EditMachineCostProfile";
            public static string EditMachineCostProfileFields = "EditMachineCostProfileFields";
            public static string EditMachineDetails = "EditMachineDetails";
            public static string EditMachineHardware = "EditMachineHardware";
            public static string EditMachineLease = "EditMachineLease";
            public static string EditMachineLoadBalancerDetails = "EditMachineLoadBalancerDetails";
            public static string EditMachineNetwork = "EditMachineNetwork";
            public static string ExpiringMachines = "ExpiringMachines";
            public static string ManageSnapshots = "ManageSnapshots";
            public static string NewSnapshot = "NewSnapshot";
            public static string ReconfigureMachine = "ReconfigureMachine";
            public static string ReconfigureMachineDetails = "ReconfigureMachineDetails";
            public static string ReconfigureMachineInformation = "ReconfigureMachineInformation";
            public static string ReconfigureMachineNetwork = "ReconfigureMachineNetwork";
            public static string ResolveReconfigureMachine = "ResolveReconfigureMachine";
            public static string ShowConsoleTicket = "ShowConsoleTicket";
            public static string UserMachines = "UserMachines";

            public static class EditorTemplates {
                public static string ReconfigureNetworkName = "ReconfigureNetworkName";
            }
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class Request {
            public static string ApproveReclamationRequest = "ApproveReclamationRequest";
            public static string AppService = "AppService";
            public static string ConfirmReconfigureApproval = "ConfirmReconfigureApproval";
            public static string NewRequest = "NewRequest";
            public static string NewRequestAmazonNetwork = "NewRequestAmazonNetwork";
            public static string PendingRequestInfo = "PendingRequestInfo";
            public static string PendingRequests = "PendingRequests";
            public static string ReclamationRequests = "ReclamationRequests";
            public static string ReconfigureApprovalInfo = "ReconfigureApprovalInfo";
            public static string RejectReclamationRequest = "RejectReclamationRequest";
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class Shared {
            public static string ClientSideFormSetup = "ClientSideFormSetup";
            public static string ConfirmUserAction = "ConfirmUserAction";
            public static string DialogValidationError = "DialogValidationError";
            public static string DynamicEditableCustomProperties = "DynamicEditableCustomProperties";
            public static string EditableCustomProperties = "EditableCustomProperties";
            public static string Error = "Error";
            public static string ItemDetails = "ItemDetails";
            public static string Layout = "Layout";
            public static string SliderEditRow = "SliderEditRow";
            public static string SpinEditRow = "SpinEditRow";
            public static string UserActions = "UserActions";
            public static string VmrcConsole = "VmrcConsole";

            public static class EditorTemplates {
                public static string Boolean = "Boolean";
                public static string BooleanEditableCustomProperty = "BooleanEditableCustomProperty";
                public static string Currency = "Currency";
                public static string Date = "Date";
                public static string DateTime = "DateTime";
                public static string DateTimeEditableCustomProperty = "DateTimeEditableCustomProperty";
                public static string EditableCustomProperty = "EditableCustomProperty";
                public static string GenericStorageVolume = "GenericStorageVolume";
                public static string GridForeignKey = "GridForeignKey";
                public static string Integer = "Integer";
                public static string IntegerEditableCustomProperty = "IntegerEditableCustomProperty";
                public static string LabelEditableCustomProperty = "LabelEditableCustomProperty";
                public static string LinkEditableCustomProperty = "LinkEditableCustomProperty";
                public static string ListEditableCustomProperty = "ListEditableCustomProperty";
                public static string NotesEditableCustomProperty = "NotesEditableCustomProperty";
                public static string Number = "Number";
                public static string PasswordEditableCustomProperty = "PasswordEditableCustomProperty";
                public static string Time = "Time";
            }
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class StorageVolume {
            public static string StorageVolumes = "StorageVolumes";
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class UserLog {
            public static string UserLogs = "UserLogs";
        }
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode, CLSCompliant(false)]
        public static class UserPreferences {
            public static string UserPreferences_View = "UserPreferences";
        }
    }

    public static WellaNor.Web.SelfService.Controllers.AccountController Account = new WellaNor.Web.SelfService.Controllers.T4MVC_AccountController();
    public static WellaNor.Web.SelfService.Controllers.AppServiceController AppService = new WellaNor.Web.SelfService.Controllers.T4MVC_AppServiceController();
    public static WellaNor.Web.SelfService.Controllers.BlueprintController Blueprint = new WellaNor.Web.SelfService.Controllers.T4MVC_BlueprintController();
    public static WellaNor.Web.SelfService.Controllers.DisplayIconController DisplayIcon = new WellaNor.Web.SelfService.Controllers.T4MVC_DisplayIconController();
    public static WellaNor.Web.SelfService.Controllers.ErrorController Error = new WellaNor.Web.SelfService.Controllers.T4MVC_ErrorController();
    public static WellaNor.Web.SelfService.Controllers.HomeController Home = new WellaNor.Web.SelfService.Controllers.T4MVC_HomeController();
    public static WellaNor.Web.SelfService.Controllers.MachineController Machine = new WellaNor.Web.SelfService.Controllers.T4MVC_MachineController();
    public static WellaNor.Web.SelfService.Controllers.RequestController Request = new WellaNor.Web.SelfService.Controllers.T4MVC_RequestController();
    public static WellaNor.Web.SelfService.Controllers.StorageVolumeController StorageVolume = new WellaNor.Web.SelfService.Controllers.T4MVC_StorageVolumeController();
    public static WellaNor.Web.SelfService.Controllers.UserLogController UserLog = new WellaNor.Web.SelfService.Controllers.T4MVC_UserLogController();
    public static WellaNor.Web.SelfService.Controllers.UserPreferencesController UserPreferences = new WellaNor.Web.SelfService.Controllers.T4MVC_UserPreferencesController();
}

namespace T4MVC {
    [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
    public class Dummy { private Dummy() { } public static Dummy Instance = new Dummy(); }
}

[GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
public class T4MVC_ActionResult : System.Web.Mvc.ActionResult, IT4MVCActionResult {
    public T4MVC_ActionResult(string area, string controller, string action): base() {
        this.InitMVCT4Result(area, controller, action);
    }
    public override void ExecuteResult(System.Web.Mvc.ControllerContext context) {}
    
    public string Controller { get; set; }
    public string Action { get; set; }
    public RouteValueDictionary RouteValueDictionary { get; set; }
}

#pragma warning restore 1591
