namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    /// <summary>
    /// Excutes the analysis
    /// </summary>
    public class AnalysisTask : WorkerTaskBase
    {
        /// <summary>
        /// Gets the inventory object after the task has been completed.
        /// </summary>
        public WorkerInventory Inventory { get; private set; }

        /// <summary>
        /// Gets the remove string for deletion of POP that are not in external inventory.
        /// </summary>
        public string RemoveString { get; private set; }

        /// <summary>
        /// Gets a value indicating whether we analyze all directories and sub-directories in the install folder.
        /// </summary>
        /// <value><c>true</c> if recursive; otherwise, <c>false</c>.</value>
        public bool Recursive { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisTask"/> class.
        /// </summary>
        /// <param name="removeString">The remove string.</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        public AnalysisTask(string removeString, bool recursive)
        {
            // Stored values are copied into a new CommandLine on each Run.
            RemoveString = removeString;
            Recursive = recursive;
        }

        /// <summary>
        /// Runs the task. 
        /// </summary>
        public override void Run()
        {
            // Cleared first so that if ProcessCommandLine throws, Result is null rather than a
            // previous run's inventory.
            this.Inventory = null;

            // No percent is passed, so subscribers receive whatever Percent already holds.
            RaiseProgressEvent("Starting inventory analysis...");

            // Only Remove and Recursive are set; every other option keeps the CommandLine default.
            CommandLine cmd = new CommandLine();
            cmd.Remove = RemoveString;
            cmd.Recursive = Recursive;
            
            WorkerInventory inv = new WorkerInventory(cmd);
            inv.ProcessCommandLine();
            this.Inventory = inv;
        }

        /// <summary>
        /// Gets the result of the task.
        /// </summary>
        protected override object GetResult()
        {
            // Null before the first successful Run and after a failed one.
            return this.Inventory;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        protected override string GetName()
        {
            return "Analysis";
        }
    }
}
