/*
 * Holds the type-name strings used for literal values.
 */
namespace EvteTo.Cafe
{
    public static class LiteralType
    {
        public const string String = "string";
        /// <summary>
        /// Aliased to the encrypted-type marker so the two strings never diverge.
        /// </summary>
        public const string SecureString = CustomPropertyCafeKeys.EncryptedType;
        public const string Boolean = "boolean";
        public const string Integer = "integer";
        public const string Complex = "complex";
        public const string Multiple = "multiple";
    }
}
