/*
 * Describes grid columns as plain settings objects and applies them to a DataGridView in one
 * static call. DecorateGrid turns off column autogeneration. For each description it drops any
 * column of the same name and takes either the supplied column instance or a new text box column.
 * It then copies the name, binding, header, format, width, alignment, read-only, wrap and autosize
 * settings onto that column and appends it. Described columns therefore end up in description
 * order, after any existing columns the descriptions don't name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Siemens.Automation.Setup.Inventory.Worker.Grid
{
    public class DataGridColumnDecorator
    {
        public string Header { get; set; }
        public string Name { get; set; }
        public bool ReadOnly { get; set; }
        public string FormatString { get; set; }
        public DataGridViewContentAlignment Alignment { get; set; }
        public int Width { get; set; }
        /// <summary>
        /// When set, this very instance is configured and added to the grid in place of a new text
        /// box column.
        /// </summary>
        public DataGridViewColumn OverloadedColumnType { get; set; }
        public bool? Multiline { get; set; }
        public DataGridViewAutoSizeColumnMode AutoSizeMode { get; set; }

        public DataGridColumnDecorator()
        {
            this.ReadOnly = true;
            this.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves AutoSizeMode at the enum's zero
        /// value, NotSet, so the column follows the grid's own autosize mode.
        /// </summary>
        public DataGridColumnDecorator(string name)
        {
            this.Name = name;
            this.ReadOnly = true;
        }

        public static void DecorateGrid(DataGridView grid, IEnumerable<DataGridColumnDecorator> columnDescriptions)
        {
            // A null grid or null description list makes the call do nothing.
            if (grid != null && columnDescriptions != null)
            {   
                // deactivate autogeneration
                grid.AutoGenerateColumns = false;

                // add or redecorate columns
                foreach (var description in columnDescriptions)
                {
                    // remove existing column if any with same name
                    if (description.Name != null && grid.Columns.Contains(description.Name))
                    {
                        // Removing first means decorating a grid twice replaces columns instead of
                        // duplicating them, and the replacement is appended at the end, not at the
                        // old position.
                        grid.Columns.Remove(description.Name);
                    }
                    
                    DataGridViewColumn column = description.OverloadedColumnType;
                    if (column == null)
                    {
                        column = new DataGridViewTextBoxColumn();
                    }
                    // name and binding
                    if (!string.IsNullOrEmpty(description.Name))
                    {
                        // The name also becomes the binding property and the default header, so a
                        // description's Name must match the bound data's property name.
                        column.Name = description.Name;
                        column.DataPropertyName = description.Name;
                        column.HeaderText = description.Name;
                    }
                    if (!string.IsNullOrEmpty(description.Header))
                    {
                        column.HeaderText = description.Header;
                    }

                    // format?
                    if (!string.IsNullOrEmpty(description.FormatString))
                    {
                        column.DefaultCellStyle.Format = description.FormatString;
                    }
                    // A width of zero or less keeps the column's default width.
                    if (description.Width > 0)
                    {
                        column.Width = description.Width;
                    }
                    column.ReadOnly = description.ReadOnly;
                    // An unset Alignment is the enum's zero value, NotSet.
                    column.DefaultCellStyle.Alignment = description.Alignment;
                    // Null and false both leave the wrap mode as it was.
                    if (description.Multiline == true)
                    {
                        column.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                    }

                    column.AutoSizeMode = description.AutoSizeMode;
                    grid.Columns.Add(column);
                }
            }
        }


    } // end class
}
