/*
 * Runs ExecuteTask over an inventory analysed from the sample registry. The tests check the
 * progress events it raises and the status it records for each part when a part fails or a handler
 * cancels the run.
 */
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Setup.Inventory.Worker.Tasks;
using Xunit;

namespace InventoryWorker.Tests
{
    public class ExecuteTaskTests
    {
        [Fact]
        public void FailedPart_IsErrorAndTheRestAreSkippedAsPercentRunsToOne()
        {
            using (Machine.Sample())
            {
                ExecuteTask task = new ExecuteTask(Machine.Analyse("A"));
                // A's unit key is deleted after the analysis, so the inventory still lists A but
                // its uninstall reports Error.
                Machine.Delete(@"SetupUnits\msi_a");
                List<string> events = new List<string>();
                task.ProgressChanged += (s, e) => events.Add(((ExecuteTaskProgressEventArgs)e).Part.Name + " " + ((ExecuteTaskProgressEventArgs)e).Status + " " + e.Percent);
                task.Run();

                // Two parts give steps of 0.5. A starts at 0 and ends as Error at 0.5, then PatchA
                // is skipped at 1, so patch_a's key stays.
                Assert.Equal(new[] { "A Running 0", "A Error 0.5", "PatchA Skip 1" }, events);
                Assert.True(Machine.Exists(@"SetupUnits\patch_a"));
            }
        }

        [Fact]
        public void CancelFromTheProgressHandler_LeavesThePartRunningAndSkipsTheRest()
        {
            using (Machine.Sample())
            {
                ExecuteTask task = new ExecuteTask(Machine.Analyse("Beta"));
                // Cancel is set on the first event already. This stops the run: beta keeps the
                // status Running, B is skipped, and neither key is deleted.
                task.ProgressChanged += (s, e) => e.Cancel = true;
                task.Run();

                Assert.Equal(new[] { "beta Running", "B Skip" }, task.Results.Select(r => r.Key.Name + " " + r.Value));
                Assert.True(Machine.Exists(@"ed1\Products\beta"));
                Assert.True(Machine.Exists(@"SetupUnits\msi_b"));
            }
        }
    }
}
