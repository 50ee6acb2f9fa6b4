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

    public partial class UserPreferencesController
    {
        static readonly ActionNamesClass s_actions = new ActionNamesClass();
        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public ActionNamesClass ActionNames { get { return s_actions; } }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNamesClass 
        {
            public readonly string UserPreferences = "UserPreferences";
            public readonly string LoadAvailableThemes = "LoadAvailableThemes";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public class ActionNameConstants
        {
            public const string UserPreferences = "UserPreferences";
            public const string LoadAvailableThemes = "LoadAvailableThemes";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }


        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        public UserPreferencesController Actions { get { return MVCCore.UserPreferences; } }
        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";
        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "UserPreferences";
        [GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "UserPreferences";

        [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
        protected UserPreferencesController(Dummy d)
        {
        }
    }
}

#endregion T4MVC
