#pragma warning disable 1591

namespace WellaNor.UcsModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// There are no comments for ConnectionCredential in the schema.
    /// </summary>
    [DataServiceKey("CredentialID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable]
    [DataContract(IsReference=true)]
    public class ConnectionCredential : INotifyPropertyChanged
    {
        private Guid _CredentialID;

        [DataMember]
        public Guid CredentialID
        {
            get
            {
                return _CredentialID;
            }

            set
            {
                if (_CredentialID != value)
                {
                    _CredentialID = value;
                    OnPropertyChanged("CredentialID");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

#pragma warning restore 1591
