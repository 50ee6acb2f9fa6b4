/*
 * Describes an editable custom properties grid: the property list, extra route values, the
 * controller and action names the grid calls back to for loading, editing, deleting and adding,
 * and switches for read-only mode and for changing the runtime flag.
 */
#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Models
{
    using System.Collections.Generic;
    using System.Web.Routing;
    using WellaNor.Core.Common;
    using WellaNor.Web.Common.Models;
    

    public class EditableCustomPropertiesModel
    {
		# region Fields

        private IList<EditableCustomProperty> editableCustomProperties;

        private RouteValueDictionary editableCustomPropertiesCallbackParameters;
        
        #endregion -Fields-
	
		# region Constructor(s)/Destructor

        /// <summary>
        /// Both collections are created here and have no setters, so they are never null and
        /// callers fill them in place instead of replacing them.
        /// </summary>
        public EditableCustomPropertiesModel()
        {
            this.editableCustomProperties = new List<EditableCustomProperty>();
            this.editableCustomPropertiesCallbackParameters = new RouteValueDictionary();
        }
        
        #endregion -Constructor(s)/Destructor-
	
        #region Public Members
    
        public IList<EditableCustomProperty> EditableCustomProperties
        {
            get
            {
                return this.editableCustomProperties;
            }
        }

        public RouteValueDictionary EditableCustomPropertiesCallbackParameters
        {
            get
            {
                return this.editableCustomPropertiesCallbackParameters;
            }
        }

        public bool CanChangeIsRuntime { get; set; }

        public string CallbackController { get; set; }
        
        public string CallbackAction { get; set; }
        
        public string CallbackEditAction { get; set; }
        
        public string CallbackDeleteAction { get; set; }

        public string CallbackAddAction { get; set; }

        public bool IsEditableCustomPropertiesReadOnly { get; set; }

        public string Id
        {
            get
            {
                // Builds an element id from the instance's hash code, which stays the same for the
                // lifetime of the instance; two instances are not guaranteed different ids.
                return "editableCustomProperties_" + this.GetHashCode();
            }
        }

        #endregion -Public Members-
    }
}
