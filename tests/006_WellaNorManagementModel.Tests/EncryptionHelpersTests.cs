using Xunit;

namespace WellaNor.ManagementModel.Tests
{
    public class EncryptionHelpersTests
    {
        /// <summary>
        /// A plain password that ends in '=' (as CredentialLogic passes it) is encrypted, not
        /// stored padded in clear, and decrypts back to itself.
        /// </summary>
        [Fact]
        public void PasswordEndingInEqualsIsEncrypted()
        {
            var encrypted = EncryptionHelpers.Encrypt("s3cret=");

            Assert.DoesNotContain("s3cret", encrypted);
            Assert.Equal("s3cret=", EncryptionHelpers.Decrypt(encrypted));
            Assert.Equal("s3cret", EncryptionHelpers.Decrypt(EncryptionHelpers.Encrypt("s3cret")));
        }
    }
}
