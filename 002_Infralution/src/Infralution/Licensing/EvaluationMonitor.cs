using System;

namespace Infralution.Licensing
{
    /// <summary>
    /// Keeps track of the evaluation of a product: the date of first use and the number of uses
    /// </summary>
    /// <remarks>
    /// A derived class keeps the data somewhere (see <see cref="RegistryEvaluationMonitor"/>): it reads
    /// them, counts the use with <see cref="UpdateMonitor"/> and writes them back; if they are deleted the
    /// evaluation starts again.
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
        /// Count this use of the product given the data kept of the earlier ones
        /// </summary>
        /// <param name="firstUseDate">The date of first use (local time, or UTC if its kind is not local)</param>
        /// <param name="lastUseDate">The date of the last use (of the same kind)</param>
        /// <param name="usageCount">The number of uses so far (0 if the product has not been used)</param>
        /// <returns>True if the use was counted, so the data must be written again</returns>
        protected bool UpdateMonitor(DateTime firstUseDate, DateTime lastUseDate, int usageCount)
        {
            DateTime today = (lastUseDate.Kind == DateTimeKind.Local) ? DateTime.Today : DateTime.UtcNow.Date;
            bool counted = usageCount == 0 || !_countUsageOncePerDay || lastUseDate.Date != today;
            FirstUseDate = firstUseDate;
            UsageCount = counted ? usageCount + 1 : usageCount;
            return counted;
        }

        /// <summary>
        /// Delete the evaluation data of a product (a derived class that can do so overrides this)
        /// </summary>
        protected virtual void DeleteData(string productId)
        {
        }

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
