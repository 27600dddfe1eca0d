/*
 * Drives the program end to end over the sample registry: the quiet uninstall window, XML export,
 * the wizard tree, the log file and command line parsing. RunProgram starts InventoryWorker.exe
 * under mono in a fresh temporary folder, so relative paths such as run.log and out.xml land
 * there, and it collects standard error. Load exports the inventory in-process and passes it to
 * the wizard through the private LoadData. Tests that need installed software wrap their work in
 * Machine.Sample, so the keys are built before the test and removed after it.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Siemens.Automation.Setup.Inventory.Worker;
using Siemens.Automation.Setup.Inventory.Worker.Tasks;
using Siemens.Automation.Setup.Sia.Engine.Inventory;
using Xunit;

namespace InventoryWorker.Tests
{
    /// <summary>
    /// One test for each mode of the program, run as the program runs it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Runs the program in a folder of its own and returns that folder.
        /// </summary>
        static string RunProgram(string args)
        {
            // Any text on standard error fails the test, and that text becomes the failure
            // message.
            string errors;
            string dir = RunProgram(args, out errors);
            Assert.True(errors.Length == 0, errors);
            return dir;
        }

        static string RunProgram(string args, out string errors)
        {
            // Each run gets a new folder named by a GUID, so the outputs of separate runs never
            // mix.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The executable path is quoted so that a base folder containing spaces stays one
            // argument; args is appended as given.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InventoryWorker.exe") + "\" " + args)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(start))
            {
                // Standard error is read to its end before waiting, so a full pipe cannot block
                // the child while the test waits for it to exit.
                errors = process.StandardError.ReadToEnd();
                // The program must exit within 60 seconds, or the test fails.
                Assert.True(process.WaitForExit(60000));
            }
            return dir;
        }

        [Fact]
        public void Uninstall_QuietWindowRemovesTheProductsUnitsAndClosesItself()
        {
            using (Machine.Sample())
            {
                // Quiet mode with Remove=Beta makes the window uninstall beta's parts and close on
                // its own, without asking for confirmation.
                frmInventoryWorker form = new frmInventoryWorker(new CommandLine() { Remove = "Beta", Quiet = true });
                string[] rows = null;
                // The rows are read while the form is closing, before its grid is disposed.
                form.FormClosing += delegate
                {
                    rows = Machine.Field<DataGridView>(form, "grdUnits").Rows.Cast<DataGridViewRow>()
                        .Select(r => r.Cells["Status"].Value + " " + r.Cells["Name"].Value).ToArray();
                };
                // Closes a window that hangs, so that the test fails instead of waiting forever.
                Timer timeout = new Timer() { Interval = 30000 };
                timeout.Tick += delegate { form.Close(); };
                timeout.Start();
                // Application.Run blocks until the form closes, either by itself or through the
                // timer.
                Application.Run(form);
                timeout.Dispose();

                // beta and its unit B both succeed. The Shared unit loses only beta's client entry
                // and stays, because alpha is still its client.
                Assert.Equal(new[] { "Success beta", "Success B" }, rows);
                Assert.False(Machine.Exists(@"ed1\Products\beta"));
                Assert.False(Machine.Exists(@"SetupUnits\msi_b"));
                Assert.False(Machine.Exists(@"SetupUnits\msi_shared\Clients\beta"));
                Assert.True(Machine.Exists(@"SetupUnits\msi_shared"));
            }
        }

        [Fact]
        public void Export_WritesEveryPartAndRelationReadableBack()
        {
            using (Machine.Sample())
            {
                // The relative -o path puts out.xml in the run's own folder.
                string dir = RunProgram("-l run.log -o out.xml");

                InventoryDS ds = new InventoryDS();
                ds.ReadXml(Path.Combine(dir, "out.xml"));
                // Sorting by part type groups the 11 parts: one edition, two products (alpha and
                // beta), one bundle (pack), six units, and one Unknown part for the dead client
                // gone.
                Assert.Equal(new[] { "Edition", "SetupPro", "SetupPro", "Bundle", "SetupEin", "SetupEin", "SetupEin", "SetupEin", "SetupEin", "SetupEin", "Unknown" },
                    ds.Tables["Part"].Rows.Cast<DataRow>().Select(r => (string)r["PartType"]).OrderBy(t => t == "Edition" ? 0 : t == "SetupPro" ? 1 : t == "Bundle" ? 2 : t == "SetupEin" ? 3 : 4));
                // Names are lowercased so that each relation row, mapped through ParentId and
                // ChildId, compares regardless of case.
                var names = ds.Tables["Part"].Rows.Cast<DataRow>().ToDictionary(r => (string)r["UniqueId"], r => ((string)r["Name"]).ToLowerInvariant());
                // There are twelve parent>child pairs. Each client entry of a unit gives
                // client>unit, the products sit under ed1 and pack, beta sits under its client
                // alpha, and the dead entry gives gone>orphan.
                Assert.Equal(new[] { "a>patcha", "alpha>beta", "alpha>orphan", "alpha>shared", "alpha>tool", "alpha>a", "beta>b", "beta>shared",
                    "ed1>alpha", "ed1>beta", "gone>orphan", "pack>alpha" }.OrderBy(r => r),
                    ds.Tables["Relation"].Rows.Cast<DataRow>().Select(r => names[(string)r["ParentId"]] + ">" + names[(string)r["ChildId"]]).OrderBy(r => r));
            }
        }

        [Fact]
        public void Wizard_TreeShowsEditionsRootProductsAndTheirChildren()
        {
            using (Machine.Sample())
            {
                // Load fills the wizard without ever showing it.
                frmWizard form = Load(new frmWizard());

                TreeView tree = Machine.Field<TreeView>(form, "trvProducts");
                // There is only one edition. alpha is its only root product, and beta appears
                // below alpha because alpha is beta's client.
                TreeNode edition = tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("Edition One", edition.Text);
                TreeNode alpha = edition.Nodes.Cast<TreeNode>().Single();
                // Node text joins DisplayName and DisplayVersion with a space.
                Assert.Equal("Alpha Suite 1.0", alpha.Text);
                Assert.Equal("Beta Addon 1.0", alpha.Nodes.Cast<TreeNode>().Single().Text);
                form.Dispose();
            }
        }

        /// <summary>
        /// Loads an exported inventory into the wizard, as Data > Load Inventory XML... does.
        /// </summary>
        internal static frmWizard Load(frmWizard form)
        {
            string path = Path.GetTempFileName();
            // The export must return null, and the test treats any other result as a failure.
            Assert.Null(new WorkerInventory(new CommandLine() { OutputFile = path }).ProcessCommandLine());
            InventoryDS ds = new InventoryDS();
            ds.ReadXml(path);
            // LoadData is private, so it is called by reflection with the data set that was read
            // back.
            typeof(frmWizard).GetMethod("LoadData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form, new object[] { ds });
            return form;
        }

        [Fact]
        public void Log_RelativePathHoldsTheStartLineAndTheJobsLines()
        {
            using (Machine.Sample())
            {
                // The log is read from the run folder, which shows that the relative -l path
                // resolved there.
                string log = File.ReadAllText(Path.Combine(RunProgram("-l run.log -o out.xml"), "run.log"));

                // The start line repeats the command line exactly as given.
                Assert.Contains("Program: Starting Inventory Worker. Command line: -l run.log -o out.xml", log);
                Assert.Contains("END COMMAND ANALYSIS", log);
            }
        }

        [Fact]
        public void Log_WithoutPathGoesToTheTimestampedDefaultWhereAFatalErrorIsLoggedAndShown()
        {
            // The output path sits below a folder that does not exist, so the export throws
            // DirectoryNotFoundException. The GUID makes the path unique, so the log of this run
            // can be found by its text.
            string output = "/" + Guid.NewGuid().ToString("N") + "/out.xml";
            string errors;
            // errors is kept instead of asserted empty, because this run is expected to report its
            // fatal error there.
            RunProgram("-o " + output, out errors);

            // Without -l, the log goes to a folder under the common application data folder, with
            // a name beginning Inv_Worker_.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Siemens\Automation\Logfiles\Setup");
            // Single picks the one default log that contains this run's unique output path, so
            // logs left by other runs do not matter.
            string log = Directory.GetFiles(folder, "Inv_Worker_*.log").Select(File.ReadAllText).Single(text => text.Contains(output));
            Assert.Contains("[Error] FatalError: Exception: System.IO.DirectoryNotFoundException", log);
            Assert.Contains("Log file: " + folder, errors);
        }

        [Fact]
        public void Parse_FillsTheCommandLine()
        {
            CommandLineParser parser = new CommandLineParser();
            // The arguments mix the forms: a value in the next token, an inline value after '=',
            // and bare bool switches.
            CommandLine cmd = parser.Parse<CommandLine>(new[] { "-l", "run.log", "/remove=A,B", "-rec", "-q" });

            Assert.Equal("run.log", cmd.LogFile);
            Assert.Equal("A,B", cmd.Remove);
            Assert.True(cmd.Recursive && cmd.Quiet);
            // Switches that are not given keep their defaults: AppWiz is false and OutputFile is
            // null.
            Assert.False(cmd.AppWiz);
            Assert.Null(cmd.OutputFile);
            Assert.Empty(parser.Misused);
            Assert.Empty(parser.NotRecognized);
        }
    }
}
