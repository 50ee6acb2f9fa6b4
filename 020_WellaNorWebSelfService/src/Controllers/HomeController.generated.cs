#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Controllers
{
    public partial class HomeController
    {
        [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        protected HomeController(T4MVC.Dummy d) { }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
        public HomeController Actions { get { return MVCCore.Home; } }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ActionNamesClass ActionNames { get { return s_actions; } }
        [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public class ActionNamesClass
        {
            public readonly string Home = "Home";
            public readonly string SiteMap = "SiteMap";
            public readonly string About = "About";
            public readonly string ServerStatus = "ServerStatus";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }
        static readonly ActionNamesClass s_actions = new ActionNamesClass();

        [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public class ActionNameConstants
        {
            public const string Home = "Home";
            public const string SiteMap = "SiteMap";
            public const string About = "About";
            public const string ServerStatus = "ServerStatus";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }
        [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
        public readonly string Area = "";
        [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
        public readonly string Name = "Home";
        [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
        public const string NameConst = "Home";

    }
}
namespace WellaNor.Web.SelfService.Controllers
{
    [System.Diagnostics.DebuggerNonUserCodeAttribute]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
    public partial class T4MVC_HomeController : WellaNor.Web.SelfService.Controllers.HomeController
    {
        public T4MVC_HomeController() : base(T4MVC.Dummy.Instance) { }

    }

}

#pragma warning restore 1591
