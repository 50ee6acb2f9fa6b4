/*
 * Reads a named global property through GlobalPropertyHelper and returns the result as a string
 * output.
 */
using System.Activities;
using WellaNor.Repository.Core;
using System.ComponentModel;
using System.Drawing;

namespace WellaNor.Repository.Activities
{
    [CdkVisible(false)]
    [ToolboxBitmap(typeof(GetGlobalPropertyValue), "Presentation.Repo_Toolbox.bmp")]
    [Designer(typeof(WellaNor.Repository.Activities.Presentation.GetGlobalPropertyValueDesigner))]
    public sealed class GetGlobalPropertyValue : CodeActivity
    {
        //Input Argument for Property Name
        [RequiredArgument]
        public InArgument<string> PropertyName { get; set; }

        //Output Argument for Property Value
        [RequiredArgument]
        public OutArgument<string> PropertyValue { get; set; }

        /// <summary>
        /// Looks up the value for PropertyName and writes it to PropertyValue unchanged. Whatever
        /// the helper returns, including null, is passed straight through.
        /// </summary>
        protected override void Execute(CodeActivityContext context)
        {
            string propertyContextName = PropertyName.Get(context);
            string propertyValueAsStr = GlobalPropertyHelper.GetValue(propertyContextName);
            PropertyValue.Set(context, propertyValueAsStr);
        }
    }
}
