/*
 * Holds one stored file as a serializable entity keyed by an integer Id, with a name, its raw
 * bytes, version text, a description, an integer revision and a creation time. Each property
 * setter writes its backing field and raises PropertyChanged only when the new value differs from
 * the stored one, so bound views or change trackers see one notification per real change. Nothing
 * checks the values or ties Version, Revision and CreatedAt together, so callers must set them
 * consistently.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Id is named as the data-service key, so clients identify and address an entity by that
    /// value. IsReference makes the data-contract serializer write a shared instance once and refer
    /// back to it rather than copy it.
    /// </summary>
    [global::System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
    [Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class File : INotifyPropertyChanged
    {
        #region Primitive Properties
        [DataMember()]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        private int _Id;
    
        [DataMember()]
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                if (_FileName != value)
                {
                    _FileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }
        private string _FileName;
    
        [DataMember()]
        public byte[] Content
        {
            get
            {
                return _Content;
            }
            set
            {
                // Arrays compare by reference here. Assigning a new array with identical bytes
                // still raises the event, while changing bytes inside the current array raises
                // nothing.
                if (_Content != value)
                {
                    _Content = value;
                    OnPropertyChanged("Content");
                }
            }
        }
        private byte[] _Content;
    
        [DataMember()]
        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                if (_Version != value)
                {
                    _Version = value;
                    OnPropertyChanged("Version");
                }
            }
        }
        private string _Version;
    
        [DataMember()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        private string _Description;
    
        [DataMember()]
        public int Revision
        {
            get
            {
                return _Revision;
            }
            set
            {
                if (_Revision != value)
                {
                    _Revision = value;
                    OnPropertyChanged("Revision");
                }
            }
        }
        private int _Revision;
    
        [DataMember()]
        public global::System.DateTime CreatedAt
        {
            get
            {
                return _CreatedAt;
            }
            set
            {
                if (_CreatedAt != value)
                {
                    _CreatedAt = value;
                    OnPropertyChanged("CreatedAt");
                }
            }
        }
        private global::System.DateTime _CreatedAt;
        #endregion
        #region Changed Methods
    
        public event PropertyChangedEventHandler PropertyChanged;
    
        /// <summary>
        /// Every setter passes its own property name as a literal, so renaming a property needs the
        /// matching string changed too, or listeners will watch the wrong name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
