namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Binds a column to the data of the items of a row binding
    /// </summary>
    public abstract class CellBinding
    {
        private Column _column;
        private CellEditor _editor;
        private Style _style = new Style();

        /// <summary>
        /// The column this binding fills
        /// </summary>
        public Column Column
        {
            get { return _column; }
            set { _column = value; }
        }

        /// <summary>
        /// The editor of the cell (null = the column's editor)
        /// </summary>
        public CellEditor Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }

        /// <summary>
        /// The style of the cell, over that of the column
        /// </summary>
        public Style Style
        {
            get { return _style; }
        }

        /// <summary>
        /// Fill in the data of the cell for the given item
        /// </summary>
        internal abstract void GetCellData(object item, CellData cellData);

        /// <summary>
        /// Write an edited value to the given item
        /// </summary>
        internal abstract void SetValue(object item, object value);
    }
}
