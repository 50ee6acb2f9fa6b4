/*
 * Checks that EncryptionHelpers round-trips text under a random key and gives different output for
 * the same input, and that ScramblerHelpers can be applied twice safely and passes through text
 * that is not scrambled.
 */
using System.Security.Cryptography;
using WellaNor.Common.Utils;
using Xunit;

namespace WellaNor.Common.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void EncryptWithKeyRoundTripsWithAFreshIvEachTime()
        {
            // The key length comes from KeySizeInBytes and is filled from the cryptographic random
            // generator, so it is never all zero.
            var key = new byte[EncryptionHelpers.KeySizeInBytes];
            new RNGCryptoServiceProvider().GetBytes(key);

            var first = EncryptionHelpers.Encrypt("s3cret value", key);
            var second = EncryptionHelpers.Encrypt("s3cret value", key);

            // The same text and key give different ciphertexts, yet both decrypt, so each call
            // adds its own random material.
            Assert.NotEqual(first, second);
            Assert.Equal("s3cret value", EncryptionHelpers.Decrypt(first, key));
            Assert.Equal("s3cret value", EncryptionHelpers.Decrypt(second, key));
            // Encrypting null returns an empty string rather than throwing.
            Assert.Equal(string.Empty, EncryptionHelpers.Encrypt(null, key));
        }

        [Fact]
        public void ScrambleRoundTripsAndLeavesPlainValuesAlone()
        {
            var scrambled = ScramblerHelpers.Scramble("password1");

            Assert.NotEqual("password1", scrambled);
            Assert.EndsWith("==", scrambled);
            // Scrambling already scrambled text returns it unchanged, so Scramble can be called
            // again on stored values.
            Assert.Equal(scrambled, ScramblerHelpers.Scramble(scrambled));
            Assert.Equal("password1", ScramblerHelpers.Unscramble(scrambled));
            // Text that is not in scrambled form comes back from Unscramble as it was.
            Assert.Equal("not scrambled", ScramblerHelpers.Unscramble("not scrambled"));
        }
    }
}
