namespace WellaNor.Repository.Runtime.RepositoryModel
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    [Serializable()]
    [DataContract(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="Timeout")]
    [System.CodeDom.Compiler.GeneratedCode("WellaNor.Repository", "0.0.0.0")]
    public class Timeout : EntityObject
    {
        private Int64 _Id;
        private Byte[] _Data;
        private DateTime _DueTime;
        private String _OwnerId;

        public static Timeout CreateTimeout(Int64 id, Byte[] data, DateTime dueTime, String ownerId)
        {
            Timeout timeout = new Timeout();
            timeout.Id = id;
            timeout.Data = data;
            timeout.DueTime = dueTime;
            timeout.OwnerId = ownerId;
            return timeout;
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public Int64 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Byte[] Data
        {
            get
            {
                return StructuralObject.GetValidValue(_Data);
            }
            set
            {
                ReportPropertyChanging("Data");
                _Data = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Data");
            }
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public DateTime DueTime
        {
            get
            {
                return _DueTime;
            }
            set
            {
                ReportPropertyChanging("DueTime");
                _DueTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DueTime");
            }
        }
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public String OwnerId
        {
            get
            {
                return _OwnerId;
            }
            set
            {
                ReportPropertyChanging("OwnerId");
                _OwnerId = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("OwnerId");
            }
        }
    }
}
