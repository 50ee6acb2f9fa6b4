namespace WellaNor.ManagementModel.Common
{
    /// <summary>
    /// Specifies the contract that must be implemented by custom properties
    /// </summary>
    public interface ICustomProperty
    {
        #region Properties
        /// <summary>
        /// Gets or sets the ID of the property
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the property
        /// </summary>
        string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the current value of the property
        /// </summary>
        string PropertyValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this property is hidden
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this property is a runtime property
        /// </summary>
        bool IsRuntime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this property is encrypted
        /// </summary>
        bool IsEncrypted { get; set; }
        #endregion
    }
}
