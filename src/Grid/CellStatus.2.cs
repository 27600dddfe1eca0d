using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System;
using Siemens.Automation.Setup.Inventory.Worker.Properties;
using Siemens.Automation.Setup.Inventory.Worker.Tasks;

namespace Siemens.Automation.Setup.Inventory.Worker.Grid
{
    /// <summary>
    /// Display status symbol in cells.
    /// </summary>
    public class CellStatus : DataGridViewImageCell
    {

        /// <summary>
        /// Create images for this type of cell.
        /// </summary>
        public static void InitImages()
        {
            // Replaces the whole dictionary, so calling it again does not throw on duplicate keys.
            // Until it is called, the dictionary is empty and every cell shows the disabled image.
            s_StatusImages = new Dictionary<SoftPartStatus, Bitmap>();
            s_StatusImages.Add(SoftPartStatus.Error, Resources.ICO_PE_LEDRed.ToBitmap());
            s_StatusImages.Add(SoftPartStatus.Running, Resources.ICO_PE_SetupActive.ToBitmap());
            s_StatusImages.Add(SoftPartStatus.Skip, Resources.ICO_PE_LEDYellow.ToBitmap());
            s_StatusImages.Add(SoftPartStatus.Success, Resources.ICO_PE_LEDGreen.ToBitmap());
            s_StatusImages.Add(SoftPartStatus.Wait, Resources.ICO_PE_LEDdisabled.ToBitmap());
        }

        /// <summary>
        /// Formats the value for display.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="cellStyle">The cell style.</param>
        /// <param name="valueTypeConverter">The value type converter.</param>
        /// <param name="formattedValueTypeConverter">The formatted value type converter.</param>
        /// <param name="context">The context.</param>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // The disabled image is made only as the fallback for null, DBNull, text that is not a
            // SoftPartStatus name or number, and statuses with no entry in the dictionary.
            Bitmap bm = null;

            if (value != null && value != DBNull.Value)
            {
                try
                {
                    // string.Format lets the value be either a SoftPartStatus or its name as text,
                    // e.g. "Success". Parsing is case-sensitive.
                    SoftPartStatus status = (SoftPartStatus)Enum.Parse(typeof(SoftPartStatus), string.Format("{0}", value));
                    if (s_StatusImages.ContainsKey(status))
                    {
                        bm = s_StatusImages[status];
                    }
                }
                catch (Exception)
                {
                }
            }
            return bm ?? Resources.ICO_PE_LEDdisabled.ToBitmap();
        }

        private static Dictionary<SoftPartStatus, Bitmap> s_StatusImages = new Dictionary<SoftPartStatus, Bitmap>();
    }
}
