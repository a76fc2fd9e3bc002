using System;
using System.Globalization;
using Microsoft.Win32;

namespace Infralution.Licensing
{
    /// <summary>
    /// An evaluation monitor that keeps its data in the registry of the current user, under
    /// Software\Infralution\Evaluation\&lt;productId&gt;.  Usage is counted once per day.
    /// </summary>
    public class RegistryEvaluationMonitor : EvaluationMonitor
    {
        /// <summary>
        /// The registry key the evaluation data of products is kept under
        /// </summary>
        internal const string BaseKey = @"Software\Infralution\Evaluation\";

        /// <summary>
        /// Create a monitor and count this use of the product
        /// </summary>
        /// <param name="productId">The ID that the data of the product is kept under</param>
        public RegistryEvaluationMonitor(string productId)
            : base(productId, true)
        {
            DateTime now = DateTime.Now;
            DateTime firstUse, lastUse;
            int count;
            if (!ReadData(out firstUse, out lastUse, out count))
            {
                firstUse = now;
                lastUse = now;
                count = 0;
            }
            if (UpdateMonitor(firstUse, lastUse, count))
            {
                WriteData(FirstUseDate, now, UsageCount);
            }
        }

        /// <summary>
        /// Read the evaluation data from the registry
        /// </summary>
        private bool ReadData(out DateTime firstUse, out DateTime lastUse, out int usageCount)
        {
            firstUse = lastUse = DateTime.MinValue;
            usageCount = 0;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BaseKey + ProductId))
            {
                if (key == null) return false;
                firstUse = DateTime.Parse((string)key.GetValue("FirstUseDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                lastUse = DateTime.Parse((string)key.GetValue("LastUseDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                usageCount = Convert.ToInt32(key.GetValue("UsageCount"), CultureInfo.InvariantCulture);
                return true;
            }
        }

        /// <summary>
        /// Write the evaluation data to the registry
        /// </summary>
        private void WriteData(DateTime firstUse, DateTime lastUse, int usageCount)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseKey + ProductId))
            {
                key.SetValue("FirstUseDate", firstUse.ToString("o", CultureInfo.InvariantCulture));
                key.SetValue("LastUseDate", lastUse.ToString("o", CultureInfo.InvariantCulture));
                key.SetValue("UsageCount", usageCount);
            }
        }
    }
}
