using System;

namespace WellaNor.Repository
{
    /// <summary>
    /// Tells CDK whether a model is visible by CDK or not. Model will be generated only if value is true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class CdkVisibleAttribute : System.Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">true if the model is visible by CDK</param>
        public CdkVisibleAttribute(bool value)
        {
            // Only the constructor sets this value, so it cannot change after the attribute is
            // created.
            this.Value = value;
        }

        /// <summary>
        /// Get and set value
        /// </summary>
        public bool Value
        {
            get;
            private set;
        }
    }
}
