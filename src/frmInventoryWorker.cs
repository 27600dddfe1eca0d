/*
 * When the window is shown, an analysis task runs on a background thread for the command line's
 * Remove string and Recursive flag, and its result fills the grid with one row per part of the
 * uninstall script. Uninstall, clicked or started at once in quiet mode, then runs an execute task
 * over that same inventory. Both tasks share m_task, so Cancel can stop whichever is running.
 * Progress events are sent back to the UI thread to update the label, the bar and the row of the
 * part they name. The analysis must finish first, because only its completion callback sets
 * m_inventory.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using Siemens.Automation.Setup.Sia.Engine.Inventory;

using Siemens.Automation.Setup.Inventory.Worker.Grid;
using Siemens.Automation.Setup.Inventory.Worker.Tasks;

namespace Siemens.Automation.Setup.Inventory.Worker
{
    /// <summary>
    /// Uninstall mode: analyses the command line's Remove string, lists the uninstall script and
    /// runs it, showing each part's status.
    /// </summary>
    public partial class frmInventoryWorker : Form
    {
        private readonly CommandLine m_cmdLine;
        /// <summary>
        /// Each part's grid row, so progress events can find the row to update. Dictionary.Add
        /// throws if a part already has a row.
        /// </summary>
        private readonly Dictionary<SoftPart, DataGridViewRow> m_rows = new Dictionary<SoftPart, DataGridViewRow>();
        /// <summary>
        /// Stays null until the analysis callback runs. Uninstall starts disabled in the designer,
        /// so StartUninstall never sees null here.
        /// </summary>
        private WorkerInventory m_inventory;
        // The task that runs now, if any; Cancel stops it instead of closing the window.
        private WorkerTaskBase m_task;

        public frmInventoryWorker(CommandLine cmdLine)
        {
            InitializeComponent();
            m_cmdLine = cmdLine;

            CellStatus.InitImages();
            // The Shown handler's Rows.Add passes status first and then name, matching the order
            // listed here. The progress handler finds the status cell by the name "Status".
            DataGridColumnDecorator.DecorateGrid(grdUnits, new DataGridColumnDecorator[] {
                new DataGridColumnDecorator("Status")
                {
                    OverloadedColumnType = new DataGridViewImageColumn() { CellTemplate = new CellStatus() },
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                },
                new DataGridColumnDecorator("Name")
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                },
            });

            // The work starts on Shown rather than here, so the window has a handle before the
            // worker thread calls BeginInvoke.
            Shown += new EventHandler(frmInventoryWorker_Shown);
            btnUninstall.Click += new EventHandler(btnUninstall_Click);
            btnCancel.Click += new EventHandler(btnCancel_Click);
        }

        void frmInventoryWorker_Shown(object sender, EventArgs e)
        {
            AnalysisTask analysis = new AnalysisTask(m_cmdLine.Remove, m_cmdLine.Recursive);
            RunTask(analysis, delegate
            {
                m_inventory = analysis.Inventory;
                foreach (SoftPart part in m_inventory.UninstallScript)
                {
                    m_rows.Add(part, grdUnits.Rows[grdUnits.Rows.Add(SoftPartStatus.Wait, part.Name)]);
                }
                // For example, three parts give "3 unit(s) to uninstall".
                lblAction.Text = string.Format("{0} unit(s) to uninstall", m_inventory.UninstallScript.Count);
                // With an empty script the button stays disabled, but quiet mode still starts an
                // execute task and then closes.
                btnUninstall.Enabled = m_inventory.UninstallScript.Count > 0;
                if (m_cmdLine.Quiet)
                {
                    StartUninstall();
                }
            });
        }

        void btnUninstall_Click(object sender, EventArgs e)
        {
            StartUninstall();
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            if (m_task != null)
            {
                m_task.CancelAsync();
            }
            else
            {
                Close();
            }
        }

        private void StartUninstall()
        {
            // The button is disabled first, so a second click cannot start another execute task
            // over the same inventory.
            btnUninstall.Enabled = false;
            RunTask(new ExecuteTask(m_inventory), delegate
            {
                // Outside quiet mode the window stays open so the final status of each part can be
                // read.
                if (m_cmdLine.Quiet)
                {
                    Close();
                }
            });
        }

        /// <summary>
        /// Runs the task off the UI thread and shows its progress; done runs on the UI thread
        /// afterwards. An exception in the task reaches Program's unhandled exception handler.
        /// </summary>
        private void RunTask(WorkerTaskBase task, MethodInvoker done)
        {
            // This is set before the thread starts, so Cancel sees the task at once.
            m_task = task;
            task.ProgressChanged += new TaskProgressEventHandler(task_ProgressChanged);
            // As a background thread, it does not keep the process alive after the window closes.
            new Thread(delegate()
            {
                task.Run();
                BeginInvoke((MethodInvoker)delegate
                {
                    // m_task must be cleared before done runs. In quiet mode, done starts the
                    // execute task, which sets m_task again, and clearing it afterwards would lose
                    // that task.
                    m_task = null;
                    done();
                });
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// This is raised on the worker thread, so all control updates are posted to the UI thread.
        /// </summary>
        void task_ProgressChanged(object sender, TaskProgressEventArgs e)
        {
            BeginInvoke((MethodInvoker)delegate
            {
                lblAction.Text = e.Action;
                // Percent is a fraction: 0.4 with the default Maximum of 100 gives 40. A value
                // outside 0..1 makes the Value setter throw.
                prgProgress.Value = (int)(e.Percent * prgProgress.Maximum);
                ExecuteTaskProgressEventArgs exec = e as ExecuteTaskProgressEventArgs;
                // Only execute-task events name a part. Analysis progress moves only the label and
                // the bar.
                if (exec != null && m_rows.ContainsKey(exec.Part))
                {
                    m_rows[exec.Part].Cells["Status"].Value = exec.Status;
                }
            });
        }
    }
}
