/*
 * Contract for three nullable timestamps (created, updated, deleted) that callers can read and
 * set.
 */
using System;

namespace WellaNor.VMPS.Model
{
#pragma warning disable 1591
    public interface IHasTrackingTime
    { 
        DateTime? CreatedAt { get; set; }

        DateTime? UpdatedAt { get; set; }

        DateTime? DeletedAt { get; set; }
    }
#pragma warning restore 1591
}
