/*
 * Entry point of the worker. It parses the command line and points the shared log file at a
 * resolved or default path. It then registers handlers that log any fatal exception, show the log
 * and end the application. Finally it starts one of three modes: the wizard form, a headless
 * inventory run that writes an output file, or the interactive worker form. Handlers are
 * registered before any mode starts, so an exception in any of them is logged the same way.
 */
using System;
using System.Windows.Forms;
using Siemens.Automation.Setup.Core;
using System.IO;

namespace Siemens.Automation.Setup.Inventory.Worker
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            //parse command line
            CommandLineParser parser = new CommandLineParser();
            // The parsed CommandLine drives everything below: LogFile picks the log path, and
            // AppWiz and OutputFile pick the run mode.
            CommandLine cmdline = parser.Parse<CommandLine>(args);

            //setup logfile
            LogFile lf = LogFile.CreateInstance();
            lf.LogLevel = 4;
            MessageSender ms = new MessageSender("Program");
            ms.RaiseLogMessage("Starting Inventory Worker. Command line: " + string.Join(" ", args));
            string logPath = cmdline.LogFile;
            if (!string.IsNullOrEmpty(logPath))
            {
                try
                {
                    // A relative path is made absolute against the current directory. If
                    // GetFullPath throws, for example on illegal path characters, the error is
                    // logged and logPath is cleared so that the default path below is used
                    // instead.
                    logPath = Path.GetFullPath(logPath);
                }
                catch (Exception ex)
                {
                    ms.RaiseLogMessage(ex);
                    logPath = null;
                }
            }
            // This branch runs both when no log file was given and when the given one failed to
            // resolve. The default file sits in a fixed subfolder of the common application data
            // folder, and its name carries the start time: a start at 14:05:09 gives a name ending
            // in _140509.log.
            if (string.IsNullOrEmpty(logPath))
            {
                string base_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                base_path = Path.Combine(base_path, @"Siemens\Automation\Logfiles\Setup");
                logPath = Path.Combine(base_path, string.Format("Inv_Worker_{0:yyyyMMdd_HHmmss}.log", DateTime.Now));
            }
            lf.FullPath = logPath;

            //setup unhandled exception handlers (abort program)
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.ThreadException += Application_ThreadException;

            //run main form or command line task
            if (cmdline.AppWiz)
            {
                Application.Run(new frmWizard());
            }
            else
            {
                if (!string.IsNullOrEmpty(cmdline.OutputFile))
                {
                    Tasks.WorkerInventory wi = new Tasks.WorkerInventory(cmdline);
                    wi.ProcessCommandLine();
                }
                else
                {
                    Application.Run(new frmInventoryWorker(cmdline));
                }
            }
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ExitProgramWhileExeption(e.Exception);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ExitProgramWhileExeption((Exception)e.ExceptionObject);
        }

        /// <summary>
        /// Application.Exit sits in finally so the program still exits if logging or showing the
        /// log throws. A null exception skips logging and only exits.
        /// </summary>
        private static void ExitProgramWhileExeption(Exception ex)
        {
            try
            {
                if (ex != null)
                {
                    MessageSender.RaiseLogMessage("FatalError", LogMessageSeverity.Error, ex.ToString(), "Exception", null);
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
