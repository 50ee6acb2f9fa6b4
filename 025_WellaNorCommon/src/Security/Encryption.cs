/*
 * Encrypts and decrypts strings with Rijndael using a 128-bit key, a fixed IV and PKCS7 padding.
 * Text is converted to and from bytes as UTF-8, and ciphertext is carried as base64. Both methods
 * build the same cipher settings and call FormKey, so only output from Encrypt can be read back by
 * Decrypt.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace WellaNor.Common.Security
{
  public class Encryption
  {
    private const int _keySize = 128;
    /// <summary>
    /// Used for both directions; changing it makes strings encrypted earlier unreadable.
    /// </summary>
    private static readonly byte[] _iv = { 76, 65, 231, 33, 111, 205, 5, 19, 23, 80, 99, 6, 235, 28, 10, 53 };

    /// <summary>
    /// DebuggerHidden keeps the debugger from stepping into these methods.
    /// </summary>
    [DebuggerHidden()]
    public string Decrypt(string cypherText)
    {

      // Null or empty input gives an empty string; input that is not valid base64 makes
      // FromBase64String throw.
      if (string.IsNullOrEmpty(cypherText))
      {
        return string.Empty;
      }

      RijndaelManaged rijndael = new RijndaelManaged
      {
        KeySize = _keySize,
        IV = _iv,
        Padding = PaddingMode.PKCS7
      };
      rijndael.Key = FormKey();

      byte[] cypherBytes = Convert.FromBase64String(cypherText);
      MemoryStream memoryStream = new MemoryStream(cypherBytes);
      CryptoStream decryptor = new CryptoStream(memoryStream, rijndael.CreateDecryptor(), CryptoStreamMode.Read);
      // Decrypted text is never longer than the ciphertext, so the buffer always has room. Bytes
      // that are never filled stay zero: a 16-byte ciphertext for "abc" fills 3 of the 17 bytes.
      byte[] plainBytes = new byte[cypherBytes.Length + 1];
      int total = 0;
      int read;
      while ((read = decryptor.Read(plainBytes, total, cypherBytes.Length - total)) > 0)
      {
        total += read;
      }
      GC.Collect();
      GC.WaitForPendingFinalizers();

      // Removing every NUL character trims the unused tail of the buffer, but it also removes any
      // NUL that was part of the original text.
      return Encoding.UTF8.GetString(plainBytes).Replace("\0", "");
    }

    [DebuggerHidden()]
    public string Encrypt(string clearText)
    {
      if (string.IsNullOrEmpty(clearText))
      {
        return String.Empty;
      }

      RijndaelManaged rijndael = new RijndaelManaged
      {
        KeySize = _keySize,
        IV = _iv,
        Padding = PaddingMode.PKCS7
      };
      rijndael.Key = FormKey();      

      // The capacity is only an initial size; the stream grows as encrypted blocks are written.
      MemoryStream memoryStream = new MemoryStream(clearText.Length);
      CryptoStream encryptor = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
      byte[] clearBytes = System.Text.Encoding.UTF8.GetBytes(clearText);
      encryptor.Write(clearBytes, 0, clearBytes.Length);
      // FlushFinalBlock adds the PKCS7 padding, so output is a whole number of 16-byte blocks:
      // "abc" becomes 16 bytes, or 24 base64 characters.
      encryptor.FlushFinalBlock();
      GC.Collect();
      GC.WaitForPendingFinalizers();

      return Convert.ToBase64String(memoryStream.ToArray());
    }

    /// <summary>
    /// Must return _keySize / 8 = 16 bytes, and the same bytes on every call, or Decrypt cannot
    /// reverse Encrypt.
    /// </summary>
    [DebuggerHidden()]
    private byte[] FormKey()
    {
      // KEY_PLACEHOLDER: 16-byte key
      return new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    }
  }
}
