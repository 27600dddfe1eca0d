/*
 * Runs an inventory analysis as a worker task. Run builds a WorkerInventory from a new CommandLine
 * that carries only the remove string and the recursive flag. It processes that inventory and then
 * exposes it as the task result.
 */
using System;
using Siemens.Automation.Setup.Sia.Engine.Inventory;
using Siemens.Automation.Setup.Core;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    public class AnalysisTask : WorkerTaskBase
    {
        public WorkerInventory Inventory { get; private set; }
        public string RemoveString { get; private set; }
        public Boolean Recursive { get; private set; }

        public AnalysisTask(string removeString, Boolean recursive)
        {
            RemoveString = removeString;
            Recursive = recursive;
        }

        public override void Run()
        {
            // Inventory is cleared first and assigned only after ProcessCommandLine returns. If
            // processing throws, GetResult therefore yields null rather than the inventory of an
            // earlier run.
            Inventory = null;
            RaiseProgressEvent("Starting inventory analysis...", null);
            WorkerInventory inv = new WorkerInventory(new CommandLine()
                {
                    Remove = RemoveString,
                    Recursive = Recursive
                });
            inv.ProcessCommandLine();
            Inventory = inv;
        }

        protected override object GetResult()
        {
            return Inventory;
        }

        protected override string GetName()
        {
            return "Analysis";
        }
    }
}
