/*
 * Holds a named property set whose body is an XML string, together with enabled and default flags,
 * as a serializable data object. Every setter stores the value and raises PropertyChanged only
 * when it differs from the stored one. No member raises notification for anything else.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WellaNor.ManagementModel
{
		/// <summary>
		/// The data-service key is SetName, not the PropertySetID Guid, so keyed lookups identify a
		/// set by its name string.
		/// </summary>
		[DataContract(IsReference=true)]
		[global::System.Data.Services.Common.DataServiceKey("SetName")]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
		[global::System.Serializable()]
		public class PropertySetXml : INotifyPropertyChanged
		{
				private Guid _PropertySetID;
				private string _SetName;
				private string _Description;
				private string _Xml;
				private Nullable<bool> _IsEnabled;
				private Nullable<bool> _IsDefault;

				[DataMember]
				public Guid PropertySetID
				{
					get { return _PropertySetID; }
					set
					{				if (_PropertySetID != value)
					{
						_PropertySetID = value;
						this.OnPropertyChanged("PropertySetID");
					}
					}
				}

				[DataMember]
				public string SetName
				{
					get { return _SetName; }
					set
					{				if (_SetName != value)
					{
						_SetName = value;
						this.OnPropertyChanged("SetName");
					}
					}
				}

				[DataMember]
				public string Description
				{
					get { return _Description; }
					set
					{				if (_Description != value)
					{
						_Description = value;
						this.OnPropertyChanged("Description");
					}
					}
				}

				[DataMember]
				public string Xml
				{
					get { return _Xml; }
					// Xml is kept as raw text: nothing here parses or validates it. Because the
					// whole string is compared, a change in whitespace alone still counts as a
					// change and notifies.
					set
					{				if (_Xml != value)
					{
						_Xml = value;
						this.OnPropertyChanged("Xml");
					}
					}
				}

				[DataMember]
				public Nullable<bool> IsEnabled
				{
					get { return _IsEnabled; }
					// Tri-state value where null, true and false are all distinct. Going from null
					// to false raises IsEnabled, and false to false raises nothing.
					set
					{				if (_IsEnabled != value)
					{
						_IsEnabled = value;
						this.OnPropertyChanged("IsEnabled");
					}
					}
				}

				[DataMember]
				public Nullable<bool> IsDefault
				{
					get { return _IsDefault; }
					set
					{				if (_IsDefault != value)
					{
						_IsDefault = value;
						this.OnPropertyChanged("IsDefault");
					}
					}
				}

				public event PropertyChangedEventHandler PropertyChanged;
				private void OnPropertyChanged(string propertyName)
				{
						if (this.PropertyChanged != null)
								this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
		}
}
