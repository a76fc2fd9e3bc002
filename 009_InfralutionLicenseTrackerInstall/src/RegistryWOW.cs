namespace Infralution.LicenseTracker.Installer
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;



    /// <summary>
    /// Acccess to the registry with specific hive settings needed to do 
    /// this on a 64-bit platform
    /// </summary>
    public static class RegistryWOW
    {
        /// <summary>
        ///  This enum is used to define the WOW6432 access mask bits when opening a registry hive
        /// </summary>
        enum RegSAM
        {
            QueryValue = 0x00000001,
            SetValue = 0x00000002,
            CreateSubKey = 0x00000004,
            EnumerateSubKeys = 0x00000008,
            Notify = 0x00000010,
            CreateLink = 0x00000020,
            /// <summary>
            /// The WOW64 bits pick which registry view a handle sees; WOW64_Res is the two bits
            /// together.
            /// </summary>
            WOW64_32Key = 0x00000200,
            WOW64_64Key = 0x00000100,
            WOW64_Res = 0x00000300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f,
        }

        [DllImport("Advapi32.dll")]
        private static extern uint RegOpenKeyEx(
            IntPtr hKey, 
            string lpSubKey, 
            uint ulOptions, 
            int samDesired, 
            out IntPtr phkResult);

        [DllImport("Advapi32.dll")]
        static extern uint RegCloseKey(IntPtr hKey);

        [DllImport("Advapi32.dll")]
        private static extern int RegQueryValueEx( 
            IntPtr hKey, 
            string lpValueName, 
            int lpReserved, 
            ref uint lpType, 
            StringBuilder lpData, 
            ref uint lpcbData);

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, BestFitMapping = false)]
        private static extern int RegEnumValue(
            IntPtr hKey,
            int dwIndex,
            StringBuilder lpValueName,
            ref int lpcbValueName,
            IntPtr lpReserved_MustBeZero,
            int[] lpType,
            byte[] lpData,
            int[] lpcbData);

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, BestFitMapping = false)]
        private static extern int RegQueryInfoKey(
            IntPtr hKey,
            StringBuilder lpClass,
            int[] lpcbClass,
            IntPtr lpReserved_MustBeZero,
            ref int lpcSubKeys,
            int[] lpcbMaxSubKeyLen,
            int[] lpcbMaxClassLen,
            ref int lpcValues,
            int[] lpcbMaxValueNameLen,
            int[] lpcbMaxValueLen,
            int[] lpcbSecurityDescriptor,
            int[] lpftLastWriteTime);

        /// <summary>
        /// Open the specified registry hive (with the given access level)
        /// </summary>
        private static IntPtr RegOpenKey( 
            RegistryHive hive, 
            string keyName,
            RegSAM regSam)
        {
            IntPtr result = IntPtr.Zero;
            // The RegistryHive enum values are the predefined root key handles, so casting one
            // gives a handle RegOpenKeyEx accepts directly.
            IntPtr handle = new IntPtr((int)hive);

            // QueryValue is always OR'd in, so callers pass only the WOW64 view bit and every
            // handle can read values. When the open fails, result stays IntPtr.Zero, which callers
            // treat as a missing key.
            RegOpenKeyEx(handle, keyName, 0, (int)RegSAM.QueryValue | (int)regSam, out result);
            return result;
        }

        private static string GetValue(RegistryHive hive, string keyName, RegSAM regSam, string valueName)
        {
            IntPtr hKey = RegOpenKey(hive, keyName, regSam);
            // A missing key or one not visible in the requested view returns null, so callers can
            // tell it apart from a key that opens.
            if (hKey == IntPtr.Zero)
            {
                // key does not exist return null
                return null;
            }
            try
            {
                uint type = 0;
                // size is given in bytes and the StringBuilder holds 1024 characters.
                uint size = 1024;
                StringBuilder value = new StringBuilder(1024);
                // A missing value or one too long for the buffer gives a non-zero status and null.
                int status = RegQueryValueEx(hKey, valueName, 0, ref type, value, ref size);
                return (status == 0) ? value.ToString() : null;
            }
            finally
            {
                // The handle is closed in finally so it is released even if the query throws.
                RegCloseKey(hKey);
            }
        }

        private static string[] GetValueNames(RegistryHive hive, string keyName, RegSAM regSam)
        {
            List<string> result = new List<string>();
            IntPtr hKey = RegOpenKey(hive, keyName, regSam);
            // A key that cannot be opened yields an empty array, never null.
            if (hKey != IntPtr.Zero)
            {
                try
                {
                    int valueCount = 0;
                    int subKeys = 0;
                    // The number of values in the key comes back through the lpcValues slot.
                    RegQueryInfoKey(
                        hKey, 
                        null, 
                        null, 
                        IntPtr.Zero, 
                        ref subKeys, 
                        null, 
                        null, 
                        ref valueCount, 
                        null, 
                        null, 
                        null, 
                        null);
                    // Indexes run from 0 to the value count minus one, which is the range
                    // RegEnumValue accepts.
                    for (int i = 0; i < valueCount;i++)
                    {
                        // buflen is an in/out argument that RegEnumValue overwrites, so it is
                        // reset to the buffer capacity on every pass.
                        int buflen = 256;
                        StringBuilder valueName = new StringBuilder(buflen);
                        int status = RegEnumValue(
                            hKey, 
                            i, 
                            valueName, 
                            ref buflen, 
                            IntPtr.Zero, 
                            null, 
                            null, 
                            null);
                        // Entries whose enumeration returns a non-zero status are skipped rather
                        // than ending the loop, so the result may hold fewer names than the count.
                        if (status == 0)
                        {
                            result.Add(valueName.ToString());
                        }
                    }
                }
                finally
                {
                    RegCloseKey(hKey);
                }
            }
            // Names are returned in registry enumeration order, with no sorting or duplicate
            // removal.
            return result.ToArray();
        }

        /// <summary>
        /// Get the specified registry string value as a 64-bit view
        /// </summary>
        public static string GetValue64(RegistryHive hive, string keyName, string valueName)
        {
            // WOW64_64Key reads the native 64-bit view even when this process runs as 32-bit under
            // WOW64.
            return GetValue(hive, keyName, RegSAM.WOW64_64Key, valueName);
        }

        /// <summary>
        /// Get the specified registry string value as a 32-bit view
        /// </summary>
        public static string GetValue32(RegistryHive hive, string keyName, string valueName)
        {
            // WOW64_32Key reads the 32-bit view, where 32-bit components register on 64-bit
            // Windows.
            return GetValue(hive, keyName, RegSAM.WOW64_32Key, valueName);
        }

        /// <summary>
        /// Get the names of the values in the specified key (64-bit view)
        /// </summary>
        public static string[] GetValueNames64(RegistryHive hive, string keyName)
        {
            return GetValueNames(hive, keyName, RegSAM.WOW64_64Key);
        }

        /// <summary>
        /// Get the names of the values in the specified key (32-bit view)
        /// </summary>
        public static string[] GetValueNames32(RegistryHive hive, string keyName)
        {
            return GetValueNames(hive, keyName, RegSAM.WOW64_32Key);
        }
    }
}
