/*
 * Declares the contract for a worker task: a progress event, a Run entry point, a result object,
 * collected errors, a name and a cancellation request.
 */
using System.Collections.Generic;
using Siemens.Automation.Setup.Core;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    public delegate void TaskProgressEventHandler(object sender, TaskProgressEventArgs e);
    
    public interface IWorkerTask
    {
        event TaskProgressEventHandler ProgressChanged;

        void Run();

        object Result { get; }

        List<string> Errors { get; }

        string Name { get; }

        void CancelAsync();
    }
}
