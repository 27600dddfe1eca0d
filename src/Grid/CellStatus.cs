/*
 * Maps a grid cell's value to a status icon. InitImages fills a static table with one bitmap per
 * SoftPartStatus, taken from resources. GetFormattedValue parses the cell value's text into that
 * enum and returns the matching bitmap. Null, DBNull, unparsable or unlisted values fall back to
 * the disabled LED icon. Until InitImages has run, the table is empty and every cell shows the
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;

using Siemens.Automation.Setup.Inventory.Worker.Tasks;
using System.Windows.Forms.Design;
using Siemens.Automation.Setup.Inventory.Worker.Properties;

namespace Siemens.Automation.Setup.Inventory.Worker.Grid
{
    public class CellStatus : DataGridViewImageCell
    {
        public static void InitImages()
        {
            // Replacing the dictionary rather than adding to the old one keeps a second InitImages
            // call from throwing on duplicate keys.
            s_StatusImages = new Dictionary<SoftPartStatus, Bitmap>();
            s_StatusImages.Add(SoftPartStatus.Error, Resources.ICO_PE_LEDRed.ToBitmap());
            s_StatusImages.Add(SoftPartStatus.Running, Resources.ICO_PE_SetupActive.ToBitmap());
            s_StatusImages.Add(SoftPartStatus.Skip, Resources.ICO_PE_LEDYellow.ToBitmap());
            s_StatusImages.Add(SoftPartStatus.Success, Resources.ICO_PE_LEDGreen.ToBitmap());
            s_StatusImages.Add(SoftPartStatus.Wait, Resources.ICO_PE_LEDdisabled.ToBitmap());
        }
        
        private static Dictionary<SoftPartStatus, Bitmap> s_StatusImages = new Dictionary<SoftPartStatus, Bitmap>();

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            Bitmap image = null;
			if (value != null && value != DBNull.Value)
			{
                try
                {
                    // Formatting through "{0}" turns enum values, names such as "Running" and
                    // numeric strings into text Enum.Parse accepts; a number outside the enum
                    // still parses but then misses ContainsKey.
                    SoftPartStatus status = (SoftPartStatus)Enum.Parse(typeof(SoftPartStatus), string.Format("{0}", value));
                    if (s_StatusImages.ContainsKey(status))
                    {
                        image = s_StatusImages[status];
                    }
                }
                catch (Exception)
                {
                }
            }
            // The fallback converts the icon to a new bitmap on each call instead of using the
            // table.
            return image ?? Resources.ICO_PE_LEDdisabled.ToBitmap();
        }
    }
}
