/*
 * Carries the name and value of a property to add to request RequestId.
 */
using System;

namespace WellaNor.ManagementModel.Common.Requests
{
    public class AddRequestPropertyRequest
    {
        public Guid RequestId { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
