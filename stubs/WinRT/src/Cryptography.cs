//
// STAND-IN: the cryptography of the Windows Runtime (Windows.Security.Cryptography), which UWP apps
// encrypt with, cannot be had here.  These classes do the same work over
// System.Security.Cryptography.  Only the members that the UWP licensing library calls are here.
//
using Windows.Storage.Streams;

namespace Windows.Security.Cryptography
{
    /// <summary>
    /// Buffers for cryptography
    /// </summary>
    public static class CryptographicBuffer
    {
        /// <summary>
        /// Return a buffer of random bytes
        /// </summary>
        public static IBuffer GenerateRandom(uint length)
        {
            return new ArrayBuffer(global::System.Security.Cryptography.RandomNumberGenerator.GetBytes((int)length));
        }

        /// <summary>
        /// Return a buffer holding a copy of bytes
        /// </summary>
        public static IBuffer CreateFromByteArray(byte[] value)
        {
            return new ArrayBuffer((byte[])value.Clone());
        }

        /// <summary>
        /// Copy the bytes of a buffer to an array
        /// </summary>
        public static void CopyToByteArray(IBuffer buffer, out byte[] value)
        {
            value = (byte[])((ArrayBuffer)buffer).Data.Clone();
        }
    }
}

namespace Windows.Security.Cryptography.Core
{
    /// <summary>
    /// The names of the symmetric algorithms
    /// </summary>
    public static class SymmetricAlgorithmNames
    {
        /// <summary>
        /// TripleDES in CBC mode with PKCS#7 padding
        /// </summary>
        public static string TripleDesCbcPkcs7
        {
            get { return "3DES_CBC_PKCS7"; }
        }
    }

    /// <summary>
    /// A symmetric algorithm
    /// </summary>
    public sealed class SymmetricKeyAlgorithmProvider
    {
        private SymmetricKeyAlgorithmProvider()
        {
        }

        /// <summary>
        /// Return the provider of an algorithm (only <see cref="SymmetricAlgorithmNames.TripleDesCbcPkcs7"/> is
        /// known here)
        /// </summary>
        public static SymmetricKeyAlgorithmProvider OpenAlgorithm(string algorithm)
        {
            if (algorithm != SymmetricAlgorithmNames.TripleDesCbcPkcs7) throw new global::System.ArgumentException(algorithm);
            return new SymmetricKeyAlgorithmProvider();
        }

        /// <summary>
        /// Return the key made of the given bytes
        /// </summary>
        public CryptographicKey CreateSymmetricKey(IBuffer keyMaterial)
        {
            return new CryptographicKey(((ArrayBuffer)keyMaterial).Data);
        }
    }

    /// <summary>
    /// A key of a symmetric algorithm
    /// </summary>
    public sealed class CryptographicKey
    {
        internal CryptographicKey(byte[] key)
        {
            Key = key;
        }

        internal byte[] Key { get; private set; }

        /// <summary>
        /// Return the algorithm with this key and an initialization vector
        /// </summary>
        internal global::System.Security.Cryptography.TripleDES CreateAlgorithm(IBuffer iv)
        {
            global::System.Security.Cryptography.TripleDES des = global::System.Security.Cryptography.TripleDES.Create();
            des.Key = Key;
            des.IV = ((ArrayBuffer)iv).Data;
            des.Mode = global::System.Security.Cryptography.CipherMode.CBC;
            des.Padding = global::System.Security.Cryptography.PaddingMode.PKCS7;
            return des;
        }
    }

    /// <summary>
    /// Encryption and decryption
    /// </summary>
    public static class CryptographicEngine
    {
        /// <summary>
        /// Encrypt data with a key and an initialization vector
        /// </summary>
        public static IBuffer Encrypt(CryptographicKey key, IBuffer data, IBuffer iv)
        {
            using (global::System.Security.Cryptography.TripleDES des = key.CreateAlgorithm(iv))
            {
                byte[] plain = ((ArrayBuffer)data).Data;
                return new ArrayBuffer(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Decrypt data with a key and an initialization vector
        /// </summary>
        public static IBuffer Decrypt(CryptographicKey key, IBuffer data, IBuffer iv)
        {
            using (global::System.Security.Cryptography.TripleDES des = key.CreateAlgorithm(iv))
            {
                byte[] cipher = ((ArrayBuffer)data).Data;
                return new ArrayBuffer(des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
