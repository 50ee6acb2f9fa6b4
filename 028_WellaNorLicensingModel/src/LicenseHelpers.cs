using System;
using System.Linq;
using System.IO;

namespace WellaNor.LicensingModel
{
   public static class LicenseHelpers
   {
      /// <summary>
      /// Determine if a wellaNor xml license is valid.
      /// </summary>
      /// <param name="path">License path.</param>
      /// <param name="productName">Product name.</param>
      /// <param name="productVersion">Product version.</param>
      /// <returns>True if the license is valid.</returns>
      public static bool IsValid(string path, string productName, string productVersion)
      {
         // Only XmlLicenseException is caught. I/O errors, a bad Base64 signature or a missing
         // embedded key still propagate to the caller.
         try
         {
            if (!File.Exists(path))
               return false;

            // The loaded licence is discarded. Only whether loading throws decides the result.
            LoadLicenseFromFile(path, productName, productVersion);
            return true;
         }
         catch (XmlLicenseException)
         {
         }

         return false;
      }

      /// <summary>
      /// Determine if the license is for a valid feature.
      /// </summary>
      /// <param name="featureName">Name of the feature.</param>
      /// <param name="path">The path of the license.</param>
      /// <param name="productName">The product name that we expect.</param>
      /// <param name="productVersion">The product version we expect.</param>
      /// <returns>True if the license is valid for a feature.</returns>
      public static bool IsLicensedFeature(string featureName, string path, string productName, string productVersion)
      {
         XmlLicenseWrapper license = null;
         int copies = 0;

         try
         {
            if (!File.Exists(path))
               return false;

            license = LoadLicenseFromFile(path, productName, productVersion);
            // Feature names must match the element text exactly and case-sensitively. A feature
            // listed several times counts the same as listed once.
            copies = license.XmlLicense.product.feature.Count(f => f.Value.Equals(featureName));
         }
         catch (XmlLicenseException)
         {
            return false;
         }

         // Any match is enough, since only whether the count is positive matters.
         if (copies <= 0)
            return false;

         return true;
      }

      /// <summary>
      /// Opens, deserializes, verifies the signature and checks the product in one step. The stream
      /// is closed before returning, so the wrapper keeps only the deserialized object.
      /// </summary>
      private static XmlLicenseWrapper LoadLicenseFromFile(string path, string productName, string productVersion)
      {
         XmlLicenseWrapper license = null;

         using (Stream licenseStream = File.OpenRead(path))
         {
            license = new XmlLicenseWrapper(productName, productVersion);
            license.Initialize(licenseStream);
         }

         return license;
      }
   }


}
