using System;
#if !REFERERENCE_STC_NO_COMPILE
using System.Net.Http;

namespace EvteTo.Cafe
{
    public class HorizonRegisterSolutionUser : RegisterSolutionUserBase
    {
        public HorizonRegisterSolutionUser(RegistrationData registrationData)
        {
            this.RegistrationData = registrationData;
        }

        public override string FormatPassedUserSecret(System.Security.Cryptography.X509Certificates.X509Certificate2 solutionUserSecret)
        {
            return WellaNor.Common.Certificates.GetSecretFromCertificate(solutionUserSecret);
        }
    }

    public class SSO2RegisterSolutionUser : RegisterSolutionUserBase
    {
        public SSO2RegisterSolutionUser(RegistrationData registrationData)
        {
            this.RegistrationData = registrationData;
        }

        public override string FormatPassedUserSecret(System.Security.Cryptography.X509Certificates.X509Certificate2 solutionUserSecret)
        {
            return Convert.ToBase64String(solutionUserSecret.GetRawCertData());
        }
    }
}
#endif
