#region Using Directives

using System;

#endregion

namespace WellaNor.Web.Common.Models
{
    /// <summary>
    /// Attribute denoting which properties of a model should be bound from the Session in the ModelBinder.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class SessionPropertyBindAttribute : Attribute
    {
    }
}
