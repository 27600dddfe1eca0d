/*
 * Base for worker tasks: subclasses implement Run, GetResult and GetName, and report progress
 * through RaiseProgressEvent. Cancellation is cooperative. CancelAsync, or a handler setting
 * Cancel on the event args, only sets CancellationPending, which Run has to poll. Name and Result
 * forward to the abstract methods, and ToString returns Name for the debugger display.
 */
using System;
using System.Collections.Generic;

using Siemens.Automation.Setup.Sia.Engine.Inventory;
using Siemens.Automation.Setup.Core;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    [System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public abstract class WorkerTaskBase : MessageSender, IWorkerTask
    {
        public decimal Percent { get; protected set; }
        public bool CancellationPending { get; protected set; }
        public event TaskProgressEventHandler ProgressChanged;
        /// <summary>
        /// Handlers receive the Percent property's current value, so subclasses set Percent before
        /// calling.
        /// </summary>
        protected void RaiseProgressEvent(string action, decimal? percent = null)
        {
            if (ProgressChanged != null)
            {
                TaskProgressEventArgs e = new TaskProgressEventArgs { Action = action, Percent = this.Percent };
                ProgressChanged(this, e);
                if (e.Cancel)
                {
                    // Nothing here clears the flag again, so one cancel request stays in force for
                    // the rest of the run.
                    this.CancellationPending = true;
                }
            }
        }
        /// <summary>
        /// This overload passes the caller's args through unchanged, so the caller also sees any
        /// Cancel a handler set.
        /// </summary>
        protected void RaiseProgressEvent(TaskProgressEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
                if (e.Cancel)
                {
                    this.CancellationPending = true;
                }
            }
        }

        #region IWorkerTask Members
        public abstract void Run();

        public object Result
        {
            get { return this.GetResult(); }
        }
        protected abstract object GetResult();

        
        public List<string> Errors { get; private set; }

        public string Name 
        {
            get { return this.GetName(); }
        }
        protected abstract string GetName();
        #endregion

        public WorkerTaskBase()
            : base()
        {
            // Errors is created once here and subclasses add to it.
            this.Errors = new List<string>();
        }

        public override string ToString()
        {
            return this.Name;
        }

        public void CancelAsync()
        {
            this.CancellationPending = true;
        }
    } // end class
}
