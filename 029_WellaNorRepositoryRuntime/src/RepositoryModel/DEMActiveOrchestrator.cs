/*
 * Represents one active-orchestrator record tied to a single DEM, holding only its key and an
 * optional time at which task processing started. CreateDEMActiveOrchestrator sets the key alone,
 * because every other scalar column is nullable. The DEM link is reachable two ways: DEM reads and
 * writes the related object, while DEMReference exposes the underlying EntityReference that both
 * properties share.
 */
namespace WellaNor.Repository.Runtime.RepositoryModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Serialization;
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="DEMActiveOrchestrator")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    public class DEMActiveOrchestrator : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DEMActiveOrchestrator object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static DEMActiveOrchestrator CreateDEMActiveOrchestrator(global::System.Int32 id)
        {
            // The related DEM is not set here, so it reads null until DEM or DEMReference is
            // assigned.
            DEMActiveOrchestrator dEMActiveOrchestrator = new DEMActiveOrchestrator();
            dEMActiveOrchestrator.Id = id;
            return dEMActiveOrchestrator;
        }
        #endregion
        #region Primitive Properties
        private global::System.Int32 _Id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // The equal-value guard keeps a repeated key assignment from being reported as a
                // change.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        private global::System.Nullable<global::System.DateTime> _StartedProcessingTasksDatetime;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.Nullable<global::System.DateTime> StartedProcessingTasksDatetime
        {
            get
            {
                return _StartedProcessingTasksDatetime;
            }
            set
            {
                this.ReportPropertyChanging("StartedProcessingTasksDatetime");
                // Null means no processing start time is stored; any DateTime value passes through
                // SetValidValue unchanged.
                this._StartedProcessingTasksDatetime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("StartedProcessingTasksDatetime");
            }
        }

        #endregion

        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_DEMActiveOrchestrator_DEMs_DEMId", "DEM")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public DEM DEM
        {
            get
            {
                // Reads Value of the reference end, which is null when no DEM is linked to this
                // record or it has not been loaded, so callers must check before use.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DEM>("WellaNor.Repository.RepositoryModel.FK_DEMActiveOrchestrator_DEMs_DEMId", "DEM").Value;
            }
            // Assigning through Value lets the relationship manager add or replace the link, and
            // DEM.DEMActiveOrchestrators sees the change because both name the same association;
            // assigning null removes the link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DEM>("WellaNor.Repository.RepositoryModel.FK_DEMActiveOrchestrator_DEMs_DEMId", "DEM").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<DEM> DEMReference
        {
            get
            {
                // Returns the EntityReference itself, which carries the related key and a Load
                // method even when the DEM object is absent; BrowsableAttribute(false) hides it
                // from property grids.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DEM>("WellaNor.Repository.RepositoryModel.FK_DEMActiveOrchestrator_DEMs_DEMId", "DEM");
            }
            set
            {
                // Null is ignored; a non-null reference is attached with
                // InitializeRelatedReference, as during deserialization.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<DEM>("WellaNor.Repository.RepositoryModel.FK_DEMActiveOrchestrator_DEMs_DEMId", "DEM", value);
                }
            }
        }

        #endregion

    }
}
