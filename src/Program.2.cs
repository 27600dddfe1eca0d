/*
 * Main reads the command line, sets up the log file, registers fatal-error handlers, and then
 * starts one of three modes. If AppWiz is set, it shows the wizard form. Otherwise, if an output
 * file is given, it runs the inventory with no window. If neither applies, it opens the inventory
 * worker form. The log file and both exception handlers are in place before any mode starts, so
 * failures in any mode reach the same log.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Inventory.Worker.Tasks;


namespace Siemens.Automation.Setup.Inventory.Worker
{
    /// <summary>
    /// application driver.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Analyze command line
            CommandLineParser parser = new CommandLineParser();
            CommandLine data = parser.Parse<CommandLine>(args);

            // Setup logfile. Nonpagable execution level logging will go to logfile this way.
            LogFile lf = LogFile.CreateInstance();
            lf.LogLevel = 4; // nonpagable execution
            MessageSender sender = new MessageSender("Program");
            sender.RaiseLogMessage("Starting Inventory Worker. Command line: " + string.Join(" ", args));

            // A path given on the command line is made absolute; a malformed path throws, is
            // logged, and is cleared so the default below is used.
            string fullName = data.LogFile;
            if (!string.IsNullOrEmpty(fullName))
            {
                try
                {
                    fullName = Path.GetFullPath(fullName);
                }
                catch (Exception ex)
                {
                    sender.RaiseLogMessage(ex);
                    fullName = null;
                }
            }
            // This branch covers both a missing path and a rejected one. The default file lives
            // under the common application data folder and is named from the local start time in
            // yyyyMMdd_HHmmss form, so each run gets its own file.
            if (string.IsNullOrEmpty(fullName))
            {
                fullName = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                fullName = Path.Combine(fullName, @"Siemens\Automation\Logfiles\Setup");
                fullName = Path.Combine(fullName, string.Format("Inv_Worker_{0:yyyyMMdd_HHmmss}.log", DateTime.Now));
            }
            lf.FullPath = fullName;

            // Setup exception handling
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // ThreadException catches exceptions raised on the Windows Forms UI thread, and
            // UnhandledException catches the rest; both end in the same exit routine.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);


            // AppWiz is checked first, so it wins even when an output file is also given.
            if (data.AppWiz)
            {
                Application.Run(new frmWizard());
            }
            else
            {
                if (!string.IsNullOrEmpty(data.OutputFile))
                {
                    WorkerInventory inv = new WorkerInventory(data);
                    inv.ProcessCommandLine();
                }
                else
                {
                    Application.Run(new frmInventoryWorker(data));
                }
            }
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ExitProgramWhileExeption(e.Exception);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ExitProgramWhileExeption((Exception)e.ExceptionObject);
        }

        /// <summary>
        /// Logs the exception text as a fatal error and shows the log file, then exits the
        /// application. Exit sits in the finally block, so the application still exits if logging
        /// or showing the log throws. A null exception skips logging and only exits.
        /// </summary>
        static void ExitProgramWhileExeption(Exception ex)
        {
            try
            {
                if (ex != null)
                {
                    MessageSender.RaiseLogMessage("FatalError",
                                                  LogMessageSeverity.Execution,
                                                  ex.ToString(),      // printout
                                                  "Exception",        // type
                                                  null);
                    LogFile.ShowLogfile();
                }
            }
            finally
            {
                Application.Exit();
            }
        }
    }
}
