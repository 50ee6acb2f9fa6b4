namespace WellaNor.Common.Utils
{
    using System;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// This class can be used to calculated the hash value from given value based on different algorithm.
    /// </summary>
    public sealed class HashHelpers
    {
        /// <summary>
        /// The constructor is private and every member is static, so the class cannot be
        /// instantiated.
        /// </summary>
        private HashHelpers()
        {
        }

        /// <summary>
        /// GetMurmurHash() Given a value return the hash value of string based on MurmurHash3 algorithm.
        /// <para />
        /// Note: This function should be backward compatible with existing Murmur hash code implementation written in Java.
        /// </summary>
        /// <param name="value">A string that needs to be hashed</param>
        /// <returns>A hash value string</returns>
        public static string GetMurmurHash(string value)
        {
            // The seed is 0, so callers of the string overload cannot change it. Any change to the
            // seed or the encoding changes every stored hash.
            byte[] hash = GetMurmurHash(Encoding.UTF8.GetBytes(value), 0);

            // Bitconverter.ToString has dash - in the result. 
            // We want the same ouput as java HexBinaryAdapter.
            return ToHexString(hash);
        }

        /// <summary>
        /// GetMurmurHash() Given the value return MurmurHash3 Hash of value
        /// <para />
        /// Note: This function should be backward compatible with existing Murmur hash code implementation written in Java.
        /// </summary>
        /// <param name="value">value to be hashed</param>
        /// <param name="seed">seed to initialize the hash algorithm</param>
        /// <returns>Hash value</returns>
        public static byte[] GetMurmurHash(byte[] value, long seed)
        {
            // Hashes the whole array. A null array throws here, before the hash object is created.
            return GetMurmurHash(value, seed, 0, value.Length);
        }

        /// <summary>
        /// GetMurmurHash() Given the value return MurmurHash3 Hash of value
        /// <para />
        /// Note: This function should be backward compatible with existing Murmur hash code implementation written in Java.
        /// </summary>
        /// <param name="value">value to be hashed</param>
        /// <param name="seed">seed to initialize the hash algorithm</param>
        /// <param name="offset">Start offset to hash</param>
        /// <param name="length">Length of value to hash</param>
        /// <returns>Hash value</returns>
        public static byte[] GetMurmurHash(byte[] value, long seed, int offset, int length)
        {
            byte[] result = null;
            using (MurmurHash3 murmur = new MurmurHash3())
            {
                // A negative seed is reinterpreted bit for bit as a ulong. For example, -1 becomes
                // 0xFFFFFFFFFFFFFFFF, which keeps the same 64 bits that a Java long seed would
                // carry.
                murmur.Seed = (ulong)seed;
                // ComputeHash makes one HashCore call followed by HashFinal, which the state reset
                // in HashCore relies on.
                result = murmur.ComputeHash(value, offset, length);
            }

            return result;
        }

        /// <summary>
        /// GetSha1Hash() Given a value return the hash of value based on Sha1 algorithm.
        /// </summary>
        /// <param name="value">A string that needs to be hashed</param>
        /// <returns>A hash value string</returns>
        public static string GetSha1Hash(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            // The string is hashed as UTF-8 bytes, so non-ASCII text hashes by its multi-byte
            // encoding rather than by UTF-16 code units.
            byte[] hash = GetSha1Hash(bytes, 0, bytes.Length);

            // Bitconverter.ToString has dash - in the result. 
            // We want the same ouput as java HexBinaryAdapter.
            return ToHexString(hash);
        }

        /// <summary>
        /// GetSha1Hash() Given a value return the hash value based on Sha1 algorithm.
        /// <para />
        /// Note: This function should be backward compatible with existing Sha1 hash code implementation written in Java.
        /// </summary>
        /// <param name="value">A byte array that needs to be hashed</param>
        /// <param name="offset">Start offset to hash</param>
        /// <param name="length">Length of value to hash</param>
        /// <returns>A hash value in byte array</returns>
        public static byte[] GetSha1Hash(byte[] value, int offset, int length)
        {
            byte[] result = null;
            using (SHA1 sha = SHA1.Create())
            {
                // The result is always 20 bytes, which ToHexString turns into 40 hex characters.
                result = sha.ComputeHash(value, offset, length);
            }

            return result;
        }

        /// <summary>
        /// Converts Hash Value to Hex String
        /// </summary>
        /// <param name="hashValue">Hash value</param>
        /// <returns>Hex string of Hash value</returns>
        private static string ToHexString(byte[] hashValue)
        {
            StringBuilder hexString = new StringBuilder();

            foreach (byte b in hashValue)
            {
                // X2 with the invariant culture gives exactly two uppercase digits per byte. For
                // example, 0x0A becomes "0A" and never "a".
                hexString.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }

            return hexString.ToString();
        }

        /// <summary>
        /// MurmurHash3 implementation. 
        /// http://en.wikipedia.org/wiki/MurmurHash
        /// http://smhasher.googlecode.com/svn/trunk
        /// </summary>
        private class MurmurHash3 : HashAlgorithm
        {
            /// <summary>
            /// Murmur hash's first constant
            /// </summary>
            private const ulong C1 = 0x87c37b91114253d5L;

            /// <summary>
            /// Murmur hash's first intermediate calculation constant
            /// </summary>
            private const ulong C2 = 0x4cf5ad432745937fL;

            private ulong h1;
            private ulong h2;

            /// <summary>
            /// Gets or sets a seed value that initializes the hash algorithm.
            /// </summary>
            public ulong Seed { get; set; }

            /// <summary>
            /// Gets the size, in bits, of the computed hash code.
            /// </summary>  
            public override int HashSize
            {
                // 128 bits matches the 16-byte array built in HashFinal from the two 64-bit halves
                // h1 and h2.
                get { return 128; }
            }

            /// <summary>
            /// Initializes an implementation of the HashAlgorithm class.
            /// </summary>
            public override void Initialize()
            {
            }

            /// <summary>
            /// Routes writes to the computed hash into the appropriate computation method.
            /// </summary>
            /// <param name="array">The input to compute the hash code for.</param>
            /// <param name="offset">The offset into the byte array from which to begin using data.</param>
            /// <param name="len">The number of bytes in the byte array to use as data.</param>
            protected override void HashCore(byte[] array, int offset, int len)
            {
                // The data is neither copied nor modified. All reads are offset relative to this
                // array.
                byte[] data = array;

                // The main loop takes 16-byte blocks. For example, len 37 gives 2 blocks and
                // leaves 5 tail bytes.
                int nblocks = len / 16;
                // State is reset from Seed on every call, so the result depends only on the bytes
                // passed in this one call.
                this.h1 = this.Seed;
                this.h2 = this.Seed;

                ulong k1 = 0;
                ulong k2 = 0;

                for (int i = 0; i < nblocks; i++)
                {
                    // BitConverter reads in the machine's byte order. On the little-endian
                    // platforms .NET Framework runs on, this gives the little-endian block layout
                    // MurmurHash3 x64 uses.
                    k1 = BitConverter.ToUInt64(data, offset + (i * 16));
                    k2 = BitConverter.ToUInt64(data, offset + (i * 16) + 8);

                    // Steps for the first 8 bytes of each block: multiply by C1, rotate by 31,
                    // then multiply by C2, in that order. Reordering them changes every hash.
                    k1 *= C1;
                    k1 = RotateLeft64(k1, 31);
                    k1 *= C2;

                    this.h1 ^= k1;
                    this.h1 = RotateLeft64(this.h1, 27);
                    this.h1 += this.h2;
                    // The added constants and the multiply by 5 are fixed parts of the algorithm,
                    // and overflow wraps because the code is unchecked.
                    this.h1 = (this.h1 * 5) + 0x52dce729;

                    // The second half of each block uses the constants in the opposite order (C2,
                    // then C1) and rotates by 33 instead of 31.
                    k2 *= C2;
                    k2 = RotateLeft64(k2, 33);
                    k2 *= C1;

                    this.h2 ^= k2;
                    this.h2 = RotateLeft64(this.h2, 31);
                    // h2 mixes in the h1 value that was just updated, so the h1 steps must stay
                    // ahead of the h2 steps within each block.
                    this.h2 += this.h1;
                    this.h2 = (this.h2 * 5) + 0x38495ab5;
                }

                // offset2 points at the first tail byte that a full block did not consume. For
                // example, offset 0 with len 37 gives offset2 32.
                int offset2 = offset + (nblocks * 16);
                k1 = 0;
                k2 = 0;

                // The tail length is in the range 0 to 15. Cases fall through downward so every
                // lower byte is also mixed in. A tail of 0 skips straight to finalization.
                switch (len & 15)
                {
                    case 15:
                        // Tail bytes 8 to 14 fill k2 as little-endian: byte 8 in the low bits,
                        // byte 14 at shift 48.
                        k2 ^= (ulong)data[offset2 + 14] << 48;
                        goto case 14;
                    case 14:
                        k2 ^= (ulong)data[offset2 + 13] << 40;
                        goto case 13;
                    case 13:
                        k2 ^= (ulong)data[offset2 + 12] << 32;
                        goto case 12;
                    case 12:
                        k2 ^= (ulong)data[offset2 + 11] << 24;
                        goto case 11;
                    case 11:
                        k2 ^= (ulong)data[offset2 + 10] << 16;
                        goto case 10;
                    case 10:
                        k2 ^= (ulong)data[offset2 + 9] << 8;
                        goto case 9;
                    case 9:
                        // k2 is mixed into h2 only once all its tail bytes have been gathered, and
                        // only when the tail is longer than 8 bytes.
                        k2 ^= (ulong)data[offset2 + 8];
                        k2 *= C2;
                        k2 = RotateLeft64(k2, 33);
                        k2 *= C1;
                        this.h2 ^= k2;
                        goto case 8;
                    case 8:
                        // Tail bytes 0 to 7 fill k1 the same way, with byte 7 at shift 56.
                        k1 ^= (ulong)data[offset2 + 7] << 56;
                        goto case 7;
                    case 7:
                        k1 ^= (ulong)data[offset2 + 6] << 48;
                        goto case 6;
                    case 6:
                        k1 ^= (ulong)data[offset2 + 5] << 40;
                        goto case 5;
                    case 5:
                        k1 ^= (ulong)data[offset2 + 4] << 32;
                        goto case 4;
                    case 4:
                        k1 ^= (ulong)data[offset2 + 3] << 24;
                        goto case 3;
                    case 3:
                        k1 ^= (ulong)data[offset2 + 2] << 16;
                        goto case 2;
                    case 2:
                        k1 ^= (ulong)data[offset2 + 1] << 8;
                        goto case 1;
                    case 1:
                        k1 ^= data[offset2];
                        k1 *= C1;
                        k1 = RotateLeft64(k1, 31);
                        k1 *= C2;
                        // Unlike the block loop, the tail only XORs k1 and k2 into h1 and h2, with
                        // no rotate or add step.
                        this.h1 ^= k1;
                        break;
                }

                // The total length is folded in, so inputs that differ only in trailing zero bytes
                // still hash differently.
                this.h1 ^= (ulong)len;
                this.h2 ^= (ulong)len;
                // The order is fixed: cross-add, FMix both halves, then cross-add again. Each add
                // uses the value the previous line just produced.
                this.h1 += this.h2;
                this.h2 += this.h1;
                this.h1 = FMix(this.h1);
                this.h2 = FMix(this.h2);
                this.h1 += this.h2;
                this.h2 += this.h1;
            }

            /// <summary>
            /// Returns the computed hash code.
            /// </summary>
            /// <returns>The computed hash code.</returns>
            protected override byte[] HashFinal()
            {
                // h1 fills bytes 0 to 7 and h2 fills bytes 8 to 15, each in BitConverter (machine)
                // byte order.
                this.HashValue = new byte[16];
                Array.Copy(BitConverter.GetBytes(this.h1), 0, this.HashValue, 0, 8);
                Array.Copy(BitConverter.GetBytes(this.h2), 0, this.HashValue, 8, 8);
                return this.HashValue;
            }

            /// <summary>
            /// Final mix intermediate steps for the core algorithm.
            /// </summary>
            /// <param name="k">An unsigned 64 bit integer.</param>
            /// <returns>An unsigned 64 bit integer.</returns>
            private static ulong FMix(ulong k)
            {
                // A fixed sequence of shift-XOR and multiply rounds. The two multipliers are part
                // of the algorithm and must not be changed.
                k ^= k >> 33;
                k *= 0xff51afd7ed558ccd;
                k ^= k >> 33;
                k *= 0xc4ceb9fe1a85ec53;
                k ^= k >> 33;
                return k;
            }

            /// <summary>
            /// Shifts the bits numBits to the left, where bits are rotated so that
            /// the right most side of the integer are moved to the left most side.
            /// </summary>
            /// <param name="x">Unsigned 64 bit integer.</param>
            /// <param name="r">Unsigned byte [0,64].</param>
            /// <returns>Shifted unsigned integer.</returns>
            private static ulong RotateLeft64(ulong x, byte r)
            {
                // r is only ever passed 27, 31 or 33 in this class.
                return (x << r) | (x >> (64 - r));
            }
        }
    }
}
