/*
 * Checks the component grid of the wizard. After loading the exported sample plus one extra unit,
 * selecting alpha lists the units of alpha and of its child beta.
 */
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Siemens.Automation.Setup.Inventory.Worker;
using Xunit;

namespace InventoryWorker.Tests
{
    public class WizardTests
    {
        [Fact]
        public void Components_ListEachUnitOnceByDisplayNameElseNameWithoutForeignAndPatchUnits()
        {
            using (Machine machine = Machine.Sample())
            {
                // Plain has no DisplayName, so the grid shows its Name. Its only client is beta,
                // yet it still appears under alpha.
                machine.Key(@"SetupUnits\plain", "Name=Plain", "SetupType=MSI").Key(@"SetupUnits\plain\Clients\beta");
                using (frmWizard form = JobTests.Load(new frmWizard()))
                {
                    TreeNode alpha = Machine.Field<TreeView>(form, "trvProducts").Nodes[0].Nodes[0];
                    // SelectNode is private, so it is invoked by reflection, as a click on alpha
                    // would do.
                    typeof(frmWizard).GetMethod("SelectNode", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { alpha });

                    DataTable table = (DataTable)Machine.Field<DataGridView>(form, "grdComponents").DataSource;
                    // Tool (Foreign) and PatchA (Patch) are left out, and Shared, whose clients
                    // are alpha and beta, appears only once.
                    Assert.Equal(new[] { "A unit", "B unit", "Orphan unit", "Plain", "Shared unit" },
                        table.DefaultView.Cast<DataRowView>().Select(r => (string)r["Name"]));
                }
            }
        }
    }
}
