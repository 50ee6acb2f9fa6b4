/*
 * Decrypts a small RSA-encrypted file. DecryptFile reads at most the first 1024 bytes, DecryptData
 * loads an XML private key from the key file and decrypts them, and the plaintext is turned into
 * an ASCII string. The provider and the last output are static, so every instance shares one RSA
 * key and each call replaces it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WellaNor.Common.Security
{
    public class DecryptClass
    {

        static byte[] OutputMsg = null;
        static RSACryptoServiceProvider RSAProvider = new RSACryptoServiceProvider();

        private byte[] DecryptData(byte[] Data, string keyFile)
        {

            StreamReader sr = new StreamReader(keyFile);
            string privatekey = sr.ReadToEnd();
            RSAProvider.FromXmlString(privatekey);
            sr.Close();
            // Passing false selects PKCS#1 v1.5 padding instead of OAEP.
            OutputMsg = RSAProvider.Decrypt(Data, false);
            return OutputMsg;
        }

        public string DecryptFile(string fileToRead, string keyFile)
        {
            int BUFFER_SIZE = 1024;
            string credentialFromEncryptedFile = "";

            try
            {

                using (Stream CredentialStream = File.OpenRead(fileToRead))
                {
                    BinaryReader reader = new BinaryReader(CredentialStream);
                    byte[] Bytes = reader.ReadBytes(BUFFER_SIZE);

                    string Str1 = System.Text.Encoding.ASCII.GetString(DecryptData(Bytes, keyFile));
                    credentialFromEncryptedFile = Str1;


                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or a wrong key, is printed to the console,
                // and the method returns the empty string it started with.
                Console.WriteLine(ex.Message);
            }
            return credentialFromEncryptedFile;
        }
    }


}
