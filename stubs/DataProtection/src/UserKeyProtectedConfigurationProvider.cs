//
// STAND-IN: the Windows Data Protection API (DPAPI), which protects configuration sections under
// the name "DataProtectionConfigurationProvider", is not implemented by Mono.  This provider takes
// its place (registered under that name in the programs' .config files): it encrypts a section for
// real, with AES and a key kept in the user's profile, so that only that user can read it back.
//
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace DataProtection
{
    /// <summary>
    /// Protects configuration sections with a key kept in the user's profile
    /// </summary>
    public class UserKeyProtectedConfigurationProvider : ProtectedConfigurationProvider
    {
        /// <summary>
        /// The file holding the user's key (made on first use)
        /// </summary>
        public static string KeyPath
        {
            get
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(Path.Combine(folder, "DataProtection"), "user.key");
            }
        }

        /// <summary>
        /// Gets the user's key, making it the first time
        /// </summary>
        private static byte[] GetKey()
        {
            string path = KeyPath;
            if (!File.Exists(path))
            {
                byte[] key = new byte[32];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(key);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, key);
            }
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Encrypt a configuration section
        /// </summary>
        /// <param name="node">the section</param>
        /// <returns>an EncryptedData element holding the encrypted section</returns>
        public override XmlNode Encrypt(XmlNode node)
        {
            byte[] cipher;
            using (Aes aes = Aes.Create())
            {
                aes.Key = GetKey();
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(node.OuterXml);
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(plain, 0, plain.Length);
                    }
                    cipher = stream.ToArray();
                }
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml("<EncryptedData><CipherData><CipherValue>" + Convert.ToBase64String(cipher) + 
                             "</CipherValue></CipherData></EncryptedData>");
            return document.DocumentElement;
        }

        /// <summary>
        /// Decrypt a configuration section
        /// </summary>
        /// <param name="encryptedNode">the EncryptedData element made by <see cref="Encrypt"/></param>
        /// <returns>the section</returns>
        public override XmlNode Decrypt(XmlNode encryptedNode)
        {
            XmlNode value = encryptedNode.SelectSingleNode("//CipherValue");
            if (value == null)
            {
                throw new ConfigurationErrorsException("The section holds no encrypted data");
            }
            byte[] cipher = Convert.FromBase64String(value.InnerText);
            string plain;
            using (Aes aes = Aes.Create())
            {
                aes.Key = GetKey();
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(cipher, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] bytes = decryptor.TransformFinalBlock(cipher, iv.Length, cipher.Length - iv.Length);
                    plain = Encoding.UTF8.GetString(bytes);
                }
            }
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.LoadXml(plain);
            return document.DocumentElement;
        }
    }
}
