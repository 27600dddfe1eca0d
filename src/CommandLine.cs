/*
 * Declares the options the worker accepts. CommandLineParser fills a new instance by reflection,
 * matching each token case-insensitively against the short or long name on a property's attribute,
 * after a leading - or /.
 */
namespace Siemens.Automation.Setup.Inventory.Worker
{
    public class CommandLine
    {
        [CommandLineParameter("o", Name = "output", HelpString = "Inventory.xml output path")]
        public string OutputFile { get; set; }

        /// <summary>
        /// A missing log path puts this attribute in the parser's Misused list, but only when at
        /// least one argument was given.
        /// </summary>
        [CommandLineParameter("l", Name = "log", IsRequired = true, HelpString = "Log file path")]
        public string LogFile { get; set; }

        [CommandLineParameter("r", Name = "remove", HelpString = "Comma-separated list of setup unit names for uninstallation")]
        public string Remove { get; set; }

        [CommandLineParameter("q", Name = "quiet", HelpString = "Unattended execution (without confirmation)")]
        public bool Quiet { get; set; }

        [CommandLineParameter("rec", Name = "recursive", DefaultValue = "false", HelpString = "Uninstall units recursively (clients will be uninstalled too)")]
        public bool Recursive { get; set; }

        [CommandLineParameter("awiz", Name = "appwiz", DefaultValue = "false", HelpString = "Start Inventory Worker in Application Wizard mode")]
        public bool AppWiz { get; set; }
    }
}
