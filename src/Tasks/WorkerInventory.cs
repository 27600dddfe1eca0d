/*
 * Turns the command line into either an ordered uninstall script or an XML inventory file, and
 * removes single parts on request. ProcessCommandLine initializes the inventory, builds the part
 * graph, and resolves each Remove entry by identifier or unique name. It then widens the set
 * through child and parent links and orders it into UninstallScript. Without Remove but with
 * OutputFile, it writes the inventory to XML instead. Uninstall is then called per part with that
 * script and picks a removal method by part type. The constructor rejects a null command line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

using Siemens.Automation.Setup.Sia.Engine.Inventory;
using Siemens.Automation.Setup.Sia.Engine.Exec.Result;
using Siemens.Automation.Setup.Sia.Engine.XmlDb;
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Core.Tools;

namespace Siemens.Automation.Setup.Inventory.Worker.Tasks
{
    public class WorkerInventory : InventoryBase
    {
        public CommandLine CommandLine { get; private set; }
        public List<SoftPart> UninstallScript { get; set; }

        public WorkerInventory(CommandLine cmdLine)
            : base()
        {
            if (cmdLine == null) { throw new ArgumentNullException("cmdLine"); }
            this.CommandLine = cmdLine;
        }

        public string ProcessCommandLine()
        {
            this.RaiseLogMessage(LogMessageSeverity.StartImportant, "START COMMAND ANALYSIS");
            string error = null;
            // The script is reset on every call, so it stays empty unless a Remove value is given.
            this.UninstallScript = new List<SoftPart>();
            
            // Remove wins over OutputFile; the returned error can only come from an invalid output
            // path.
            if (!string.IsNullOrEmpty(this.CommandLine.Remove))
            {
                RaiseLogMessage("Remove string is not empty: " + this.CommandLine.Remove);
                // Only the whole value "all", in any case, selects every part; the split list
                // below is then ignored.
                bool all = string.Compare(this.CommandLine.Remove, "all", StringComparison.OrdinalIgnoreCase) == 0;
                // For example, "A, B;C" yields "A", " B" and "C"; each entry is trimmed before
                // lookup.
                string[] targetUnits = this.CommandLine.Remove.Split(new char[] { ',', ';' });

                RaiseLogMessage("Start initializing Software Inventory...");
                // Initialize runs with the log level at 0, and the level is set to 4 afterwards
                // whatever it was before.
                LogFile.GetInstance().LogLevel = 0;
                this.Initialize();
                LogFile.GetInstance().LogLevel = 4;
                RaiseLogMessage("Creating Inventory Graph...");

                InventoryDS invDs = this.GetInventoryDS();
                Dictionary<string, SoftPart> allParts = InventoryHelper.CreatePartsGraph(invDs);
                // Keys here ignore case, so an identifier typed in any case counts as already
                // selected in the checks below.
                Dictionary<string, SoftPart> partsToRemove = new Dictionary<string, SoftPart>(StringComparer.OrdinalIgnoreCase);

                // Both the split array and the key collection are walked through the non-generic
                // enumerator, and each item is read back as a string.
                System.Collections.IEnumerator remEnum = targetUnits.GetEnumerator();
                if (all)
                {
                    remEnum = allParts.Keys.GetEnumerator();
                }

                this.RaiseLogMessage(LogMessageSeverity.StartImportant, "START analysing REMOVE string");
                while (remEnum.MoveNext())
                {
                    string unitName = remEnum.Current as string;
                
                    this.RaiseLogMessage("Analyzing unit's name from the command line: " + unitName);
                    if (unitName != null)
                    {
                        unitName = unitName.Trim();

                        // check whether known unit's ID
                        if (allParts.ContainsKey(unitName))
                        {
                            this.RaiseLogMessage("Recognized as unit's IDENTIFIER: " + unitName);
                            partsToRemove[unitName] = allParts[unitName];
                        }
                        else
                        {
                            // check whether installed unit's NAME
                            List<SoftPart> possibleParts = new List<SoftPart>();
                            foreach (SoftPart part in allParts.Values)
                            {
                                if (string.Compare(part.Name, unitName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    this.RaiseLogMessage(string.Format("SoftPart found: {0}, Edition: {1}", part.Name, part.EditionMain));
                                    possibleParts.Add(part);
                                }
                            }
                            // Zero matches, or several, such as one name installed in two
                            // editions, only log a warning and the entry is skipped.
                            if (possibleParts.Count == 1)
                            {
                                this.RaiseLogMessage("Recognized as unique name of the units installed on the machine: " + unitName);
                                // Storing under UniqueId means the same part named twice on the
                                // command line yields one entry.
                                partsToRemove[possibleParts[0].UniqueId] = possibleParts[0];
                            }
                            else
                            {
                                this.RaiseLogMessage(LogMessageSeverity.Warning, "Name could not be uniquely recognized: " + unitName);
                            }
                        }
                    }
                }
                this.RaiseLogMessage(LogMessageSeverity.EndImportant, "END analysing REMOVE string");

                // With "all" every part is already selected, so the expansion is skipped.
                if (!all)
                {
                    List<SoftPart> remainings = new List<SoftPart>();
                    remainings.AddRange(partsToRemove.Values);
                    this.RaiseLogMessage(LogMessageSeverity.StartImportant, "START adding related units. RECURSIVE: " + this.CommandLine.Recursive);
                    // Breadth-first expansion: each pass looks only at the parts added in the
                    // previous pass. A part enters addedParts only when it is first put into
                    // partsToRemove, and that set only grows, so the loop ends.
                    while (remainings.Count > 0)
                    {
                        this.RaiseLogMessage("Units to analyse: " + remainings.Count);
                        List<SoftPart> addedParts = new List<SoftPart>();
                        foreach (SoftPart part in remainings)
                        {
                            this.RaiseLogMessage("UNIT: " + part.ToString());
                            // check also children
                            foreach (string childKey in part.ChildParts.Keys)
                            {
                                SoftPart child = part.ChildParts[childKey];
                                bool addChild = true;
                                // if NO recursive all child's parents have to be uninstalled too
                                if (!this.CommandLine.Recursive)
                                {
                                    // Without Recursive, a child joins only when all its parents
                                    // are already selected. For example, child C has parents P1
                                    // and P2: removing P1 alone keeps C, but if P2 is selected
                                    // too, C is added when the later of the two is processed.
                                    foreach (string grandParentKey in child.ParentParts.Keys)
                                    {
                                        if (!partsToRemove.ContainsKey(grandParentKey))
                                        {
                                            addChild = false;
                                            break;
                                        }
                                    }
                                }
                                // adding the child if NOT already present
                                if (addChild && !partsToRemove.ContainsKey(childKey))
                                {
                                    this.RaiseLogMessage("Adding related child: " + child.ToString());
                                    partsToRemove.Add(childKey, child);
                                    addedParts.Add(child);
                                }
                            }

                            // check parent only if recursive uninstall
                            if (this.CommandLine.Recursive)
                            {
                                foreach (string parentKey in part.ParentParts.Keys)
                                {
                                    SoftPart parent = part.ParentParts[parentKey];
                                    // adding parent if NOT already present
                                    if (!partsToRemove.ContainsKey(parentKey))
                                    {
                                        this.RaiseLogMessage("Adding related parent: " + parent.ToString());
                                        partsToRemove.Add(parentKey, parent);
                                        addedParts.Add(parent);
                                    }
                                }
                            }
                        }
                        // The next pass looks only at the parts this pass added.
                        remainings = addedParts;
                    }
                    this.RaiseLogMessage(LogMessageSeverity.EndImportant, "END adding related units");
                }

                // reorder uninstall list and sort out SETUP ETC units
                foreach (string unitId in InventoryHelper.GetUninstallOrder(invDs))
                {
                    // Parts named in the order list move into the script in that order and leave
                    // the set, so the set afterwards holds only parts the order list does not
                    // name.
                    if (partsToRemove.ContainsKey(unitId))
                    {
                        this.UninstallScript.Add(partsToRemove[unitId]);
                        partsToRemove.Remove(unitId);
                    }
                }

                // check if there are OTHER units to be removed: ETC and UNKNOWNs
                foreach (SoftPart part in partsToRemove.Values)
                {
                    // The leftovers are appended in dictionary order, skipping SetupEtc parts, so
                    // a SetupEtc part reaches the script only through the order list.
                    if (part.PartType != SoftPartType.SetupEtc)
                    {
                        this.UninstallScript.Add(part);
                    }
                }
            }

            else if (!string.IsNullOrEmpty(this.CommandLine.OutputFile))
            {
                // Unlike the Remove path, Initialize runs here without changing the log level.
                this.Initialize();
                string outFilePath = this.CommandLine.OutputFile;
                // "auto", in any case, writes next to the executing assembly, into a file named
                // from the current local time down to the second.
                if (string.Compare(outFilePath, "auto", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    outFilePath = Assembly.GetExecutingAssembly().Location;
                    outFilePath = Path.GetDirectoryName(outFilePath);
                    outFilePath = Path.Combine(outFilePath, string.Format("Inventory_{0:yyyy-MM-dd_HH-mm-ss}.xml", DateTime.Now));
                }
                else
                {
                    try
                    {
                        // GetFullPath resolves a relative path against the current directory; if
                        // it throws, the error is set and no XML is written.
                        outFilePath = Path.GetFullPath(outFilePath);
                    }
                    catch (Exception)
                    {
                        error = "Output path is not valid: " + outFilePath;
                    }
                }
                if (string.IsNullOrEmpty(error))
                {
                    this.WriteXML(outFilePath, true);
                }
            }

            this.RaiseLogMessage(LogMessageSeverity.EndImportant, "END COMMAND ANALYSIS");
            // Null means success, including when neither Remove nor OutputFile was given.
            return error;
        }


        /// <summary>
        /// Returns null when the part's type is one of the handled ones but the cast fails, or when
        /// a SetupEin part's client entry is not in SetupUnits. That null is logged as an error at
        /// the end.
        /// </summary>
        public IInstallResult Uninstall(SoftPart part, List<SoftPart> uninstallScript)
        {
            IInstallResult result = null;
            this.RaiseLogMessage("Uninstalling unit: " + part.ToString());
            // divide by SoftPartType
            if (part.PartType == SoftPartType.SetupEin)
            {
                SoftSePa sepa = part as SoftSePa;
                if (sepa != null && this.SetupUnits.ContainsKey(sepa.SetupUnitRow.ClientEntry))
                {
                    SetupUnit unit = this.SetupUnits[sepa.SetupUnitRow.ClientEntry];
                    // switch into patch
                    if (unit.SetupType == MsiSetupType.FullSetup)
                    {
                        // ckeck if the parent MSI it's going to be uninstalled too
                        foreach (SoftPart parent in sepa.ParentParts.Values)
                        {
                            if (!uninstallScript.Contains(parent))
                            {
                                result = unit.Uninstall(true);
                                break;
                            }
                        }
                        if (result == null)
                        {
                            this.RaiseLogMessage(LogMessageSeverity.Warning, "Uninstallation of the MSP won't be executed because appropriate MSI will be uninstalled too");
                            result = new InstallResultClass(unit.Name, ResultCodeType.Success); // to make pretty UI: can not be uninstalled: appropriate MSI will do it!
                        }
                    }
                    else
                    {
                        // Setup types other than full MSI setups are uninstalled directly,
                        // whatever the script holds.
                        result = unit.Uninstall(true);
                    }
                }
            }
            else if (part.PartType == SoftPartType.SetupPro)
            {
                SoftSePro sepro = part as SoftSePro;
                if (sepro != null)
                {
                    // The key has the form root\SceNet\Edition\Products\Name, built from the user
                    // root key name and the known SceNet key.
                    string productKey = string.Format(@"{0}\{1}\{2}\Products\{3}", 
                        RegistryEx.GetRootKeyName(RegistryEx.MsiRootKey.UserKeys), RegistryEx.GetKnownSiemensKey(RegistryEx.KnownSiemensKeys.SceNet), 
                        sepro.EditionMain, sepro.Name);
                    // The simulated unit carries the product key and collects extra keys below;
                    // Uninstall(false) is used for every such unit built in this method.
                    SetupUnit unit = new SetupUnit(part.Name, UnitType.Simulated, null, productKey);
                    // add related client entries (except ETC ones)
                    foreach (KeyValuePair<string, SoftPart> pair in part.ChildParts)
                    {
                        SoftSePa sePar = pair.Value as SoftSePa;
                        if (sePar != null)
                        {
                            string clientEntry = sePar.SetupUnitRow.ClientEntry;
                            if (this.SetupUnits.ContainsKey(clientEntry))
                            {
                                SetupUnit relatedUnit = this.SetupUnits[clientEntry];
                                // Each SoftSePa child adds a Clients\Name key under its related
                                // unit's registry key, with that unit's 64-bit flag; children
                                // whose client entry is not in SetupUnits are skipped.
                                unit.ClientEntryRegKeys.Add(string.Format(@"{0}\Clients\{1}", relatedUnit.RegKey, part.Name), relatedUnit.Is64Bit);
                            }
                        }
                    }

                    // add related bundles
                    foreach (SoftPart parent in part.ParentParts.Values)
                    {
                        SoftSeBu seBu = parent as SoftSeBu;
                        if (seBu != null)
                        {
                            string bundleKey = string.Format(@"{0}\{1}\Global\Bundles\{2}\Products\{3}",
                                RegistryEx.GetRootKeyName(RegistryEx.MsiRootKey.UserKeys), RegistryEx.GetKnownSiemensKey(RegistryEx.KnownSiemensKeys.SceNet),
                                seBu.Name, part.Name);
                            // Bundle product keys are registered with the 64-bit flag false.
                            unit.ClientEntryRegKeys.Add(bundleKey, false);
                        }
                    }

                    RaiseLogMessage(LogMessageSeverity.Warning, "SEPRO uninstall. Deleting registry key: " + productKey);
                    result = unit.Uninstall(false);
                }
            }
            else if (part.PartType == SoftPartType.Unknown)
            {
                this.RaiseLogMessage("Uninstalling UNKNOWN unit. Assuming 'dead' client entry: " + part.Name);
                // An unknown part has no key of its own; only the client entry keys collected from
                // its children are removed.
                SetupUnit unit = new SetupUnit(part.Name, UnitType.Unknown, null, null);
                // add related client entries (except ETC ones)
                foreach (KeyValuePair<string, SoftPart> pair in part.ChildParts)
                {
                    SoftSePa sePar = pair.Value as SoftSePa;
                    if (sePar != null)
                    {
                        string clientEntry = sePar.SetupUnitRow.ClientEntry;
                        if (this.SetupUnits.ContainsKey(clientEntry))
                        {
                            SetupUnit relatedUnit = this.SetupUnits[clientEntry];
                            this.RaiseLogMessage(string.Format("Registry key to remove: {0}; Is64Bit: {1}", (relatedUnit.RegKey + @"\Clients\" + part.Name), relatedUnit.Is64Bit));
                            unit.ClientEntryRegKeys.Add(relatedUnit.RegKey + @"\Clients\" + part.Name, relatedUnit.Is64Bit);
                        }
                    }
                }
                result = unit.Uninstall(false);
            }
            else if (part.PartType == SoftPartType.Bundle)
            {
                SoftSeBu seBu = part as SoftSeBu;
                if (seBu != null)
                {
                    // Unlike the SetupPro branch, this key stops at the bundle itself, without a
                    // Products subkey.
                    string bundleKey = string.Format(@"{0}\{1}\Global\Bundles\{2}",
                        RegistryEx.GetRootKeyName(RegistryEx.MsiRootKey.UserKeys), RegistryEx.GetKnownSiemensKey(RegistryEx.KnownSiemensKeys.SceNet), seBu.Name);
                    SetupUnit unit = new SetupUnit(part.Name, UnitType.Simulated, null, bundleKey);
                    this.RaiseLogMessage(LogMessageSeverity.Warning, "SEBU uninstall. Deleting registry key: " + bundleKey);
                    result = unit.Uninstall(false);
                }
            }
            else
            {
                this.RaiseLogMessage("Not supported part type. Will be ignored.");
                // Unsupported types report success without touching the system, so they don't show
                // as failures.
                result = new InstallResultClass(part.Name, ResultCodeType.Success);
            }
            // A null result is logged at error severity, and string.Format renders it as empty
            // text.
            this.RaiseLogMessage(result != null && result.SetupSucceeded ? LogMessageSeverity.Success : LogMessageSeverity.Error, string.Format("{0}", result));
            return result;
        }
    }
}
