/*
 * Uninstalls the parts of an inventory's uninstall script in script order. Results keeps a status
 * for each part, and progress events report each step. Every part starts as Wait, then becomes
 * Running, and after Inventory.Uninstall it becomes Success, Error or Skip. Once
 * CancellationPending is set, whether from outside or by a failed part, every remaining part is
 * marked Skip. GetResult hands back the status dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Sia.Engine.Exec.Result;
using Siemens.Automation.Setup.Sia.Engine.Inventory;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    public class ExecuteTask : WorkerTaskBase
    {
        public Dictionary<SoftPart, SoftPartStatus> Results { get; set; }
        public WorkerInventory Inventory { get; private set; }

        public ExecuteTask(WorkerInventory inventory)
        {
            Inventory = inventory;
            Results = new Dictionary<SoftPart, SoftPartStatus>();
        }

        public override void Run()
        {
            this.RaiseLogMessage(LogMessageSeverity.DebugBeginEnd, "START UNINSTALL");
            //Start execution
            if (Inventory != null)
            {
                // Percent is a decimal fraction from 0 to 1. With 4 parts, the third part (current
                // 2) reports 0.5 when it starts and 0.75 when it completes. An empty script leaves
                // total at 0, so the loops and the division are never reached.
                decimal total = Inventory.UninstallScript.Count;
                decimal current = 0;
                if (total > 0)
                {
                    this.RaiseLogMessage(LogMessageSeverity.DebugBeginEnd, "START UNINSTALL SCRIPT");
                    // The first pass lists the whole script as Wait before any uninstall starts.
                    // Results.Add throws if the same part appears twice in the script.
                    foreach (SoftPart part in Inventory.UninstallScript)
                    {
                        this.RaiseLogMessage(part.ToString());
                        Results.Add(part, SoftPartStatus.Wait);
                    }
                    this.RaiseLogMessage(LogMessageSeverity.DebugEnd, "END UNINSTALL SCRIPT");
                    foreach (SoftPart part in Inventory.UninstallScript)
                    {
                        if (CancellationPending)
                        {
                            Results[part] = SoftPartStatus.Skip;
                            ExecuteTaskProgressEventArgs e = new ExecuteTaskProgressEventArgs()
                            {
                                Action = string.Format("Skipping '{0}'", part.Name),
                                Part = part,
                                Percent = (current + 1) / total,
                                Result = null,
                                Status = SoftPartStatus.Skip,
                            };
                            this.RaiseProgressEvent(e);
                            this.RaiseLogMessage("Unit will be skipped due to pending cancellation: " + part.ToString());
                        }
                        else
                        {
                            Results[part] = SoftPartStatus.Running;
                            ExecuteTaskProgressEventArgs e = new ExecuteTaskProgressEventArgs()
                            {
                                Action = "Start uninstalling part: " + part.Name,
                                Status = SoftPartStatus.Running,
                                Part = part,
                                Percent = current / total,
                            };
                            this.RaiseProgressEvent(e);
                            // Cancellation is checked again after the Running event because a
                            // progress handler may set it. In that case the part stays Running in
                            // Results.
                            if (!CancellationPending)
                            {
                                this.RaiseLogMessage(LogMessageSeverity.DebugBeginEnd, "START uninstall of unit: " + part.ToString());
                                // The whole script is passed along with the part. A null result
                                // becomes Skip status, and the action text shows
                                // BATCH_INTERNAL_ERROR.
                                IInstallResult result = Inventory.Uninstall(part, Inventory.UninstallScript);
                                e = new ExecuteTaskProgressEventArgs()
                                {
                                    Action = string.Format("Completed '{0}'; Returned '{1}'", part.Name,
                                        result == null ? ResultCodeType.BATCH_INTERNAL_ERROR : result.ResultCode),
                                    Part = part,
                                    Percent = (current + 1) / total,
                                    Result = result,
                                    Status = result == null ? SoftPartStatus.Skip :
                                        (result.SetupSucceeded ? SoftPartStatus.Success : SoftPartStatus.Error),
                                };
                                this.RaiseLogMessage("Result: " + e.Action);
                                RaiseProgressEvent(e);
                                this.RaiseLogMessage(LogMessageSeverity.DebugEnd, "END uninstall of unit: " + part.ToString());
                                // A null or failed result sets CancellationPending, which sends
                                // every later part through the skip branch.
                                if (result == null || !result.SetupSucceeded)
                                {
                                    //stop uninstalling if a part fails to uninstall
                                    CancellationPending = true;
                                    this.RaiseLogMessage(LogMessageSeverity.Warning, "Further execution will be skipped due to failed uninstall of the unit.");
                                }
                            }
                            else
                            {
                                this.RaiseLogMessage("Unit will be skipped due to pending cancellation (from event): " + part.ToString());
                            }
                        }
                        // The counter advances for skipped parts too, so Percent keeps rising up
                        // to 1.
                        current++;
                    }
                }
            }
            else
            {
                // With no inventory nothing is added to Results, so GetResult returns an empty
                // dictionary.
                this.RaiseLogMessage(LogMessageSeverity.Warning, "Inventory is empty. Quiting");
            }
            this.RaiseLogMessage(LogMessageSeverity.DebugEnd, "END UNINSTALL");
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
}
