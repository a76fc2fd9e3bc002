using System;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Products, base products and their variants, ordered by name
    /// </summary>
    public class ProductRecordset : VirtualRecordset
    {
        /// <summary>
        /// Create a recordset of all products, variants included
        /// </summary>
        public ProductRecordset()
            : base(LicenseDatabase.VirtualConnection, "Product", "ID", "SELECT * FROM Product")
        {
            SortField = "Name";
        }

        /// <summary>
        /// Create a recordset of the products that meet a condition
        /// </summary>
        /// <param name="clause">The condition, with a ? for each value</param>
        /// <param name="values">The values of the condition</param>
        internal ProductRecordset(string clause, params object[] values) : this()
        {
            SetFixedFilter(clause, values);
        }

        /// <summary>
        /// Return the products that can be sold: all but the variants made only for importing sales
        /// </summary>
        public static ProductRecordset NonImportProducts()
        {
            return new ProductRecordset("ImportAsParentProduct = 0");
        }

        /// <summary>
        /// Return the base products, those with no parent product
        /// </summary>
        public static ProductRecordset BaseProducts()
        {
            return new ProductRecordset("Parent_ID IS NULL");
        }

        /// <summary>
        /// Return the products whose base product has license keys
        /// </summary>
        public static ProductRecordset LicencedProducts()
        {
            return new ProductRecordset(
                "(Parent_ID IS NULL AND LicenseType <> ?) OR Parent_ID IN (SELECT BaseProduct.ID FROM Product AS BaseProduct WHERE BaseProduct.LicenseType <> ?)",
                (int)LicenseType.None, (int)LicenseType.None);
        }

        /// <summary>
        /// Create a new product, inserted by its Update
        /// </summary>
        public Product AddNew()
        {
            return (Product)NewRecord();
        }

        /// <summary>
        /// Create a product record
        /// </summary>
        protected override VirtualRecord CreateRecord()
        {
            return new Product();
        }
    }
}
