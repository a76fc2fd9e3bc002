using System;
using System.IO;
using Microsoft.Xml;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Class to import sales records from CSV form
    /// </summary>
    public class CsvSalesImporter : XmlSalesImporter
    {

        #region Constructors ...

        /// <summary>
        /// Constructs a new instance of the importer 
        /// </summary>
        public CsvSalesImporter()
        {
        }
        #endregion

        #region Methods ...

        /// <summary>
        /// Imports the sales records from the given file
        /// </summary>
        public override void Import(string fileName, SaleImportProgressForm progressForm ) 
        {
            // Both are declared before the try so the finally block can close whichever one was
            // created; either may still be null if opening the file failed.
            StreamReader textReader  = null;
            XmlCsvReader xmlReader = null;
            try
            {
                textReader = new System.IO.StreamReader(fileName);
                xmlReader = new XmlCsvReader();
                // The header row supplies the column names that the inherited XML import reads, so
                // it is never imported as a sale.
                xmlReader.FirstRowHasColumnNames = true;
                xmlReader.TextReader = textReader;
                Import(xmlReader, progressForm);
            }
            catch (Exception ex)
            {
                // Any failure is reported here and not rethrown, so callers never see an import
                // exception.
                Infralution.Common.MessageBoxEx.ShowError(
                    Properties.Resources.ImportSalesErrorTitle,
                    Properties.Resources.ImportErrorMsg,
                    ex.Message);
            }
            finally 
            {
                if (textReader != null) textReader.Close();
                if (xmlReader != null) xmlReader.Close();
            }
        }                     
      
        #endregion

    }
}
