/*
 * Declares the contract for background worker tasks: run, report progress through a cancellable
 * event, and expose result, errors and name, plus the status values shown per software part.
 */
using System.Collections.Generic;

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

    public enum SoftPartStatus
    {
        Wait,
        Running,
        Error,
        Success,
        Skip
    }
}
