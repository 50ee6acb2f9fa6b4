#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Controllers
{
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
    public class T4MVC_RequestController: WellaNor.Web.SelfService.Controllers.RequestController
    {
        public T4MVC_RequestController() : base(T4MVC.Dummy.Instance) { }
    }

}

#pragma warning restore 1591
