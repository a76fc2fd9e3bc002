namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The importers of a distributor, whose XML definitions are kept in its record
    /// </summary>
    public partial class Distributor
    {
        /// <summary>
        /// The XML definition of the importer for the distributor's sales
        /// </summary>
        public string SaleImporterDefinition
        {
            get { return (string)this["SaleImporter"]; }
            set { this["SaleImporter"] = value; }
        }

        /// <summary>
        /// The XML definition of the importer for the distributor's evaluations
        /// </summary>
        public string EvaluationImporterDefinition
        {
            get { return (string)this["EvaluationImporter"]; }
            set { this["EvaluationImporter"] = value; }
        }

        /// <summary>
        /// The importer for the distributor's sales, or null if it has none
        /// </summary>
        public Importer SaleImporter
        {
            get { return Importer.Load(SaleImporterDefinition, this); }
        }

        /// <summary>
        /// The importer for the distributor's evaluations, or null if it has none
        /// </summary>
        public Importer EvaluationImporter
        {
            get { return Importer.Load(EvaluationImporterDefinition, this); }
        }
    }
}
