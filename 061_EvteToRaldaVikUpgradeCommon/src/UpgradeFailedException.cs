namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Upgrade failed exception class.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable", Justification = "Internal class, not serializable by purpose")]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Used only internally, does not make sense")]
    public class UpgradeFailedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeFailedException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="errorCode">The error code.</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Not exposed")]
        public UpgradeFailedException(string message, UpgradeErrorCode errorCode = UpgradeErrorCode.General)
            : base(message)
        {
            // The error code is fixed at construction; the setter is private, so callers can read
            // it but not change it.
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeFailedException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The exception.</param>
        public UpgradeFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeFailedException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The exception.</param>
        /// <param name="errorCode">The error code.</param>
        public UpgradeFailedException(string message, Exception innerException, UpgradeErrorCode errorCode)
            : base(message, innerException)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public UpgradeErrorCode ErrorCode { get; private set; }
    }
}
