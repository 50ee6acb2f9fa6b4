/*
 * Exception carrying an XmlLicenseFailureReason; the license wrapper throws it with a reason when
 * loading, signature or product checks fail, and the helper methods catch it to return false.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.LicensingModel
{
   [Serializable]
   public class XmlLicenseException : Exception
   {
      public XmlLicenseException()
      {
      }

      public XmlLicenseException(XmlLicenseFailureReason reason)
      {
         this.FailureReason = reason;
      }

      public XmlLicenseException(string message)
         : base(message)
      {
      }

      public XmlLicenseException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected XmlLicenseException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }

      /// <summary>
      /// Stays NoFailure, the enum default, unless the reason constructor is used.
      /// </summary>
      public XmlLicenseFailureReason FailureReason { get; private set; }

      public override void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         base.GetObjectData(info, context);
      }
   }
}
