using System;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Delegate for handling GetCellData events
    /// </summary>
    public delegate void GetCellDataHandler(object sender, GetCellDataEventArgs e);

    /// <summary>
    /// Arguments for GetCellData events: the handler fills in the data shown in a cell
    /// </summary>
    public class GetCellDataEventArgs : EventArgs
    {
        private Row _row;
        private Column _column;
        private CellData _cellData;

        /// <summary>
        /// Create the arguments for the given cell
        /// </summary>
        public GetCellDataEventArgs(Row row, Column column, CellData cellData)
        {
            _row = row;
            _column = column;
            _cellData = cellData;
        }

        /// <summary>
        /// The row of the cell
        /// </summary>
        public Row Row
        {
            get { return _row; }
        }

        /// <summary>
        /// The column of the cell
        /// </summary>
        public Column Column
        {
            get { return _column; }
        }

        /// <summary>
        /// The data to fill in
        /// </summary>
        public CellData CellData
        {
            get { return _cellData; }
        }
    }
}
