/*
 * Declares the worker's command-line options; CommandLineParser reads the attribute on each
 * property through reflection and fills it from tokens such as -l or /log, matched
 * case-insensitively. Bool properties are switches set by presence, and string properties take the
 * next token or the text after '='.
 */
namespace Siemens.Automation.Setup.Inventory.Worker
{
    /// <summary>
    /// Holds the command line parameters
    /// </summary>
    public class CommandLine
    {
    [CommandLineParameter("o", Name = "output", HelpString = "Inventory.xml output path")]
    public string OutputFile
    {
        get;
        set;
    }

    /// <summary>
    /// Being required, an absent log option puts this attribute in the parser's Misused list.
    /// </summary>
    [CommandLineParameter("l", Name = "log", IsRequired = true, HelpString = "Log file path")]
    public string LogFile
    {
        get;
        set;
    }

    /// <summary>
    /// The comma-separated list is stored as one raw string.
    /// </summary>
    [CommandLineParameter("r", Name = "remove", HelpString = "Comma-separated list of setup unit names for uninstallation")]
    public string Remove { get; set; }

    [CommandLineParameter("q", Name = "quiet", HelpString = "Unattended execution (without confirmation)")]
    public bool Quiet
    {
        get;
        set;
    }

    [CommandLineParameter("rec", Name = "recursive", DefaultValue = "false", HelpString = "Uninstall units recursively (clients will be uninstalled too)")]
    public bool Recursive
    {
        get;
        set;
    }

    [CommandLineParameter("awiz", Name = "appwiz", DefaultValue = "false", HelpString = "Start Inventory Worker in Application Wizard mode")]
    public bool AppWiz
    {
        get;
        set;
    }
}
}
