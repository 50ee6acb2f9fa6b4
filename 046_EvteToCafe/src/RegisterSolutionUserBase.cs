/*
 * Gives solution-user registration its shared steps. It creates a self-signed certificate as the
 * user's secret and records that certificate with the user and service ids in RegistrationData.
 * Subclasses supply how the secret is formatted.
 */
using WellaNor.Common;
using System;
using System.Security.Cryptography.X509Certificates;

namespace EvteTo.Cafe
{
   public abstract class RegisterSolutionUserBase
   {
      protected RegistrationData RegistrationData { get; set; }

      public static X509Certificate2 GenerateSecret(string solutionUserName)
      {
         // 1826 days is five 365-day years plus one leap day.
         var certificateValidityPeriod = TimeSpan.FromDays(1826);
         return Certificates.CreateSelfSignedCertificate(solutionUserName, certificateValidityPeriod);
      }

      public void StoreSolutionUserData(
         Guid solutionUserId,
         X509Certificate solutionUserSecret,
         Guid componentServiceId)
      {
         // RegistrationData has to be assigned, normally by a subclass, before this call. The
         // argument order here is secret, service id, user id.
         this.RegistrationData.AddSolutionInfo(solutionUserSecret, componentServiceId, solutionUserId);
      }

      public abstract string FormatPassedUserSecret(X509Certificate2 solutionUserSecret);
   }
}
