/*
 * Base progress data: Percent, a fraction from 0 to 1 in ExecuteTask, plus a text describing the
 * current action and a Cancel flag.
 */
using System;
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Sia.Engine.Exec.Result;
using Siemens.Automation.Setup.Sia.Engine.Inventory;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    public class TaskProgressEventArgs : EventArgs
    {
        public decimal Percent { get; set; }
        public String Action { get; set; }
        public Boolean Cancel { get; set; }
    }
}
