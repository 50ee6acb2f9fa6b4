using System;
using System.ComponentModel;
using System.Data.Services.Common;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace WellaNor.AmazonWSModel
{
    [GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataContract(IsReference=true)]
    [Serializable()]
    [DataServiceKey("Id")]
    public class ElasticLoadBalancerInstanceState : INotifyPropertyChanged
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

        #endregion
        #region Navigation Properties
        
        [DataMember()]
        public WellaNor.AmazonWSModel.Instance Instance { get; set; }
        
        [DataMember()]
        public WellaNor.AmazonWSModel.ElasticLoadBalancer ElasticLoadBalancer { get; set; }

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
