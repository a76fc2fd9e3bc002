using System;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Delegate for handling SetCellValue events
    /// </summary>
    public delegate void SetCellValueHandler(object sender, SetCellValueEventArgs e);

    /// <summary>
    /// Arguments for SetCellValue events, raised when the user has edited a cell
    /// </summary>
    public class SetCellValueEventArgs : EventArgs
    {
        private Row _row;
        private Column _column;
        private object _oldValue;
        private object _newValue;

        /// <summary>
        /// Create the arguments for the given cell and values
        /// </summary>
        public SetCellValueEventArgs(Row row, Column column, object oldValue, object newValue)
        {
            _row = row;
            _column = column;
            _oldValue = oldValue;
            _newValue = newValue;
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
        /// The value before the edit
        /// </summary>
        public object OldValue
        {
            get { return _oldValue; }
        }

        /// <summary>
        /// The value the user entered
        /// </summary>
        public object NewValue
        {
            get { return _newValue; }
        }
    }
}
