using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
namespace Siemens.Automation.Setup.Inventory.Worker.Grid
{
    /// <summary>
    /// Decorates DataGridView columns.
    /// </summary>
    public class DataGridColumnDecorator
    {
        /// <summary>
        /// Gets or sets the header text of this column.
        /// </summary>
        /// <value>The header.</value>
        public string Header { get; set; }


        /// <summary>
        /// Gets or sets the name/dataproperty of this column.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the format string for this column.
        /// </summary>
        /// <value>The format string.</value>
        public string FormatString { get; set; }

        /// <summary>
        /// Gets or sets the text alignment for this column.
        /// </summary>
        /// <value>The alignment.</value>
        public DataGridViewContentAlignment Alignment { get; set; }

        /// <summary>
        /// Gets or sets the width for this column.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the type of the column.
        /// </summary>
        /// <value>The type of the column.</value>
        public DataGridViewColumn OverloadedColumnType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has multiline text.
        /// </summary>
        /// <value><c>true</c> if multiline; otherwise, <c>false</c>.</value>
        public bool? Multiline { get; set; }

        /// <summary>
        /// Gets or sets the column sizing mode.
        /// </summary>
        /// <value>The size of the auto.</value>
        public DataGridViewAutoSizeColumnMode AutoSizeMode { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridColumnDecorator"/> class.
        /// </summary>
        public DataGridColumnDecorator()
        {
            ReadOnly = true;
            // The name constructor does not set this, so it keeps the enum default NotSet and the
            // column follows the grid's mode. frmWizard sets it explicitly.
            AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridColumnDecorator"/> class.
        /// </summary>
        /// <param name="name">Name/DataPropertyName of this column</param>
        public DataGridColumnDecorator(string name)
        {
            Name = name;
            ReadOnly = true;
        }

        /// <summary>
        /// (Re-)decorates the grid columns.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="columnDescriptions">The column descriptions.</param>
        public static void DecorateGrid(DataGridView grid, IEnumerable<DataGridColumnDecorator> columnDescriptions)
        {
            // Does nothing if the grid or the list is null.
            if (grid != null && columnDescriptions != null)
            {
                grid.AutoGenerateColumns = false;

                foreach (var col in columnDescriptions)
                {
                    // A same-named column is removed first, so re-decorating replaces a column
                    // instead of duplicating it. The new column is added at the end.
                    if (col.Name != null && grid.Columns.Contains(col.Name))
                    {
                        grid.Columns.Remove(col.Name);
                    }

                    // The supplied column instance itself is added, not a copy, so one instance
                    // must not be used in two descriptions or grids.
                    DataGridViewColumn gridCol = col.OverloadedColumnType;
                    if (gridCol == null)
                    {
                        gridCol = new DataGridViewTextBoxColumn();
                    }

                    // Name sets the binding, the grid name and the default header. Header below
                    // overrides only the header text.
                    if (!string.IsNullOrEmpty(col.Name))
                    {
                        gridCol.Name = col.Name;
                        gridCol.DataPropertyName = col.Name;
                        gridCol.HeaderText = col.Name;
                    }

                    if (!string.IsNullOrEmpty(col.Header))
                    {
                        gridCol.HeaderText = col.Header;
                    }
                    if (!string.IsNullOrEmpty(col.FormatString))
                    {
                        gridCol.DefaultCellStyle.Format = col.FormatString;
                    }
                    // Zero or a negative width keeps the column's default width.
                    if (col.Width > 0)
                    {
                        gridCol.Width = col.Width;
                    }
                    gridCol.ReadOnly = col.ReadOnly;
                    // The default enum value NotSet lets the cell inherit alignment from the grid.
                    gridCol.DefaultCellStyle.Alignment = col.Alignment;
                    // Null or false leaves wrapping as it is.
                    if (col.Multiline == true)
                    {
                        Debug.Assert(gridCol.DefaultCellStyle.NullValue == null);
                        gridCol.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                    }
                    gridCol.AutoSizeMode = col.AutoSizeMode;
                    
                    grid.Columns.Add(gridCol);
                }
            }
        }
    }
}
