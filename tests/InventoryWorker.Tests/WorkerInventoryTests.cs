/*
 * Checks the analysis that turns a Remove string into an uninstall script, and checks Uninstall
 * for single parts, on the sample registry. AssertParentsFirst verifies the order rule that every
 * analysis result must keep, and Part looks up a part by name regardless of case. The Uninstall
 * tests then confirm which keys each kind of part deletes and which it leaves.
 */
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Setup.Inventory.Worker.Tasks;
using Siemens.Automation.Setup.Sia.Engine.Inventory;
using Xunit;

namespace InventoryWorker.Tests
{
    public class WorkerInventoryTests
    {
        /// <summary>
        /// Unknown parts have no place in the uninstall order and come last.
        /// </summary>
        static void AssertParentsFirst(WorkerInventory inventory)
        {
            // Every parent of a part that is also in the script, unless it is Unknown, must sit at
            // a lower index. For example, with Remove=Beta, beta must come before B, whose client
            // is beta.
            List<SoftPart> script = inventory.UninstallScript;
            foreach (SoftPart part in script)
            {
                Assert.All(part.ParentParts.Values.Where(p => script.Contains(p) && p.PartType != SoftPartType.Unknown), parent => Assert.True(script.IndexOf(parent) < script.IndexOf(part), parent + " before " + part));
            }
        }

        static SoftPart Part(WorkerInventory inventory, string name)
        {
            // Single fails the test if the name matches no part or more than one part.
            return inventory.UninstallScript.Single(p => string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The rows cover a unit id path matched regardless of case, a comma list with spaces, and
        /// a product pulling in its units. Non-recursive Beta takes beta and B but not Shared,
        /// whose clients also include alpha. Recursive Beta reaches every part except the edition
        /// ed1.
        /// </summary>
        [Theory]
        [InlineData("Beta", false, "B beta")]
        [InlineData(@"setupunits\MSI_B", false, "B")]
        [InlineData("Tool, b", false, "B Tool")]
        [InlineData("Alpha", false, "A alpha B beta PatchA Shared Tool")]
        [InlineData("Beta", true, "A alpha B beta gone Orphan pack PatchA Shared Tool")]
        public void Analysis_TakesIdsOrNamesWithTheirRelatedUnitsParentsFirst(string remove, bool recursive, string expected)
        {
            using (Machine.Sample())
            {
                WorkerInventory inventory = Machine.Analyse(remove, recursive);
                // The names are sorted so the result compares as a set; the order itself is
                // checked by AssertParentsFirst.
                Assert.Equal(expected, string.Join(" ", Machine.Names(inventory).OrderBy(n => n, System.StringComparer.OrdinalIgnoreCase)));
                AssertParentsFirst(inventory);
            }
        }

        [Fact]
        public void Analysis_PutsPartsThatHaveNoUninstallOrderLast()
        {
            using (Machine.Sample())
            {
                // The Unknown part gone is the last part of the recursive script.
                Assert.Equal(SoftPartType.Unknown, Machine.Analyse("Beta", true).UninstallScript.Last().PartType);
                // "all" takes all 11 parts. The last two are the edition and the Unknown part, in
                // either order.
                List<SoftPart> all = Machine.Analyse("all").UninstallScript;
                Assert.Equal(11, all.Count);
                Assert.Equal(new[] { "Edition", "Unknown" }, all.Skip(9).Select(p => p.PartType.ToString()).OrderBy(t => t));
            }
        }

        [Fact]
        public void Analysis_NameMatchingNoneOrSeveralPartsRemovesNothing()
        {
            using (Machine machine = Machine.Sample())
            {
                // A name that matches no part gives an empty script.
                Assert.Empty(Machine.Analyse("Nothing").UninstallScript);
                // A second edition holding a product alpha makes the name Alpha match two parts,
                // so nothing is removed.
                machine.Key(@"ed2\Products\alpha");
                Assert.Empty(Machine.Analyse("Alpha").UninstallScript);
            }
        }

        [Fact]
        public void Uninstall_ProductAndBundleDeleteTheirKeysAndClientEntries()
        {
            using (Machine.Sample())
            {
                WorkerInventory inventory = Machine.Analyse("Pack", true);
                // Removing alpha deletes its product key and its client entries under units and
                // under the bundle. The unit msi_a and the product beta stay.
                Assert.True(inventory.Uninstall(Part(inventory, "Alpha"), inventory.UninstallScript).SetupSucceeded);
                Assert.False(Machine.Exists(@"ed1\Products\alpha"));
                Assert.False(Machine.Exists(@"SetupUnits\msi_a\Clients\alpha"));
                Assert.False(Machine.Exists(@"SetupUnits\orphan\Clients\Alpha"));
                Assert.False(Machine.Exists(@"Global\Bundles\pack\Products\Alpha"));
                Assert.True(Machine.Exists(@"SetupUnits\msi_a"));
                Assert.True(Machine.Exists(@"ed1\Products\beta"));

                // Removing pack afterwards deletes the whole bundle key.
                Assert.True(inventory.Uninstall(Part(inventory, "Pack"), inventory.UninstallScript).SetupSucceeded);
                Assert.False(Machine.Exists(@"Global\Bundles\pack"));
            }
        }

        [Fact]
        public void Uninstall_UnknownPartDeletesOnlyTheDeadClientEntries()
        {
            using (Machine.Sample())
            {
                // gone is an Unknown part and is the only part in its script.
                WorkerInventory inventory = Machine.Analyse("Gone");
                // Its uninstall deletes only the dead client entry, so orphan keeps its alpha
                // entry.
                Assert.True(inventory.Uninstall(inventory.UninstallScript.Single(), inventory.UninstallScript).SetupSucceeded);
                Assert.False(Machine.Exists(@"SetupUnits\orphan\Clients\Gone"));
                Assert.True(Machine.Exists(@"SetupUnits\orphan\Clients\Alpha"));
            }
        }

        [Fact]
        public void Uninstall_PatchRunsOnlyWhenItsMsiStays()
        {
            using (Machine.Sample())
            {
                // A is in this script, so PatchA does not run: it reports success and its key
                // stays.
                WorkerInventory withMsi = Machine.Analyse("A");
                Assert.True(withMsi.Uninstall(Part(withMsi, "PatchA"), withMsi.UninstallScript).SetupSucceeded);
                Assert.True(Machine.Exists(@"SetupUnits\patch_a"));

                // When PatchA is the only part in the script, it runs and deletes its own key,
                // while its MSI msi_a stays.
                WorkerInventory alone = Machine.Analyse("PatchA");
                Assert.True(alone.Uninstall(Part(alone, "PatchA"), alone.UninstallScript).SetupSucceeded);
                Assert.False(Machine.Exists(@"SetupUnits\patch_a"));
                Assert.True(Machine.Exists(@"SetupUnits\msi_a"));
            }
        }
    }
}
