namespace WellaNor.Web.SelfService.Controllers {
    using System.Web.Mvc;
    
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("T4MVC", "2.0")]
    public class T4MVC_MachineController : WellaNor.Web.SelfService.Controllers.MachineController {
        public T4MVC_MachineController() : 
                base(T4MVC.Dummy.Instance) {
        }
    }
}
