#pragma warning disable 1591

#region T4MVC

// ReSharper disable once CheckNamespace

namespace WellaNor.Web.SelfService.Controllers
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Linq.Expressions;
    using System.Web.Mvc;
    using System.Web.Routing;
    using T4MVC;

    public partial class UserLogController
    {
        static readonly ActionNamesClass s_actions = new ActionNamesClass();
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public ActionNamesClass ActionNames { get { return s_actions; } }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNamesClass 
        {
            public readonly string UserLogs = "UserLogs";
            public readonly string UserLogsJson = "UserLogsJson";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNameConstants
        {
            public const string UserLogs = "UserLogs";
            public const string UserLogsJson = "UserLogsJson";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }


        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public UserLogController Actions { get { return MVCCore.UserLog; } }
        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";
        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "UserLog";
        [GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "UserLog";

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        protected UserLogController(Dummy d)
        {
            // Nothing to do.
        }
    }
}

#endregion T4MVC
