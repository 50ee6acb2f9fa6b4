using System.CodeDom.Compiler;
using System.Diagnostics;

namespace WellaNor.Web.SelfService.Controllers
{
    public partial class AccountController
    {
        [GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "Account";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "Account";

        private static readonly ActionNamesClass s_actions = new ActionNamesClass();

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        protected AccountController(T4MVC.Dummy d)
        {
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public AccountController Actions
        {
            get { return MVCCore.Account; }
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public ActionNamesClass ActionNames
        {
            get { return s_actions; }
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNamesClass
        {
            public readonly string LogOn = "LogOn";
            public readonly string LogOff = "LogOff";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNameConstants
        {
            public const string LogOn = "LogOn";
            public const string LogOff = "LogOff";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }
    }

    [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
    public class T4MVC_AccountController : AccountController
    {
        public T4MVC_AccountController() : base(T4MVC.Dummy.Instance)
        {
        }
    }

    public partial class AppServiceController
    {
        [GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "AppService";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "AppService";

        private static readonly ActionNamesClass s_actions = new ActionNamesClass();

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        protected AppServiceController(T4MVC.Dummy d)
        {
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public AppServiceController Actions
        {
            get { return MVCCore.AppService; }
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public ActionNamesClass ActionNames
        {
            get { return s_actions; }
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNamesClass
        {
            public readonly string AddComponents = "AddComponents";
            public readonly string RemoveComponent = "RemoveComponent";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNameConstants
        {
            public const string AddComponents = "AddComponents";
            public const string RemoveComponent = "RemoveComponent";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }
    }

    [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
    public class T4MVC_AppServiceController : AppServiceController
    {
        public T4MVC_AppServiceController() : base(T4MVC.Dummy.Instance)
        {
        }
    }

    public partial class BlueprintController
    {
        [GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "Blueprint";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "Blueprint";

        private static readonly ActionNamesClass s_actions = new ActionNamesClass();

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        protected BlueprintController(T4MVC.Dummy d)
        {
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public BlueprintController Actions
        {
            get { return MVCCore.Blueprint; }
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public ActionNamesClass ActionNames
        {
            get { return s_actions; }
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNamesClass
        {
            public readonly string Blueprints = "Blueprints";
            public readonly string BlueprintsJson = "BlueprintsJson";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNameConstants
        {
            public const string Blueprints = "Blueprints";
            public const string BlueprintsJson = "BlueprintsJson";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }
    }

    [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
    public class T4MVC_BlueprintController : BlueprintController
    {
        public T4MVC_BlueprintController() : base(T4MVC.Dummy.Instance)
        {
        }
    }

    public partial class DisplayIconController
    {
        [GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "DisplayIcon";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "DisplayIcon";

        private static readonly ActionNamesClass s_actions = new ActionNamesClass();

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        protected DisplayIconController(T4MVC.Dummy d)
        {
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public DisplayIconController Actions
        {
            get { return MVCCore.DisplayIcon; }
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public ActionNamesClass ActionNames
        {
            get { return s_actions; }
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNamesClass
        {
            public readonly string GetDisplayIcon = "GetDisplayIcon";
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNameConstants
        {
            public const string GetDisplayIcon = "GetDisplayIcon";
        }
    }
}
