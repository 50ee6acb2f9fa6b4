using System.Web.Mvc;

namespace WellaNor.Web.SelfService.Utilities
{
    /// <summary>
    /// The portal's WebForms view engine (.aspx/.ascx views in the standard folders).
    /// </summary>
    public class CustomWebFormViewEngine : WebFormViewEngine
    {
    }

    /// <summary>
    /// The portal's Razor view engine (.cshtml views in the standard folders).
    /// </summary>
    public class CustomRazorViewEngine : RazorViewEngine
    {
        public CustomRazorViewEngine()
        {
            FileExtensions = new[] { "cshtml" };
        }
    }
}
