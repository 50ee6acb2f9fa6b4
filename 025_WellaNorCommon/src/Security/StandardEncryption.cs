/*
 * Wraps Encryption so that every encrypted value ends in "=", and uses that trailing marker to
 * tell whether a string is encrypted.
 */
using System;

namespace WellaNor.Common.Security
{
  public class StandardEncryption
  {
    private Encryption _encryptor = new Encryption();

    public Encryption Encryptor
    {
      get
      { return _encryptor; }
    }

    public string Encrypt(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return string.Empty;
      }

      // A value that already ends in "=" is treated as encrypted and returned as it is. Otherwise
      // the base64 result is padded to end in "==": 64 characters with no padding become 66, and
      // 44 characters ending in "=" become 45.
      string encrypted = value;
      if (!encrypted.EndsWith("="))
      {
        encrypted = Encryptor.Encrypt(value);
        if (!encrypted.EndsWith("=="))
        {
          encrypted += encrypted.EndsWith("=") ? "=" : "==";
        }
      }
      return encrypted;

    }

    public string Decrypt(string value)
    {
      string decrypted = value;
      if (decrypted.Length >= 4)
      {
        if (decrypted.EndsWith("="))
        {
          // Dropping length % 4 characters removes the added marker, for example 66 becomes 64 and
          // 45 becomes 44. Values shorter than 4 characters, or not ending in "=", are returned
          // unchanged.
          int length = decrypted.Length % 4;
          decrypted = decrypted.Substring(0, decrypted.Length - length);

          decrypted = Encryptor.Decrypt(decrypted);
        }
      }

      return decrypted;
    }
  }
}
