/*
 * Turns the parsed command line into work for the uninstall tool: either an ordered list of parts
 * to remove, or an XML dump of the installed inventory. ProcessCommandLine calls Initialize,
 * builds the part graph, resolves the requested names or identifiers, and widens the set through
 * parent and child links. It then sorts the set into UninstallScript. It has to run before
 * ExecuteTask reads UninstallScript. Uninstall then removes a single part, choosing the
 * registry-based or setup-unit-based removal by its PartType.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Setup.Sia.Engine.Inventory;
using Siemens.Automation.Setup.Core.Tools;
using System.IO;
using System.Collections;
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Sia.Engine.Exec.Result;
using System.Reflection;
using Siemens.Automation.Setup.Core.Tools.RegistryItems;
using Siemens.Automation.Setup.Core.Tools.PathTools;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    public class WorkerInventory : InventoryBase
    {
        public CommandLine CommandLine { get; private set; }

        /// <summary>
        /// Replaced by a new empty list on each ProcessCommandLine call. It stays empty when no
        /// Remove value is given, and its order is the order ExecuteTask uninstalls in.
        /// </summary>
        public List<SoftPart> UninstallScript { get; set; }

        /// <summary>
        /// A null command line is rejected here, so later members can read CommandLine without
        /// checks.
        /// </summary>
        public WorkerInventory(CommandLine cmdLine)
        {
            if (cmdLine == null)
                throw new ArgumentNullException("cmdLine");

            CommandLine = cmdLine;
        }

        /// <summary>
        /// Returns null on success. The only error text it produces is for an output path that
        /// Path.GetFullPath rejects. Remove takes precedence over OutputFile. If neither is set,
        /// nothing is analysed and null is returned.
        /// </summary>
        public string ProcessCommandLine()
        {
            RaiseLogMessage(LogMessageSeverity.Important, "START COMMAND ANALYSIS");

            string errorString = null;
            UninstallScript = new List<SoftPart>();

            if (!string.IsNullOrEmpty(CommandLine.Remove))
            {
                RaiseLogMessage("Remove string is not empty: " + CommandLine.Remove);

                // --- Parse line
                bool removeAll = string.Compare(CommandLine.Remove, "all", StringComparison.OrdinalIgnoreCase) == 0;
                // Items may be separated by commas or semicolons and are trimmed later. For
                // example, "A, b;C" yields "A", " b" and "C". A Remove value of "all" (matched
                // case-insensitively) ignores this split and uses every graph key instead.
                string[] parts = CommandLine.Remove.Split(new char[] { ',', ';' });

                RaiseLogMessage("Start initializing Software Inventory...");
                // Initialize runs with the log file set to warnings only. Afterwards the level is
                // set to DebugFull, not back to any earlier value.
                LogFile.GetInstance().LogLevel = LogLevelType.WarningsOnly;
                Initialize();
                LogFile.GetInstance().LogLevel = LogLevelType.DebugFull;

                RaiseLogMessage("Creating Inventory Graph...");
                InventoryDS ds = GetInventoryDS();
                Dictionary<string, SoftPart> allGraphParts = InventoryHelper.CreatePartsGraph(ds);

                // Collects the selected parts once each, with case-insensitive keys. Identifier
                // matches use the graph key, and name matches use UniqueId.
                Dictionary<string, SoftPart> plainParts = new Dictionary<string, SoftPart>(StringComparer.OrdinalIgnoreCase);
                // Non-generic enumerator, so the split items and the graph keys can share one
                // loop; that is why items are read back with "as string".
                IEnumerator enumerator = parts.GetEnumerator();

                if (removeAll)
                {
                    enumerator = allGraphParts.Keys.GetEnumerator();
                }

                RaiseLogMessage(LogMessageSeverity.Important, "START analysing REMOVE string");
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current as string;
                    RaiseLogMessage("Analyzing unit's name from the command line: " + item);

                    if (item != null)
                    {
                        item = item.Trim();
                        // An exact identifier match wins. Otherwise the item is compared
                        // case-insensitively against every part name, and it is accepted only when
                        // exactly one part carries that name. A name installed under two editions
                        // matches two parts, so it is only logged as a warning and dropped.
                        if (allGraphParts.ContainsKey(item))
                        {
                            RaiseLogMessage("Recognized as unit's IDENTIFIER: " + item);
                            plainParts[item] = allGraphParts[item];
                        }
                        else
                        {
                            List<SoftPart> unitsWithName = new List<SoftPart>();
                            foreach (SoftPart part in allGraphParts.Values)
                            {
                                if (string.Compare(part.Name, item, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    RaiseLogMessage(string.Format("SoftPart found: {0}, Edition: {1}", part.Name, part.EditionMain));
                                    unitsWithName.Add(part);
                                }
                            }

                            if (unitsWithName.Count == 1)
                            {
                                RaiseLogMessage("Recognized as unique name of the units installed on the machine: " + item);
                                plainParts[unitsWithName[0].UniqueId] = unitsWithName[0];
                            }
                            else
                            {
                                RaiseLogMessage(LogMessageSeverity.Warning, "Name could not be uniquely recognized: " + item);
                            }
                        }
                    }
                }
                RaiseLogMessage(LogMessageSeverity.Significant, "END analysing REMOVE string");

                // With "all" every graph part is already selected, so the related-part expansion
                // is skipped.
                if (!removeAll)
                {
                    // --- Search related
                    List<SoftPart> currentPartList = new List<SoftPart>();
                    currentPartList.AddRange(plainParts.Values);

                    RaiseLogMessage(LogMessageSeverity.Important, "START adding related units. RECURSIVE: " + CommandLine.Recursive.ToString());
                    // Just add everything thats needed
                    while (currentPartList.Count > 0)
                    {
                        RaiseLogMessage("Units to analyse: " + currentPartList.Count.ToString());
                        // Breadth-first expansion: each round looks only at parts added in the
                        // previous round. The plainParts key check stops a part from being added
                        // twice, so the loop ends once a round adds nothing.
                        List<SoftPart> partListFound = new List<SoftPart>();

                        foreach (SoftPart current in currentPartList)
                        {
                            RaiseLogMessage("UNIT: " + current.ToString());

                            foreach (string key in current.ChildParts.Keys)
                            {
                                SoftPart currentChild = current.ChildParts[key];
                                bool uninstallChild = true;
                                // Without Recursive, a child is taken only when all of its parents
                                // are already selected. For example, a child shared by parents A
                                // and B stays when only A is removed, and goes when both are.
                                if (!CommandLine.Recursive)
                                {
                                    foreach (string parentKey in currentChild.ParentParts.Keys)
                                    {
                                        if (!plainParts.ContainsKey(parentKey))
                                        {
                                            uninstallChild = false;
                                            break;
                                        }
                                    }
                                }

                                if (uninstallChild && !plainParts.ContainsKey(key))
                                {
                                    RaiseLogMessage("Adding related child: " + currentChild.ToString());
                                    plainParts.Add(key, currentChild);
                                    partListFound.Add(currentChild);
                                }
                            }

                            // With Recursive, parents are pulled in as well, and children are
                            // taken without the parent check. The expansion therefore reaches
                            // every part connected to a selected one in either direction.
                            if (CommandLine.Recursive)
                            {
                                foreach (string parentKey in current.ParentParts.Keys)
                                {
                                    SoftPart currentParent = current.ParentParts[parentKey];

                                    if (!plainParts.ContainsKey(parentKey))
                                    {
                                        RaiseLogMessage("Adding related parent: " + currentParent.ToString());
                                        plainParts.Add(parentKey, currentParent);
                                        partListFound.Add(currentParent);
                                    }
                                }
                            }
                        }

                        currentPartList = partListFound;
                    }
                    RaiseLogMessage(LogMessageSeverity.Significant, "END adding related units");
                }

                // Sort dictionary
                List<string> order = InventoryHelper.GetUninstallOrder(ds);
                // Selected parts are appended in the order GetUninstallOrder gives and then
                // removed from plainParts. What remains are parts whose keys that order does not
                // list.
                foreach (string key in order)
                {
                    if (plainParts.ContainsKey(key))
                    {
                        UninstallScript.Add(plainParts[key]);
                        plainParts.Remove(key);
                    }
                }
                foreach (SoftPart part in plainParts.Values)
                {
                    // Leftover parts are appended in dictionary order, except Offline parts, which
                    // are left out of the script.
                    if (part.PartType != SoftPartType.Offline)
                    {
                        UninstallScript.Add(part);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(CommandLine.OutputFile))
            {
                // Output mode: the inventory is initialized and written as XML instead of building
                // a script.
                Initialize();

                string outputFile = CommandLine.OutputFile;
                // "auto" places the file next to the executing assembly, named from the local time
                // in year-month-day_hour-minute-second form.
                if (string.Compare(outputFile, "auto", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    outputFile = Assembly.GetExecutingAssembly().Location;
                    outputFile = Path.GetDirectoryName(outputFile);
                    outputFile = Path.Combine(outputFile, string.Format("Inventory_{0:yyyy-MM-dd_HH-mm-ss}.xml", DateTime.Now));
                }
                else
                {
                    try
                    {
                        // A relative path is resolved against the current directory. Any exception
                        // becomes the returned error text, and no XML is written then.
                        outputFile = Path.GetFullPath(outputFile);
                    }
                    catch (Exception)
                    {
                        errorString = "Output path is not valid: " + outputFile;
                    }
                }

                if (string.IsNullOrEmpty(errorString))
                {
                    WriteXML(outputFile, true);
                }
            }

            RaiseLogMessage(LogMessageSeverity.Significant, "END COMMAND ANALYSIS");
            return errorString;
        }

        /// <summary>
        /// Returns null when a SetupUnit, Product or SeBu part is not of the matching class, or
        /// when a setup unit is not found in SetupUnits. ExecuteTask treats a null result as a
        /// failure and skips all parts after it.
        /// </summary>
        public IInstallResult Uninstall(SoftPart part, List<SoftPart> uninstallScript)
        {
            IInstallResult result = null;

            RaiseLogMessage("Uninstalling unit: " + part.ToString());
            
            if (part.PartType == SoftPartType.SetupUnit)
            {
                SoftSePa setupUnit = part as SoftSePa;
                if ((setupUnit != null) && (this.SetupUnits.ContainsKey(setupUnit.SetupUnitRow.ClientEntry)))
                {
                    SetupUnit unit = this.SetupUnits[setupUnit.SetupUnitRow.ClientEntry];
                    // An MSP unit is uninstalled only if at least one of its parents is not in the
                    // script. When every parent is also being removed, or when it has no parents,
                    // the loop leaves result null and a success is reported without running
                    // anything.
                    if (unit.SetupType == SetupType.MSP)
                    {
                        foreach (SoftPart parent in setupUnit.ParentParts.Values)
                        {
                            if (!uninstallScript.Contains(parent))
                            {
                                result = unit.Uninstall(true);
                                break;
                            }
                        }

                        if (result == null)
                        {
                            RaiseLogMessage(LogMessageSeverity.Warning , "Uninstallation of the MSP won't be executed because appropriate MSI will be uninstalled too");
                            result = new InstallResultClass(unit.Name, ResultCodeType.Success);
                        }
                    }
                    else
                    {
                        result = unit.Uninstall(true);
                    }
                }
            }
            else if (part.PartType == SoftPartType.Product)
            {
                SoftSePro product = part as SoftSePro;
                if (product != null)
                {
                    // The product's registry key is built from the local machine root, the
                    // automation key, EditionMain, "Products" and the product name. A setup unit
                    // of EXE type is built around that key.
                    string keyName = string.Format(@"{0}\{1}\{2}\Products\{3}", RegistryEx.GetRootKeyName(RegistryEx.MsiRootKey.LocalMachine), RegistryEx.GetKnownSiemensKey(RegistryEx.KnownSiemensKeys.Automation), product.EditionMain, product.Name);
                    var unit = new SetupUnit(part.Name, UnitType.EXE, null, keyName);

                    // For each child setup unit that is known in SetupUnits, its client entry for
                    // this product is queued for removal with that unit's 64-bit flag.
                    foreach (var child in part.ChildParts)
                    {
                        SoftSePa childPart = child.Value as SoftSePa;
                        if (childPart != null)
                        {
                            string spId = childPart.SetupUnitRow.ClientEntry;
                            if (SetupUnits.ContainsKey(spId))
                            {
                                SetupUnit childUnit = SetupUnits[spId];
                                unit.ClientEntryRegKeys.Add(childUnit.RegKey + "\\Clients\\" + part.Name, childUnit.Is64Bit);
                            }
                        }
                    }

                    // For each bundle parent, the product's entry under that bundle's Products key
                    // is queued as well, always as a 32-bit key.
                    foreach (var parent in part.ParentParts.Values)
                    {
                        SoftSeBu bundle = parent as SoftSeBu;
                        if (bundle != null)
                        {
                            string bundleKey = string.Format(@"{0}\{1}\Global\Bundles\{2}\Products\{3}", RegistryEx.GetRootKeyName(RegistryEx.MsiRootKey.LocalMachine), RegistryEx.GetKnownSiemensKey(RegistryEx.KnownSiemensKeys.Automation), bundle.Name, part.Name);
                            unit.ClientEntryRegKeys.Add(bundleKey, false);
                        }
                    }

                    RaiseLogMessage(LogMessageSeverity.Warning, "SEPRO uninstall. Deleting registry key: " + keyName);
                    result = unit.Uninstall(false);
                }
            }
            else if (part.PartType == SoftPartType.Unknown)
            {
                // An unknown part is handled only by queuing the Clients entries under its known
                // child setup units for removal.
                RaiseLogMessage("Uninstalling UNKNOWN unit. Assuming 'dead' client entry: " + part.Name);
                SetupUnit unit = new SetupUnit(part.Name, UnitType.Unknown, null, null);
                foreach (var child in part.ChildParts)
                {
                    SoftSePa childPart = child.Value as SoftSePa;
                    if (childPart != null)
                    {
                        string spId = childPart.SetupUnitRow.ClientEntry;
                        if (SetupUnits.ContainsKey(spId))
                        {
                            SetupUnit childUnit = SetupUnits[spId];
                            RaiseLogMessage(string.Format("Registry key to remove: {0}; Is64Bit: {1}", childUnit.RegKey + "\\Clients\\" + part.Name, childUnit.Is64Bit));
                            unit.ClientEntryRegKeys.Add(childUnit.RegKey + "\\Clients\\" + part.Name, childUnit.Is64Bit);
                        }
                    }
                }
                result = unit.Uninstall(false);
            }
            else if (part.PartType == SoftPartType.SeBu)
            {
                SoftSeBu bundle = part as SoftSeBu;
                if (bundle != null)
                {
                    // A bundle is removed through its Global\Bundles key alone; its children are
                    // not visited here.
                    string keyName = string.Format(@"{0}\{1}\Global\Bundles\{2}", RegistryEx.GetRootKeyName(RegistryEx.MsiRootKey.LocalMachine), RegistryEx.GetKnownSiemensKey(RegistryEx.KnownSiemensKeys.Automation), part.Name);
                    var unit = new SetupUnit(part.Name, UnitType.EXE, null, keyName);

                    RaiseLogMessage(LogMessageSeverity.Warning, "SEBU uninstall. Deleting registry key: " + keyName);
                    result = unit.Uninstall(false);
                }
            }
            else
            {
                // Other part types report success so that they do not stop the ExecuteTask pass.
                RaiseLogMessage("Not supported part type. Will be ignored.");
                result = new InstallResultClass(part.Name, ResultCodeType.Success);
            }

            RaiseLogMessage(result != null && result.SetupSucceeded ? LogMessageSeverity.Warning : LogMessageSeverity.Report, string.Format("{0}", result));

            return result;
        }
    }

    /// <summary>
    /// The statuses ExecuteTask assigns: Wait before the pass, Running at start, Success or Error
    /// after the uninstall call, and Skip once cancellation is pending.
    /// </summary>
    public enum SoftPartStatus
    {
        Wait = 0,
        Running = 1,
        Error = 2,
        Success = 3,
        Skip = 4
    }
}
