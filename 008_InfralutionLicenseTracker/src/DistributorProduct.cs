using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A record linking a distributor's product code (its Reference) to a product. These records
    /// are deleted only along with their distributor.
    /// </summary>
    public class DistributorProduct : VirtualRecord
    {
    }
}
