using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Infralution.Licensing
{
    /// <summary>
    /// Generates and validates encrypted license keys
    /// </summary>
    /// <remarks>
    /// A key is the text encoding (<see cref="TextEncoding"/>) of
    /// <c>check + (serial number + product info) XOR keystream</c>, where the serial number takes 2 bytes
    /// (<see cref="EncryptedLicenseParameters.ShortSerialNo"/>) or 4, the product info is UTF-8, the check
    /// is the first <see cref="EncryptedLicenseParameters.KeyStrength"/> bytes of an HMAC-SHA256 of the
    /// serial number (and of the product info if <see cref="EncryptedLicenseParameters.ChecksumProductInfo"/>)
    /// and the keystream is derived from the check.  The HMAC key is the SHA-256 of the product name and
    /// password, so a key validates only for the product and password it was made with.
    /// </remarks>
    public class EncryptedLicenseProvider : LicenseProvider
    {
        private const string BASE32_CHARS = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        /// <summary>
        /// The parameters given to the constructor
        /// </summary>
        internal EncryptedLicenseParameters _parameters;

        /// <summary>
        /// The file holding the license key given to the constructor
        /// </summary>
        internal string _licenseFile;

        /// <summary>
        /// Create a provider - the parameters are passed to each call
        /// </summary>
        public EncryptedLicenseProvider()
        {
        }

        /// <summary>
        /// Create a provider for the given parameters
        /// </summary>
        /// <param name="parameters">The license parameters of the product</param>
        /// <param name="licenseFile">The file holding the installed license key (may be null)</param>
        public EncryptedLicenseProvider(EncryptedLicenseParameters parameters, string licenseFile)
        {
            _parameters = parameters;
            _licenseFile = licenseFile;
        }

        /// <summary>
        /// Generate a license key
        /// </summary>
        /// <param name="parameters">The license parameters of the product</param>
        /// <param name="productInfo">Product information carried by the key (may be null)</param>
        /// <param name="serialNo">The serial number (0 to <see cref="EncryptedLicenseParameters.MaxSerialNo"/>)</param>
        public string GenerateKey(EncryptedLicenseParameters parameters, string productInfo, int serialNo)
        {
            if (serialNo < 0 || serialNo > parameters.MaxSerialNo)
                throw new ArgumentOutOfRangeException("serialNo");
            byte[] serial = SerialBytes(serialNo, parameters.ShortSerialNo);
            byte[] info = Encoding.UTF8.GetBytes(productInfo ?? "");
            byte[] check = Check(parameters, serial, info);
            byte[] body = Crypt(parameters, check, serial.Concat(info).ToArray());
            return Encode(check.Concat(body).ToArray(), parameters.TextEncoding);
        }

        /// <summary>
        /// Generate a license key using the parameters given to the constructor
        /// </summary>
        /// <param name="productInfo">Product information carried by the key (may be null)</param>
        /// <param name="serialNo">The serial number</param>
        public string GenerateKey(string productInfo, int serialNo)
        {
            return GenerateKey(_parameters, productInfo, serialNo);
        }

        /// <summary>
        /// Validate a license key
        /// </summary>
        /// <param name="parameters">The license parameters of the product</param>
        /// <param name="licenseKey">The key (white space and dashes are ignored)</param>
        /// <returns>The license with the serial number and product info of the key, or null if the key is invalid</returns>
        public EncryptedLicense ValidateLicenseKey(EncryptedLicenseParameters parameters, string licenseKey)
        {
            int serialLength = parameters.ShortSerialNo ? 2 : 4;
            byte[] data = Decode(licenseKey ?? "", parameters.TextEncoding);
            if (data == null || data.Length < parameters.KeyStrength + serialLength) return null;
            byte[] check = data.Take(parameters.KeyStrength).ToArray();
            byte[] body = Crypt(parameters, check, data.Skip(parameters.KeyStrength).ToArray());
            byte[] serial = body.Take(serialLength).ToArray();
            byte[] info = body.Skip(serialLength).ToArray();
            if (!check.SequenceEqual(Check(parameters, serial, info))) return null;
            int serialNo = 0;
            foreach (byte b in serial)
            {
                serialNo = (serialNo << 8) | b;
            }
            if (serialNo < 0) return null;
            return new EncryptedLicense(licenseKey, serialNo, info.Length == 0 ? null : Encoding.UTF8.GetString(info));
        }

        /// <summary>
        /// Return the license held in the license file given to the constructor, or null if it is missing or invalid
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (_licenseFile == null || !File.Exists(_licenseFile)) return null;
            return ValidateLicenseKey(_parameters, File.ReadAllText(_licenseFile));
        }

        /// <summary>
        /// Return the serial number as big-endian bytes
        /// </summary>
        private static byte[] SerialBytes(int serialNo, bool shortSerialNo)
        {
            byte[] bytes = { (byte)(serialNo >> 24), (byte)(serialNo >> 16), (byte)(serialNo >> 8), (byte)serialNo };
            return shortSerialNo ? bytes.Skip(2).ToArray() : bytes;
        }

        /// <summary>
        /// Return the HMAC of the product name and password
        /// </summary>
        private static HMACSHA256 CreateHmac(EncryptedLicenseParameters parameters)
        {
            string secret = parameters.ProductName + "\0" + parameters.ProductPassword;
            using (SHA256 sha = SHA256.Create())
            {
                return new HMACSHA256(sha.ComputeHash(Encoding.UTF8.GetBytes(secret)));
            }
        }

        /// <summary>
        /// Return the check bytes of a key
        /// </summary>
        private static byte[] Check(EncryptedLicenseParameters parameters, byte[] serial, byte[] info)
        {
            byte[] data = parameters.ChecksumProductInfo ? serial.Concat(info).ToArray() : serial;
            using (HMACSHA256 hmac = CreateHmac(parameters))
            {
                return hmac.ComputeHash(data).Take(parameters.KeyStrength).ToArray();
            }
        }

        /// <summary>
        /// Encrypt or decrypt the body of a key with a keystream derived from its check bytes
        /// </summary>
        private static byte[] Crypt(EncryptedLicenseParameters parameters, byte[] check, byte[] data)
        {
            byte[] result = new byte[data.Length];
            using (HMACSHA256 hmac = CreateHmac(parameters))
            {
                byte[] block = null;
                for (int i = 0; i < data.Length; i++)
                {
                    if (i % 32 == 0)
                    {
                        block = hmac.ComputeHash(check.Concat(new byte[] { 0xFF, (byte)(i / 32) }).ToArray());
                    }
                    result[i] = (byte)(data[i] ^ block[i % 32]);
                }
            }
            return result;
        }

        /// <summary>
        /// Encode bytes as text
        /// </summary>
        internal static string Encode(byte[] data, TextEncoding encoding)
        {
            if (encoding == TextEncoding.Hex)
            {
                return string.Concat(data.Select(b => b.ToString("X2")));
            }
            StringBuilder sb = new StringBuilder();
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    sb.Append(BASE32_CHARS[(buffer >> bits) & 31]);
                }
            }
            if (bits > 0)
            {
                sb.Append(BASE32_CHARS[(buffer << (5 - bits)) & 31]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Decode text to bytes - returns null if the text holds a character the encoding does not use
        /// </summary>
        internal static byte[] Decode(string text, TextEncoding encoding)
        {
            string chars = new string(text.ToUpperInvariant().Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray());
            MemoryStream result = new MemoryStream();
            int bitsPerChar = (encoding == TextEncoding.Hex) ? 4 : 5;
            string alphabet = (encoding == TextEncoding.Hex) ? "0123456789ABCDEF" : BASE32_CHARS;
            int buffer = 0, bits = 0;
            foreach (char c in chars)
            {
                int value = alphabet.IndexOf(c);
                if (value < 0) return null;
                buffer = (buffer << bitsPerChar) | value;
                bits += bitsPerChar;
                if (bits >= 8)
                {
                    bits -= 8;
                    result.WriteByte((byte)(buffer >> bits));
                }
            }
            return result.ToArray();
        }
    }
}
