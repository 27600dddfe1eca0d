using System;
using System.Collections.Generic;
using Siemens.Automation.Setup.Core;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    /// <summary>
    /// Event handler to receive progrss events during <see cref="IWorkerTask.Run"/>.
    /// </summary>
    /// <param name="sender">Object that raised event.</param>
    /// <param name="e">Event data structure for progress events.</param>
    public delegate void TaskProgressEventHandler(object sender, TaskProgressEventArgs e);

    /// <summary>
    /// A worker restricted to one task that can show some progress
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public abstract class WorkerTaskBase : MessageSender, IWorkerTask
    {
        /// <summary>
        /// Runs the task.
        /// </summary>
        public abstract void Run();

        /// <summary>
        /// Gets or sets the current progress in percent.
        /// </summary>
        public decimal Percent { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether [cancellation pending].
        /// </summary>
        public bool CancellationPending { get; protected set; }

        /// <summary>
        /// Gets the result of the task.
        /// </summary>
        protected abstract Object GetResult();

        /// <summary>
        /// Gets the name.
        /// </summary>
        protected abstract string GetName();
        
        /// <summary>
        /// Registers a callback for progress updates.
        /// </summary>
        public event TaskProgressEventHandler ProgressChanged;


        /// <summary>
        /// Prepares an <see cref="TaskProgressEventArgs"/> event object and calls all subscribers.
        /// </summary>
        /// <param name="action">
        ///   A string communicated to the progress form that indicates which action the task is
        ///   currently performing.
        /// </param>
        /// <param name="percent">
        ///   Optional. Assigns <see cref="WorkerTaskBase.Percent"/> before the event is raised.
        /// </param>
        protected void RaiseProgressEvent(string action, decimal? percent = null)
        {
            // Percent is updated even when nobody subscribes. Omitting percent repeats the last
            // value, e.g. after 40 a call with only an action reports 40 again.
            if (percent.HasValue)
            {
                this.Percent = percent.Value;
            }
            // Handlers run in turn on one args object, so whatever Cancel holds after the last
            // handler counts. Cancel only latches CancellationPending to true, and this class
            // never resets it; Run must poll the flag to stop.
            if (ProgressChanged != null)
            {
                TaskProgressEventArgs e = new TaskProgressEventArgs() { Action = action, Percent = this.Percent };
                ProgressChanged(this, e);
                if (e.Cancel)
                {
                    this.CancellationPending = true;
                }
            }
        }

        /// <summary>
        /// Prepares an <see cref="TaskProgressEventArgs"/> event object and calls all subscribers.
        /// </summary>
        /// <param name="e">
        ///  Event arguments from one of the constructors. See also <see cref="TaskProgressEventArgs"/> for additional information.
        /// </param>
        protected void RaiseProgressEvent(TaskProgressEventArgs e)
        {
            // Unlike the other overload, this does not copy e.Percent into Percent, so the
            // property can differ from what subscribers saw.
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
                if (e.Cancel)
                {
                    this.CancellationPending = true;
                }
            }
        }

        /// <summary>
        /// The result uf the last successfull call to <see cref="Run"/>.
        /// </summary>
        public object Result
        {
            // Calls GetResult on every read; nothing is cached here.
            get { return GetResult(); }
        }

        /// <summary>
        /// Error messages that occured when calling <see cref="Run"/>.
        /// </summary>
        public List<string> Errors { get; private set; }

        /// <summary>
        /// The displayable name of this task.
        /// </summary>
        public string Name
        {
            get { return this.GetName(); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerTaskBase"/> class.
        /// </summary>
        public WorkerTaskBase()
        {
            // Created once here with a private setter, so Errors is never null and callers add to
            // this same list.
            this.Errors = new List<string>();
        }

        /// <summary>
        /// Returns name of this task.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Sets eventcancled to true.
        /// </summary>
        public void CancelAsync()
        {
            // Only sets the flag; it does not interrupt a running Run.
            CancellationPending = true;
        }
    }
}
