using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Web.Routing;

#pragma warning disable 1591

/// <summary>
/// An action result that names the controller and action it stands for (T4MVC's action links).
/// </summary>
[GeneratedCode("T4MVC", "2.0")]
public interface IT4MVCActionResult
{
    string Controller { get; set; }
    string Action { get; set; }
    RouteValueDictionary RouteValueDictionary { get; set; }
}

[GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
public static class T4MVCResultExtensions
{
    public static void InitMVCT4Result(this IT4MVCActionResult result, string area, string controller, string action)
    {
        result.Controller = controller;
        result.Action = action;
        result.RouteValueDictionary = new RouteValueDictionary
        {
            { "Area", area ?? string.Empty },
            { "Controller", controller },
            { "Action", action }
        };
    }
}

namespace WellaNor.Web.SelfService.Controllers
{
    [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
    public partial class T4MVC_UserLogController : WellaNor.Web.SelfService.Controllers.UserLogController
    {
        public T4MVC_UserLogController() : base(T4MVC.Dummy.Instance) { }
    }

    [GeneratedCode("T4MVC", "2.0"), DebuggerNonUserCode]
    public partial class T4MVC_UserPreferencesController : WellaNor.Web.SelfService.Controllers.UserPreferencesController
    {
        public T4MVC_UserPreferencesController() : base(T4MVC.Dummy.Instance) { }
    }
}

#pragma warning restore 1591
