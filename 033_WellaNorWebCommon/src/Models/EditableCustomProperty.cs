#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.Mvc;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Utilities;

#endregion

namespace WellaNor.Web.Common.Models
{
	/// <summary>
	/// This is the class that represents each Editable Custom Property
	/// and is bound to the EditableCustomPropertyEdit.cshtml partial view
	/// Please note that EditableCustomProperty is an aggregate of all
	/// Properties independent of the Actual Type of the Property, Please
	/// refer to other classes that use this aggregate class
	/// in ../Areas/Manager/Views/Shared/EditorTemplates
	/// </summary>
	public class EditableCustomProperty
	{
        /// <summary>
        /// This is the Id of the Property in the Original Data Source
        /// </summary>
		public int Id { get; set; }

        /// <summary>
        /// This is specifies if the Contents of the Property are encrypted
        /// </summary>
		public bool? IsEncrypted { get; set; }

        /// <summary>
        ///  This is specifies if the Property is Hidden in the UI and only
        /// shown if the User clicks the button specified as 'Enter Custom Properties'
        /// </summary>
		public bool IsHidden { get; set; }

        /// <summary>
        ///  This is specifies if the Property is a Runtime Property
        /// </summary>
		public bool? IsRuntime { get; set; }

        /// <summary>
        /// This is the Property Name and is also the RuntimePropery if this instance
        /// is a Part of a Runtime Property
        /// </summary>
		public string PropertyName { get; set; }

        /// <summary>
        /// This is the Value as in the Current Form
        /// May not be entirely equal to the Value Stored in the Database
        /// </summary>
		public string PropertyValue { get; set; }

        /// <summary>
        /// This is the Original Value of the Property from the Database
        /// This value is used to prepopulate values in the Dropdowns as the Property
        /// Value could be altered by the User in the UI
        /// </summary>
		public string OriginalPropertyValue { get; set; }

        /// <summary>
        /// This is the Display Name of the Property in the Grid
        /// </summary>
        public string DisplayPropertyName { get; set; }

        /// <summary>
        /// This is the Regex Expression entered by the User to Validate
        /// Editable Custom Properties on the Machine Request Page (Advanced Options)
        /// and Virtual Machine Properties Section in the Properties Controller
        /// (Bill Of Materials Page)
        /// </summary>
        public string RegularExpressionValidation { get; set; }

        /// <summary>
        /// The Error (Message) when the Value of the Field does not confirm to the
        /// Regular Expression Pattern
        /// </summary>
		public string RegularExpressionErrorText { get; set; }

        /// <summary>
        /// Is the Field Required, Used to Set the 'requiredField' Css Class (Used for JQuery Validation)
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Help Text Shown in the Exclamation Mark Help Popups
        /// </summary>
        public string HelpText { get; set; }

		/// <summary>
		/// This is used to compile the classes that need to go on the Input Control.
		/// Please note that certain Css Classes used to enhance the functioning of the controls like 'regex' and 'requiredField'
		/// </summary>
		/// <value>The class names.</value>
		public virtual IList<string> ClassNames
		{
			get
			{
				// A fresh list is built on every read, so subclasses can insert into the result
				// without changing what the next caller gets.
				List<string> classes = new List<string>();
				if (IsRequired)
				{
					classes.Add("requiredField");
				}

				if (!String.IsNullOrEmpty(RegularExpressionValidation))
				{
					classes.Add("regex");
				}

				// "runtimeProperty" is always added, so the class string is never empty even when
				// the property is neither required nor validated.
				classes.Add("runtimeProperty");
				return classes;
			}
		}

		/// <summary>
		/// This is used to compile the classes that need to go on the Input Control.
		/// Please note that certain Css Classes used to enhance the functioning of the controls like 'regex' and 'requiredField'
		/// This is a Joined Version of the 'ClassNames' Property above separated by a ' ' (blank character)
		/// </summary>
		/// <value>The class names.</value>
		public string ClassNamesString
		{
			// This reads the virtual ClassNames, so subclass additions such as "spinner" or
			// "datetimepicker" appear here too.
			get { return String.Join(" ", ClassNames.ToArray()); }
		}

        /// <summary>
        /// This is used to compile the HTML Atributes of the Input Control
        /// It also includes the 'class' property created in the 'ClassNames
        /// Property Above'
        /// </summary>
		public virtual Dictionary<string, object> ObjectAttributes
		{
			get
			{
				Dictionary<string, object> objectAttributes = new Dictionary<string, object>();
				objectAttributes["id"] = HtmlId;
                // The joined class list is rebuilt here rather than taken from ClassNamesString;
                // both read the same virtual ClassNames, so they give the same text.
                objectAttributes["class"] = String.Join(" ", ClassNames.ToArray());

				if (!String.IsNullOrEmpty(RegularExpressionValidation)) 
				{
					// The pattern is only emitted alongside the "regex" class, since both use the
					// same empty check.
					objectAttributes["regex"] = RegularExpressionValidation;
				}

				if (!String.IsNullOrEmpty(RegularExpressionErrorText))
				{
					objectAttributes["regexMessage"] = RegularExpressionErrorText;
				}

				// The property name rides on the control so script can map an edited input back to
				// its property.
				objectAttributes["runtimePropertyName"] = PropertyName;
				return objectAttributes;
			}
		}

        /// <summary>
        /// Does the View Show the Label
        /// </summary>
        /// <value><c>true</c> if show label; otherwise, <c>false</c>.</value>
        public virtual bool ShowLabel
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        ///  Html Id of the Editorial Controls, Will be unique due to the prefixing of the PropertyId
        /// This is used by the Web Token Validation also on the UI to update the property changes in
        /// the object manufactured by the Token.
        /// </summary>
        /// <value>The HTML id.</value>
        public virtual string HtmlId 
        {
            get
            {
                // Uniqueness holds only while Ids differ; instances built from a CustomProperty
                // keep Id at 0 and so all share "EditableCustomProperty_0".
                return "EditableCustomProperty_" + Id;
            }
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableCustomProperty"/> class.
		/// </summary>
		public EditableCustomProperty()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableCustomProperty"/> class.
		/// </summary>
		/// <param name="virtualMachineProperty">The virtual machine property.</param>
		public EditableCustomProperty(VirtualMachineProperty virtualMachineProperty)
		{
			// A null source leaves every field at its default, including Id 0.
			if (virtualMachineProperty != null)
			{
				this.Id = virtualMachineProperty.Id;
				this.InitializeValues(virtualMachineProperty);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableCustomProperty"/> class.
		/// </summary>
		/// <param name="globalProfileProperty">The global profile property.</param>
		public EditableCustomProperty(GlobalProfileProperty globalProfileProperty)
		{
			if (globalProfileProperty != null)
			{
				this.Id = globalProfileProperty.Id;
                this.InitializeValues(globalProfileProperty);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableCustomProperty"/> class.
		/// </summary>
		/// <param name="templateProperty">The template property.</param>
		public EditableCustomProperty(VirtualMachineTemplateProperty templateProperty)
		{
			if (templateProperty != null)
			{
				this.Id = templateProperty.Id;
				this.InitializeValues(templateProperty);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableCustomProperty"/> class.
		/// </summary>
		/// <param name="physicalMachineProperty">The physical machine property.</param>
		public EditableCustomProperty(PhysicalMachineProperty physicalMachineProperty)
		{
			if (physicalMachineProperty != null)
			{
				// The Guid key is folded into an int hash to fit Id. Different Guids can collide,
				// and the value cannot be turned back into the Guid.
				this.Id = physicalMachineProperty.PhysicalMachinePropertyID.GetHashCode();
				// Physical machine properties carry no flags, so all three are set to false
				// explicitly instead of going through InitializeValues.
				this.IsEncrypted = false;
				this.IsHidden = false;
				this.IsRuntime = false;
				this.PropertyName = physicalMachineProperty.Name;
                this.DisplayPropertyName = physicalMachineProperty.Name;
				this.PropertyValue = physicalMachineProperty.Value;
				this.OriginalPropertyValue = physicalMachineProperty.Value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableCustomProperty"/> class.
		/// </summary>
		/// <param name="reservationProperty">The reservation property.</param>
		public EditableCustomProperty(HostReservationProperty reservationProperty)
		{
			if (reservationProperty != null)
			{
				this.Id = reservationProperty.Id;
				this.InitializeValues(reservationProperty);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditableCustomProperty"/> class.
		/// </summary>
		/// <param name="groupProperty">The group property.</param>
		public EditableCustomProperty(ProvisioningGroupProperty groupProperty)
		{
			if (groupProperty != null)
			{
				this.Id = groupProperty.Id;
				this.InitializeValues(groupProperty);
			}
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="EditableCustomProperty"/> class.
        /// </summary>
        public EditableCustomProperty(CustomProperty customProperty)
        {
            if (customProperty != null)
            {
                // Id is not set here, so it stays 0.
                this.InitializeValues(customProperty);
            }
        }

        /// <summary>
        /// Converts this instance to a custom property.
        /// </summary>
        /// <returns></returns>
        public CustomProperty ToCustomProperty()
        {
            return new CustomProperty
            {
                IsEncrypted = this.IsEncrypted ?? false,
                IsHidden = this.IsHidden,
                IsRuntime = this.IsRuntime ?? false,
                PropertyName = this.PropertyName,
                PropertyValue = this.PropertyValue
            };
        }

        /// <summary>
        /// Converts this instance to a virtual machine property.
        /// </summary>
        /// <returns></returns>
        public VirtualMachineProperty ToVirtualMachineProperty(VirtualMachine machine)
        {
            // The property is built directly as a VirtualMachineProperty carrying the same values
            // that ToCustomProperty sets. The same applies to the other typed conversions below.
            VirtualMachineProperty vmProperty = this.CreateCustomProperty<VirtualMachineProperty>();
            vmProperty.Id = this.Id;
            vmProperty.VirtualMachine = machine;
            return vmProperty;
        }

        /// <summary>
        /// Converts this instance to a global profile property.
        /// </summary>
        /// <returns></returns>
        public GlobalProfileProperty ToGlobalProfileProperty()
        {
            GlobalProfileProperty globalProfileProperty
                = this.CreateCustomProperty<GlobalProfileProperty>();
            globalProfileProperty.Id = this.Id;
            return globalProfileProperty;
        }

        /// <summary>
        /// Converts this instance to a vm template property.
        /// </summary>
        /// <returns></returns>
        public VirtualMachineTemplateProperty ToVirtualMachineTemplateProperty()
        {
            VirtualMachineTemplateProperty templateProperty
                = this.CreateCustomProperty<VirtualMachineTemplateProperty>();
            templateProperty.Id = this.Id;
            return templateProperty;
        }

        /// <summary>
        /// Converts the editable custom property to a physical machine property.
        /// </summary>
        /// <param name="physicalMachine">The physical machine.</param>
        /// <returns>The physical machine property.</returns>
        public PhysicalMachineProperty ToPhysicalMachineProperty(PhysicalMachine physicalMachine)
        {
            return new PhysicalMachineProperty
            {
                Name = this.PropertyName,
                PhysicalMachinePropertyID = Guid.NewGuid(),
                Value = this.PropertyValue,
                PhysicalMachine = physicalMachine
            };
        }

        /// <summary>
        /// Converts this instance to a host reservation property.
        /// </summary>
        /// <returns></returns>
        public HostReservationProperty ToHostReservationProperty()
        {
            HostReservationProperty hostReservationProperty
                = this.CreateCustomProperty<HostReservationProperty>();
            hostReservationProperty.Id = this.Id;
            return hostReservationProperty;
        }

        #region Private Methods

        private T CreateCustomProperty<T>() where T : CustomProperty, new()
        {
            return new T
            {
                IsEncrypted = this.IsEncrypted ?? false,
                IsHidden = this.IsHidden,
                IsRuntime = this.IsRuntime ?? false,
                PropertyName = this.PropertyName,
                PropertyValue = this.PropertyValue
            };
        }

        private void InitializeValues(CustomProperty customProperty)
        {
            this.IsEncrypted = customProperty.IsEncrypted;
            this.IsHidden = customProperty.IsHidden;
            this.IsRuntime = customProperty.IsRuntime;
            this.PropertyName = customProperty.PropertyName;
            // The display name starts out equal to the raw name; callers may overwrite it
            // afterwards.
            this.DisplayPropertyName = customProperty.PropertyName;
            this.PropertyValue = customProperty.PropertyValue;
            // The original value is kept apart from PropertyValue so dropdowns can still preselect
            // it after the user edits the form value.
            this.OriginalPropertyValue = customProperty.PropertyValue;
        }

        #endregion
    }

	/// <summary>
	/// This class represents the Boolean Type Custom Property and presents a
	/// checkbox on the UI, Manipulated 'PropertyValue' property of the Parent
	/// EditableCustomProperty from a boolean and vice-versa
	/// </summary>
    public class BooleanEditableCustomProperty : EditableCustomProperty
    {
		/// <summary>
		/// Gets or sets the boolean property value.
		/// </summary>
		/// <value>The boolean property value.</value>
		public bool BooleanPropertyValue
		{
			// The stored text is parsed on every read, so a value that does not parse yields
			// whatever ToBoolean returns for it.
			get { return this.PropertyValue.ToBoolean(); }
			set
			{
				// Boolean text is culture independent, so this always writes "True" or "False".
				this.PropertyValue = Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
			}
		}

        /// <summary>
        /// Does the View Show the Label
        /// </summary>
        /// <value><c>true</c> if show label; otherwise, <c>false</c>.</value>
        public override bool ShowLabel
        {
            get
            {
                return false;
            }
        }
    }

	/// <summary>
	/// This class represents the DateTime Type Custom Property and presents a
	/// Date and Time Picker on the UI, Manipulated 'PropertyValue' property of the Parent
	/// EditableCustomProperty from a DateTime and vice-versa
	/// </summary>
    public class DateTimeEditableCustomProperty : EditableCustomProperty
    {
		/// <summary>
		/// Gets or sets the date time property value.
		/// </summary>
		/// <value>The date time property value.</value>
		public DateTime? DateTimePropertyValue 
		{
			get 
			{
				DateTime? parsedPropertyValue = this.PropertyValue.ToDateTime();
				if (!parsedPropertyValue.HasValue)
				{
					// Reading an empty or unparseable value has a side effect: the current time is
					// written back into PropertyValue, so a later save stores it.
					parsedPropertyValue = DateTime.Now;
					this.PropertyValue = Convert.ToString(parsedPropertyValue, System.Globalization.CultureInfo.CurrentCulture);
					return parsedPropertyValue;
				}
				else
				{
					// The value is parsed a second time here; it gives the same result as the
					// first parse.
					return this.PropertyValue.ToDateTime();
				}
			}
			set
			{
				// A null value converts to an empty string, which the getter then replaces with
				// the current time on the next read.
				this.PropertyValue = Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
			}
		}

        /// <summary>
        /// The Minimum Value Accepted by the Control, Optional
        /// </summary>
		public DateTime? MinValue { get; set; }

        /// <summary>
        /// The Class Names (Css) Added to the Control, Inserts the className
        /// 'datetimepicker' to provide the custom datetime picker component
        /// </summary>
		public override IList<string> ClassNames
		{
			get
			{
				IList<string> classNames = base.ClassNames;
				// The widget class goes first, ahead of the base classes. This is safe because the
				// base returns a new list each time.
				classNames.Insert(0, "datetimepicker");
				return classNames;
			}
		}

        /// <summary>
        /// The Html Attributes generated for he control
        /// </summary>
		public override Dictionary<string, object> ObjectAttributes
		{
			get
			{
				Dictionary<string, object> objectAttributes = base.ObjectAttributes;

                // Add the min value if one exists
                if (this.MinValue != null)
                {
                    DateTime min = (DateTime)this.MinValue;
                    // The month is lowered by one because JavaScript Date months are zero based;
                    // for example 2024-03-05 10:30 becomes "new Date(2024, 2, 5, 10, 30)". Seconds
                    // are dropped.
                    objectAttributes["minDate"] = string.Format(System.Globalization.CultureInfo.CurrentCulture, "new Date({0}, {1}, {2}, {3}, {4})", min.Year, min.Month - 1, min.Day, min.Hour, min.Minute);
                }

				return objectAttributes;
			}
		}
    }

	/// <summary>
	/// This class represents the Integer Type Custom Property and presents a
	/// Number Spinner on the UI, Manipulated 'PropertyValue' property of the Parent
	/// EditableCustomProperty from a int and vice-versa
	/// </summary>
    public class IntegerEditableCustomProperty : EditableCustomProperty
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="IntegerEditableCustomProperty"/> class.
		/// </summary>
		public IntegerEditableCustomProperty()
		{
			// The defaults span the full int range so the spinner is unbounded until limits are
			// set. Interval stays 0 unless it is assigned.
			this.MaxValue = int.MaxValue;
			this.MinValue = int.MinValue;
		}

		/// <summary>
		/// Gets or sets the integer property value.
		/// </summary>
		/// <value>The integer property value.</value>
		public int? IntegerPropertyValue
		{
			// A value that does not parse gives whatever ToInt returns, which the int? type allows
			// to be null.
			get { return this.PropertyValue.ToInt(); }
			set { this.PropertyValue = Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture); }
		}

        /// <summary>
        /// The Maximum Value Accepted by the Control
        /// </summary>
        public int MaxValue { get; set; }

        /// <summary>
        /// The Minimum Value Accepted by the Control
        /// </summary>
        public int MinValue { get; set; }

        /// <summary>
        /// The Interval by which the number is incremented by the number spinner
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// The Class Names (Css) Added to the Control, Inserts the className
        /// 'spinner' to provide the custom number spinner component
        /// </summary>
		public override IList<string> ClassNames
		{
			get
			{
				IList<string> classNames = base.ClassNames;
				classNames.Insert(0, "spinner");
				return classNames;
			}
		}

        /// <summary>
        /// The Html Attributes generated for he control
        /// </summary>
        public override Dictionary<string, object> ObjectAttributes
		{
			get
			{
				Dictionary<string, object> objectAttributes = base.ObjectAttributes;
				objectAttributes["max"] = this.MaxValue;
				objectAttributes["min"] = this.MinValue;
				// With the default Interval of 0 the step attribute is 0.
				objectAttributes["step"] = this.Interval;
				return objectAttributes;
			}
		}
    }

    /// <summary>
    /// This class represents a label on the screen.
    /// </summary>
    public class LabelEditableCustomProperty : EditableCustomProperty
    {
        /// <summary>
        /// Does the View Show the Label
        /// </summary>
        /// <value><c>true</c> if show label; otherwise, <c>false</c>.</value>
        public override bool ShowLabel
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
	/// This type renders HTML anchor
	/// </summary>
	public class LinkEditableCustomProperty : EditableCustomProperty
	{
		/// <summary>
		/// Does the View Show the Label
		/// </summary>
		/// <value><c>true</c> if show label; otherwise, <c>false</c>.</value>
		public override bool ShowLabel
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the URL.
		/// </summary>
		/// <value>The URL.</value>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
		public string Url
		{
			get
			{
                // An empty value returns an empty string rather than passing null to ResolveUrl.
                if (string.IsNullOrEmpty(this.PropertyValue))
                {
                    return string.Empty;
                }

                return this.PropertyValue.ResolveUrl();
			}
		}
	}

	/// <summary>
	/// This type contains List of Values as configured by System Administrators for cascading Editable Custom Properties
	/// </summary>
    public class ListEditableCustomProperty : EditableCustomProperty
    {
		/// <summary>
		/// Gets or sets the value list.
		/// </summary>
		/// <value>The value list.</value>
		public IEnumerable<string> DefinedPropertyValueList { get; set; }

		/// <summary>
		/// Gets or sets the parent value expression list.
		/// </summary>
		/// <value>The parent value expression list.</value>
		public IEnumerable<PropertyValue> ValueExpressionList { get; set; }

		/// <summary>
		/// Gets or sets the value expression filter property value.
		/// </summary>
		/// <value>The value expression filter property value.</value>
		public string ValueExpressionFilterName { get; set; }

		/// <summary>
		/// Gets or sets the value expression parent property value.
		/// </summary>
		/// <value>The value expression parent property value.</value>
		public string ValueExpressionFilterValue { get; set; }

		/// <summary>
		/// Is the Property Editable
		/// </summary>
		/// <value><c>true</c> if this instance is editable; otherwise, <c>false</c>.</value>
		public bool IsEditable { get; set; }

		/// <summary>
		/// Gets the property value list.
		/// </summary>
		/// <value>The property value list.</value>
		public IEnumerable<string> PropertyValueList
		{
			get 
			{
				IEnumerable<string> valueList;
				if (this.ValueExpressionList!= null)
				{
					// When an expression list exists, it takes priority even if it filters down to
					// no values. In that case DefinedPropertyValueList is ignored entirely.
					valueList = 
						from pv in this.ValueExpressionList
						where string.Equals(pv.FilterName, this.ValueExpressionFilterName, StringComparison.OrdinalIgnoreCase) &&
							string.Equals(pv.FilterValue, this.ValueExpressionFilterValue, StringComparison.OrdinalIgnoreCase)
						select pv.Value;
				}
				else
				{
					valueList = this.DefinedPropertyValueList;
				}

				// The result is never null, so views can enumerate it without a check.
				return valueList ?? new List<string>();
			}
		}

		/// <summary>
		/// Gets the class names.
		/// </summary>
		/// <value>The class names.</value>
		public override IList<string> ClassNames
		{
			get
			{
				IList<string> classNames = base.ClassNames;
				// "filteredList" marks the control for cascading only when there is both a filter
				// name and an expression list to filter.
				if (!string.IsNullOrEmpty(this.ValueExpressionFilterName) && this.ValueExpressionList != null)
				{
					classNames.Insert(0, "filteredList");
				}

				return classNames;
			}
		}
    }

	/// <summary>
	/// This class represents the Notes Type Custom Property and presents a
	/// Text Area on the UI, Manipulated 'PropertyValue' property of the Parent
	/// EditableCustomProperty from a Multiline Text Field and vice-versa
	/// </summary>
	public class NotesEditableCustomProperty : EditableCustomProperty
	{
		/// <summary>
		/// Gets the object attributes.
		/// </summary>
		/// <value>The object attributes.</value>
		public override Dictionary<string, object> ObjectAttributes
		{
			get
			{
				Dictionary<string, object> objectAttributes = base.ObjectAttributes;
				// The text area height is fixed at three rows.
				objectAttributes["rows"] = 3;
				return objectAttributes;
			}
		}
	}

	/// <summary>
	/// This class represents the Password Type Custom Property and presents a
	/// Password Text Box on the UI
	/// </summary>
    public class PasswordEditableCustomProperty : EditableCustomProperty
    {
    }
}
