/*
 * Runs the uninstall pass over the ordered part list that WorkerInventory built, calling
 * WorkerInventory.Uninstall for one part at a time and recording a SoftPartStatus for each part in
 * Results. Every part is first logged and marked Wait. Each part then gets a Running progress
 * event, the uninstall call, and a completion event carrying the result. The first failed or null
 * result sets CancellationPending, so each later part is marked Skip instead of being run.
 * GetResult returns the Results dictionary, and the event-args classes carry part, status, result
 * and a progress fraction to listeners.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Setup.Sia.Engine.Inventory;
using Siemens.Automation.Setup.Sia.Engine.Exec.Result;
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Sia.Engine.Inventory.Data;
using Siemens.Automation.Setup.Core.Tools;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    public class ExecuteTask : WorkerTaskBase
    {
        /// <summary>
        /// Run fills this with Dictionary.Add, so the script must not hold the same part twice, and
        /// the instance cannot be run again over the same script.
        /// </summary>
        public Dictionary<SoftPart, SoftPartStatus> Results { get; set; }

        /// <summary>
        /// May be null, in which case Run only logs a warning and Results stays empty.
        /// </summary>
        public WorkerInventory Inventory { get; private set; }

        public ExecuteTask(WorkerInventory inventory)
        {
            Inventory = inventory;
            Results = new Dictionary<SoftPart, SoftPartStatus>();
        }

        public override void Run()
        {
            RaiseLogMessage(LogMessageSeverity.Important, "START UNINSTALL");
            if (Inventory != null)
            {
                // Decimal keeps the division exact, giving a fraction from 0 to 1. For example,
                // with 4 parts the third part starts at 2/4 = 0.5 and finishes at 3/4 = 0.75.
                decimal total = Inventory.UninstallScript.Count;
                decimal current = 0;

                if (total > 0)
                {
                    RaiseLogMessage(LogMessageSeverity.Important, "START UNINSTALL SCRIPT");
                    foreach (var part in Inventory.UninstallScript)
                    {
                        RaiseLogMessage(part.ToString());
                        // All parts are registered as Wait before any uninstall starts, so a
                        // reader of Results sees the whole plan up front.
                        Results.Add(part, SoftPartStatus.Wait);
                    }
                    RaiseLogMessage(LogMessageSeverity.Significant, "END UNINSTALL SCRIPT");

                    foreach (var part in Inventory.UninstallScript)
                    {
                        // Once set, whether by the caller or by a failure below, every remaining
                        // part gets Skip, and current still advances so the fraction reaches 1.
                        if (CancellationPending)
                        {
                            Results[part] = SoftPartStatus.Skip;
                            var skipperArgs = new ExecuteTaskProgressEventArgs() { Action = string.Format("Skipping '{0}'", part.Name), Part = part, Percent = ++current / total, Result = null, Status = SoftPartStatus.Skip };
                            RaiseProgressEvent(skipperArgs);
                            RaiseLogMessage("Unit will be skipped due to pending cancellation: " + part.ToString());
                            continue;
                        }

                        Results[part] = SoftPartStatus.Running;
                        var startArg = new ExecuteTaskProgressEventArgs() { Action = "Start uninstalling part: " + part.Name, Status = SoftPartStatus.Running, Part = part, Percent = current / total };
                        RaiseProgressEvent(startArg);

                        // Checked again after the start event has been raised. The part is then
                        // left without an uninstall call and without a completion event.
                        if (CancellationPending)
                        {
                            RaiseLogMessage("Unit will be skipped due to pending cancellation (from event): " + part.ToString());
                            ++current;
                            continue;
                        }

                        RaiseLogMessage(LogMessageSeverity.Important, "START uninstall of unit: " + part.ToString());
                        // The whole script is passed so Uninstall can tell which other parts are
                        // also being removed.
                        IInstallResult result = Inventory.Uninstall(part, Inventory.UninstallScript);
                        // A null result is reported as Failed with Error status, the same as an
                        // unsuccessful one.
                        var resultArgs = new ExecuteTaskProgressEventArgs() { Action = string.Format("Completed '{0}'; Returned '{1}'", part.Name, result == null ? ResultCodeType.Failed : result.ResultCode), Part = part, Percent = ++current / total, Result = result, Status = result == null ? SoftPartStatus.Error : (result.SetupSucceeded ? SoftPartStatus.Success : SoftPartStatus.Error) };
                        RaiseLogMessage("Result: " + resultArgs.Action);
                        RaiseProgressEvent(resultArgs);
                        RaiseLogMessage(LogMessageSeverity.Significant, "END uninstall of unit: " + part.ToString());

                        // Stops the pass on the first failure by turning every following part into
                        // a skip.
                        if (result == null || !result.SetupSucceeded)
                        {
                            CancellationPending = true;
                            RaiseLogMessage(LogMessageSeverity.Warning, "Further execution will be skipped due to failed uninstall of the unit.");
                        }
                    }
                }
            }
            else
            {
                RaiseLogMessage(LogMessageSeverity.Warning, "Inventory is empty. Quiting");
            }
            RaiseLogMessage(LogMessageSeverity.Significant, "END UNINSTALL");
        }

        protected override object GetResult()
        {
            return Results;
        }

        protected override string GetName()
        {
            return "Execute";
        }
    }

    public class TaskProgressEventArgs : EventArgs
    {
        public decimal Percent { get; set; }
        public string Action { get; set; }
        public bool Cancel { get; set; }
    }

    public class ExecuteTaskProgressEventArgs : TaskProgressEventArgs
    {
        public SoftPart Part { get; set; }

        public SoftPartStatus Status { get; set; }

        public IInstallResult Result { get; set; }
    }
}
