/*
 * Progress data for a single uninstall step: the part, its status and its install result, which is
 * null for skipped parts or steps still running.
 */
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Sia.Engine.Exec.Result;
using Siemens.Automation.Setup.Sia.Engine.Inventory;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    public class ExecuteTaskProgressEventArgs : TaskProgressEventArgs
    {
        public SoftPart Part { get; set; }
        public SoftPartStatus Status { get; set; }
        public IInstallResult Result { get; set; }
    }
}
