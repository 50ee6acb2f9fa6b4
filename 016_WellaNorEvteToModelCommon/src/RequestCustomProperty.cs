namespace WellaNor.EvteToModel.Common
{
    /// <summary>
    /// A class for a custom property
    /// </summary>
    [System.Serializable]
    public class RequestCustomProperty
    {
        /// <summary>
        /// Serializable but not a data contract, so all public properties travel with the owning
        /// adapter or volume.
        /// </summary>
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
        public bool IsHidden { get; set; }
        public bool IsRuntime { get; set; }
        public bool IsEncrypted { get; set; }
    }
}
