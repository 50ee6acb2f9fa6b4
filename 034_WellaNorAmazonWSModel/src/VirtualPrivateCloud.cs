using System;
using System.ComponentModel;
using System.Data.Services.Common;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace WellaNor.AmazonWSModel
{
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    [Serializable()]
    [DataServiceKey("Id")]
    public class VirtualPrivateCloud : INotifyPropertyChanged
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
        public string CidrBlock
        {
            get
            {
                return _CidrBlock;
            }
            set
            {
                if (_CidrBlock != value)
                {
                    _CidrBlock = value;
                    OnPropertyChanged("CidrBlock");
                }
            }
        }
        private string _CidrBlock;
        
        [DataMember()]
        public string InstanceTenancy
        {
            get
            {
                return _InstanceTenancy;
            }
            set
            {
                if (_InstanceTenancy != value)
                {
                    _InstanceTenancy = value;
                    OnPropertyChanged("InstanceTenancy");
                }
            }
        }
        private string _InstanceTenancy;
        
        [DataMember()]
        public string AmazonVpcId
        {
            get
            {
                return _AmazonVpcId;
            }
            set
            {
                if (_AmazonVpcId != value)
                {
                    _AmazonVpcId = value;
                    OnPropertyChanged("AmazonVpcId");
                }
            }
        }
        private string _AmazonVpcId;
        
        [DataMember()]
        public string VpcState
        {
            get
            {
                return _VpcState;
            }
            set
            {
                if (_VpcState != value)
                {
                    _VpcState = value;
                    OnPropertyChanged("VpcState");
                }
            }
        }
        private string _VpcState;

        #endregion
        #region Navigation Properties
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.Subnet> Subnets
        {
            get
            {
                return _Subnets;
            }
            set
            {
                if (value != null)
                {
                    _Subnets = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.Subnet> _Subnets = new Collection<Subnet>();
        
        [DataMember()]
        public Collection<WellaNor.AmazonWSModel.SecurityGroup> SecurityGroups
        {
            get
            {
                return _SecurityGroups;
            }
            set
            {
                if (value != null)
                {
                    _SecurityGroups = value;
                }
            }
        }
        private Collection<WellaNor.AmazonWSModel.SecurityGroup> _SecurityGroups = new Collection<SecurityGroup>();
        
        [DataMember()]
        public WellaNor.AmazonWSModel.Region Region { get; set; }
        #endregion
        #region ChangeTracking
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
