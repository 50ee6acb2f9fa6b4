namespace EvteTo.Cafe
{
    /// <summary>
    /// CAFE specific keywords used in a custom property data structure. These keywords are not supported by vCAC.
    /// </summary>
    public static class CustomPropertyCafeKeys 
    {
        /// <summary>
        /// Identifies custom property key. Not supported by vCAC.
        /// </summary>
        public const string KeyId = "id";
        /// <summary>
        /// Identifies custom property value. Cafe uses this value for <see cref="EvteTo.Cafe.NotificationTypes.NotificationObject"/>
        /// </summary>
        public const string KeyValue = "value";
        /// <summary>
        /// Identifies a secure string. This should be used with a type of <see cref="EncryptedType"/>
        /// to securely store a password.
        /// </summary>
        public const string Encrypted = "encrypted";
        /// <summary>
        /// Value to use in conjunction <see cref="Encrypted"/> to identify a secure string.
        /// </summary>
        public const string EncryptedType = "secureString";
        /// <summary>
        /// If this key is provided, vCAC will prompt users for password.
        /// </summary>
        public const string PromptUser = "prompt-user";
    }
}
