/*
 * Holds one member name, its delegate names and a Guid identifying the delegation.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Web.Common.Models
{
    public class RoleDelegation
    {
        public Guid DelegateId { get; set; }

        public IEnumerable<string> Delegates { get; set; }

        public string Member { get; set; }
    }
}
