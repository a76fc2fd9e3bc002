/*
 * Keeps an application's evaluation record (first use, last use and usage count) in a Triple DES
 * encrypted XML file in the user's isolated storage. The constructor reads any existing file
 * through ReadData and passes the values to the base class's UpdateMonitor. When UpdateMonitor
 * reports a change, the constructor writes the result back with WriteData. ReadData opens the
 * isolated store that WriteData, DeleteData and Dispose later use, so it must run first. Both
 * directions share one fixed key and IV, so a file only reads back if it was written with that
 * same key and IV.
 */
using System;
using System.IO;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// Performs evaluation monitoring where the monitoring data is 
    /// stored in IsolatedStorage.   If this storage is deleted the 
    /// monitoring period will start again.
    /// </summary>
    public class IsolatedStorageEvaluationMonitor: EvaluationMonitor
    {
        /// <summary>
        /// Triple DES key of 24 bytes, used by both ReadData and WriteData; changing it makes every
        /// file already written fail to decrypt, and the constructor then rethrows or swallows that
        /// failure.
        /// </summary>
        private static byte[] _desKey = new byte[]{ 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08,
                                                   0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10,
                                                   0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };

        /// <summary>
        /// Eight-byte CBC initialisation vector, matching the Triple DES block size; like the key,
        /// it must stay identical between writing and reading.
        /// </summary>
        private static byte[] _desIV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

        /// <summary>
        /// Set by ReadData and reused by WriteData and DeleteData; released and cleared in Dispose.
        /// </summary>
        private System.IO.IsolatedStorage.IsolatedStorageFile _isoStore;

        /// <summary>
        /// Create a new instance of <see cref="IsolatedStorageEvaluationMonitor"/> which
        /// stores data about prior use in a file with the given <see paramref="filename"/>.   
        /// If the file is present evaluation data will be read from this file.  If the file
        /// is not present it will be created.   If <see paramref="suppressExceptions"/> is true 
        /// exceptions will be suppressed and the monitor will be considered not expired.   This 
        /// prevents problems if there are Isolated storage access rights issues at startup.
        /// If <see paramref="countUsageOncePerDay"/> is true usage will only be incremented the 
        /// first time on a given day
        /// </summary>
        public IsolatedStorageEvaluationMonitor(string filename, bool countUsageOncePerDay, bool suppressExceptions):
            base(filename, countUsageOncePerDay)
        {
            try
            {
                // These defaults stand for a first run: if no file exists, ReadData leaves them
                // untouched, so UpdateMonitor sees first and last use both at the current time and
                // a count of zero.
                DateTime firstUseDate = DateTime.UtcNow;
                DateTime lastUseDate = firstUseDate;
                int usageCount = 0;
                ReadData(filename, ref firstUseDate, ref lastUseDate, ref usageCount);
                bool updated = UpdateMonitor(firstUseDate, lastUseDate, usageCount);
                if (updated)
                {
                    // Saves the base class's FirstUseDate and UsageCount as UpdateMonitor left
                    // them, but stamps the last use with the current time rather than the value
                    // just read.
                    WriteData(filename, FirstUseDate, DateTime.UtcNow, UsageCount);
                }
            }
            catch
            {
                // Any failure ends up here, from opening the store through decryption to XML and
                // number parsing; when suppressed, the monitor keeps whatever state the base
                // constructor and the completed steps gave it.
                if (!suppressExceptions)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Create a new instance of <see cref="IsolatedStorageEvaluationMonitor"/> which
        /// stores data about prior use in a file with the given <see paramref="filename"/> 
        /// If the file is present evaluation data will be read from this file.  If the file
        /// is not present it will be created.  Exceptions will be suppressed and the monitor 
        /// will be considered not expired.   This prevents problems if there are Isolated
        /// storage access rights issues at startup 
        /// </summary>
        public IsolatedStorageEvaluationMonitor(string filename): this(filename, false, true)
        {
        }

        /// <summary>
        /// Get the saved evaluation data from the given file store
        /// </summary>
        private void ReadData(string productId, ref DateTime firstUseDate, ref DateTime lastUseDate, ref int usageCount)
        {
            // Opened even when no file exists, because WriteData and DeleteData need this store
            // afterwards.
            _isoStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
            // The filename is passed as a search pattern; an empty result means a first run, and
            // the ref arguments keep the caller's defaults.
            if (_isoStore.GetFileNames(productId).Length > 0)
            {
                var symProvider = Windows.Security.Cryptography.Core.SymmetricKeyAlgorithmProvider.OpenAlgorithm(Windows.Security.Cryptography.Core.SymmetricAlgorithmNames.TripleDesCbcPkcs7);
                var crypyoKey = symProvider.CreateSymmetricKey(Windows.Security.Cryptography.CryptographicBuffer.CreateFromByteArray(_desKey));
                var iv = Windows.Security.Cryptography.CryptographicBuffer.CreateFromByteArray(_desIV);
                byte[] data = null;
                using (var stream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(productId, System.IO.FileMode.Open, _isoStore))
                {
                    data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);
                }
                var dataBuffer = Windows.Security.Cryptography.CryptographicBuffer.CreateFromByteArray(data);
                // Decrypts with the same algorithm, key and IV as WriteData; a truncated or
                // altered file fails here on PKCS7 padding or later in XML parsing, and the
                // exception reaches the constructor.
                var decryptedBuffer = Windows.Security.Cryptography.Core.CryptographicEngine.Decrypt(crypyoKey, dataBuffer, iv);
                byte[] decryptedData;
                Windows.Security.Cryptography.CryptographicBuffer.CopyToByteArray(decryptedBuffer, out decryptedData);
                using (var ms = new System.IO.MemoryStream(decryptedData, false))
                {
                    using (var sr = new System.IO.StreamReader(ms, System.Text.Encoding.UTF8))
                    {
                        using (var reader = System.Xml.XmlReader.Create(sr))
                        {
                            // Elements are read strictly in the order WriteData emits them, with
                            // empty namespaces; reordering either side breaks reading of existing
                            // files.
                            reader.ReadStartElement("EvaluationData");
                            // Dates are written in the invariant culture's general format, so they
                            // carry whole seconds and no zone marker; the parsed value therefore
                            // has Kind Unspecified even though it came from UtcNow.
                            firstUseDate = DateTime.Parse(reader.ReadElementContentAsString("FirstUseDate", ""), System.Globalization.CultureInfo.InvariantCulture);
                            lastUseDate = DateTime.Parse(reader.ReadElementContentAsString("LastUseDate", ""), System.Globalization.CultureInfo.InvariantCulture);
                            usageCount = int.Parse(reader.ReadElementContentAsString("UsageCount", ""), System.Globalization.CultureInfo.InvariantCulture);
                            reader.ReadEndElement();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Write the saved evaluation data to the given file store
        /// </summary>
        private void WriteData(string productId, DateTime firstUseDate, DateTime lastUseDate, int usageCount)
        {
            var symProvider = Windows.Security.Cryptography.Core.SymmetricKeyAlgorithmProvider.OpenAlgorithm(Windows.Security.Cryptography.Core.SymmetricAlgorithmNames.TripleDesCbcPkcs7);
            var cryptKey = symProvider.CreateSymmetricKey(Windows.Security.Cryptography.CryptographicBuffer.CreateFromByteArray(_desKey));
            using (MemoryStream ms = new MemoryStream())
            {
                using (var sw = new System.IO.StreamWriter(ms, System.Text.Encoding.UTF8))
                {
                    using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sw))
                    {
                        writer.WriteStartElement("EvaluationData");
                        writer.WriteElementString("FirstUseDate", firstUseDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        writer.WriteElementString("LastUseDate", lastUseDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        writer.WriteElementString("UsageCount", usageCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                    }
                }

                // Runs after the nested usings have disposed the XmlWriter and StreamWriter, which
                // flushes all output into ms; ToArray still works although the StreamWriter has
                // closed the stream.
                var plaintext = Windows.Security.Cryptography.CryptographicBuffer.CreateFromByteArray(ms.ToArray());
                var iv = Windows.Security.Cryptography.CryptographicBuffer.CreateFromByteArray(_desIV);
                var cipherBuffer = Windows.Security.Cryptography.Core.CryptographicEngine.Encrypt(cryptKey, plaintext, iv);
                byte[] encryptedData;
                Windows.Security.Cryptography.CryptographicBuffer.CopyToByteArray(cipherBuffer, out encryptedData);
                // FileMode.Create replaces any earlier file, so each write stores only the latest
                // record.
                using (var stream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(productId, System.IO.FileMode.Create, _isoStore))
                {
                    stream.Write(encryptedData, 0, encryptedData.Length);
                }
            }
        }

        /// <summary>
        /// Delete the store file for the given product
        /// </summary>
        protected override void DeleteData(string productId)
        {
            // Uses the store opened in ReadData, so it depends on the constructor having reached
            // that point.
            _isoStore.DeleteFile(productId);
        }

        /// <summary>
        /// Free unmanaged resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the isolated store is held; clearing the field makes a second Dispose do
            // nothing.
            if (disposing)
            {
                if (_isoStore != null)
                {
                    _isoStore.Dispose();
                    _isoStore = null;
                }
            }
        }
    }
}
