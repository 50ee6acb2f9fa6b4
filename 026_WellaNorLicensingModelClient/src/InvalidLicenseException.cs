/*
 * Exception carrying a LicenseFailureReason, whose message is built from the reason's string value
 * used as a format pattern.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace WellaNor.Licensing.Model.Client
{
  [Serializable]
  public class InvalidLicenseException : Exception
  {
    public InvalidLicenseException()
    {
    }

    /// <summary>
    /// args fill the pattern's placeholders in order; the other constructors leave FailureReason at
    /// its default value.
    /// </summary>
    public InvalidLicenseException(LicenseFailureReason reason, params string[] args)
      : base(FormatErrorMessage(reason, args))
    {
      FailureReason = reason;
    }


    public InvalidLicenseException(string message)
      : base(message)
    {
    }


    public InvalidLicenseException(string message, Exception innerException)
      : base(message, innerException)
    {
    }


    protected InvalidLicenseException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    public LicenseFailureReason FailureReason { get; private set; }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// The reason's StringValueAttribute text is the composite format string, e.g. a pattern
    /// containing {0} given one path argument yields a message with that path in place of {0}.
    /// </summary>
    private static string FormatErrorMessage(LicenseFailureReason reason, params string[] args)
    {
      return String.Format(CultureInfo.CurrentCulture, reason.GetStringValue(), args);
    }
  }
}
