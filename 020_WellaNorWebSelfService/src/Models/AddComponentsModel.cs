/*
 * Carries an app service machine, its template and the component templates chosen to be added to
 * it.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System.Collections.Generic;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Models;

    public class AddComponentsModel
    {
        public AddComponentsModel()
        {
            // Starting with an empty list means Components is never null, because its setter is
            // private.
            Components = new List<AppServiceComponentTemplateModel>();
        }

        public VirtualMachine AppServiceMachine { get; set; }

        public AppServiceTemplate AppServiceTemplate { get; set; }

        [SessionPropertyBind]
        public IList<AppServiceComponentTemplateModel> Components { get; private set; }
    }
}
