namespace WellaNor.ManagementModel {
    using System.Data.Services.Common;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Client;
    using System.Linq;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// There are no comments for ApprovalDefinition in the schema.
    /// </summary>
    [DataServiceKeyAttribute("Id")]
    [DataContractAttribute(IsReference=true)]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class ApprovalDefinition : INotifyPropertyChanged {

        private byte _Id;

        private string _Name;

        private string _Description;

        private string _AprovalRequestEmailUniqueCode;

        private string _ApprovedEmailUniqueCode;

        private string _RejectedEmailUniqueCode;

        #region Factory Method
        /// <summary>
        /// Looks up an ApprovalDefinition object by its name.
        /// </summary>
		public static ApprovalDefinition Get(ManagementModelEntities dataContext, string definitionName, bool expandProperties = false)
        {
			ApprovalDefinition query = null;
			if (expandProperties)
			{
				query = dataContext.ApprovalDefinitions.Expand("ApprovalInstances").Where(d => d.Name == definitionName).FirstOrDefault();
			}
			else
			{
				query = dataContext.ApprovalDefinitions.Where(d => d.Name == definitionName).FirstOrDefault();
			}
			
			if (query == null)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Approval Definition '{0}' not found.", definitionName));
			}
			
			return query;
		}

        #endregion
        #region Primitive Properties
        [DataMemberAttribute()]
        public byte Id {
            get {
                return _Id;
            }
            set {
                if ((_Id != value)) {
                    _Id = value;

                    OnPropertyChanged("Id");

                }
            }
        }

        [DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            set {
                if ((_Name != value)) {
                    _Name = value;

                    OnPropertyChanged("Name");

                }
            }
        }

        [DataMemberAttribute()]
        public string Description {
            get {
                return _Description;
            }
            set {
                if ((_Description != value)) {
                    _Description = value;

                    OnPropertyChanged("Description");

                }
            }
        }

        [DataMemberAttribute()]
        public string AprovalRequestEmailUniqueCode {
            get {
                return _AprovalRequestEmailUniqueCode;
            }
            set {
                if ((_AprovalRequestEmailUniqueCode != value)) {
                    _AprovalRequestEmailUniqueCode = value;

                    OnPropertyChanged("AprovalRequestEmailUniqueCode");

                }
            }
        }

        [DataMemberAttribute()]
        public string ApprovedEmailUniqueCode {
            get {
                return _ApprovedEmailUniqueCode;
            }
            set {
                if ((_ApprovedEmailUniqueCode != value)) {
                    _ApprovedEmailUniqueCode = value;

                    OnPropertyChanged("ApprovedEmailUniqueCode");

                }
            }
        }

        [DataMemberAttribute()]
        public string RejectedEmailUniqueCode {
            get {
                return _RejectedEmailUniqueCode;
            }
            set {
                if ((_RejectedEmailUniqueCode != value)) {
                    _RejectedEmailUniqueCode = value;

                    OnPropertyChanged("RejectedEmailUniqueCode");

                }
            }
        }

        #endregion

        #region Navigation Properties
        [DataMemberAttribute()]
        public Collection<ApprovalInstance> ApprovalInstances {
            get {
                return _ApprovalInstances;
            }
            set {
                if ((value != null)) {
                    _ApprovalInstances = value;
                }
            }
        }
		#endregion

        #region OnChange handlers
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private Collection<ApprovalInstance> _ApprovalInstances = new Collection<ApprovalInstance>();
    }
}
