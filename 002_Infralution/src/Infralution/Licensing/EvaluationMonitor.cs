using System;

namespace Infralution.Licensing
{
    /// <summary>
    /// Keeps track of the evaluation of a product: the date of first use and the number of uses
    /// </summary>
    /// <remarks>
    /// A derived class keeps the data somewhere (see <see cref="RegistryEvaluationMonitor"/>); if it is
    /// deleted the evaluation starts again.
    /// </remarks>
    public abstract class EvaluationMonitor : IDisposable
    {
        private bool _countUsageOncePerDay;

        /// <summary>
        /// Create a monitor
        /// </summary>
        /// <param name="productId">The ID that the data of the product is kept under</param>
        /// <param name="countUsageOncePerDay">If true usage is only counted the first time on a given day</param>
        protected EvaluationMonitor(string productId, bool countUsageOncePerDay)
        {
            ProductId = productId;
            _countUsageOncePerDay = countUsageOncePerDay;
        }

        /// <summary>
        /// The ID that the data of the product is kept under
        /// </summary>
        public string ProductId { get; private set; }

        /// <summary>
        /// The date the product was first used
        /// </summary>
        public DateTime FirstUseDate { get; private set; }

        /// <summary>
        /// The number of times the product has been used
        /// </summary>
        public int UsageCount { get; private set; }

        /// <summary>
        /// Count this use of the product
        /// </summary>
        protected void CountUsage()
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
            if (count == 0 || !_countUsageOncePerDay || lastUse.Date != now.Date)
            {
                count++;
                WriteData(firstUse, now, count);
            }
            FirstUseDate = firstUse;
            UsageCount = count;
        }

        /// <summary>
        /// Read the evaluation data - returns false if there is none
        /// </summary>
        protected abstract bool ReadData(out DateTime firstUse, out DateTime lastUse, out int usageCount);

        /// <summary>
        /// Write the evaluation data
        /// </summary>
        protected abstract void WriteData(DateTime firstUse, DateTime lastUse, int usageCount);

        /// <summary>
        /// Release the resources of the monitor
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release the resources of the monitor
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
