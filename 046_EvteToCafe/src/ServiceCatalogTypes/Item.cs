using Newtonsoft.Json;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.ServiceCatalogTypes
{
    /// <summary>
    /// Specifies a principal type.  
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass",
        Justification = "Inner enum.")]
    public enum PrincipalType 
    {
        /// <summary>
        /// Specifies qualified group type.
        /// </summary>
        [Description("GROUP")]
        Group,

        /// <summary>
        /// Specifies qualified user type.
        /// </summary>
        [Description("USER")]
        User,
    }

    /// <summary>
    /// Specifies the publish status of an template or item.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass",
        Justification = "Inner enum.")]
    public enum PublishStatus 
    {
        /// <summary>
        /// Specifies that item publish status has not yet been set during item creation or cloning.
        /// Backend defaults unpublished to True but requires it be set.
        /// </summary>
        [Description("STAGING")]
        Staging,

        /// <summary>
        /// Specifies that item is published to all associated users.
        /// </summary>
        [Description("PUBLISHED")]
        Published,

        /// <summary>
        /// Specifies that item is no longer available for ordering and can not be updated. Previous requests 
        /// will not be deleted when an item is retired.
        /// </summary>
        [Description("RETIRED")]
        Retired,

        /// <summary>
        /// Specifies that item will no longer be available for ordering, previous requests will be deleted.
        /// </summary>
        [Description("DELETED")]
        Deleted,
    }

    /// <summary>
    /// Specifies the completion state of a request.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass",
        Justification = "Inner enum.")]
    public enum RequestCompletionState 
    {
        /// <summary>
        /// Specifies that the request was Successful.
        /// </summary>
        [Description("SUCCESSFUL")]
        Successful,

        /// <summary>
        /// Specifies that the request was PartiallySuccessful.
        /// </summary>
        [Description("PARTIALLY_SUCCESSFUL")]
        PartiallySuccessful,

        /// <summary>
        /// Specifies that the request Failed.
        /// </summary>
        [Description("FAILED")]
        Failed,
    }

    /// <summary>
    /// Specifies the status of a catalog entity (such as a catalog service or catalog item).
    /// </summary>
    public enum Status 
    {
        /// <summary>
        /// Specifies the entity is active.
        /// </summary>
        [Description("ACTIVE")]
        Active,

        /// <summary>
        /// Specifies the entity is retired.
        /// </summary>
        [Description("RETIRED")]
        Retired,
        
        /// <summary>
        /// Specifies the entity is inactive.
        /// </summary>
        [Description("INACTIVE")]
        Inactive,
    }

    /// <summary>
    /// Specifies the types of time units that can be used when specifying the time unit type in a cost metric.
    /// </summary>
    public enum TimeUnitType
    {
        /// <summary>
        /// The Description text is the wire value; the numbers give the order from smallest unit to
        /// largest.
        /// </summary>
        [Description("MILLISECONDS")]
        Milliseconds = 0,
        
        [Description("SECONDS")]
        Seconds = 1,
        
        [Description("MINUTES")]
        Minutes = 2,
        
        [Description("HOURS")]
        Hours = 3,
        
        [Description("DAYS")]
        Days = 4,
        
        [Description("WEEKS")]
        Weeks = 5,
        
        [Description("MONTHS")]
        Months = 6,
        
        [Description("YEARS")]
        Years = 7,
    }
}
