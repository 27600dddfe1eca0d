// Stand-in for the setup engine library's inventory (Siemens.Automation.Setup.Sia.Engine.Inventory),
// written from its callers in this program. It reads the installed software from the registry.
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;
using Siemens.Automation.Setup.Core;
using Siemens.Automation.Setup.Core.Tools;
using Siemens.Automation.Setup.Sia.Engine.XmlDb;

namespace Siemens.Automation.Setup.Sia.Engine.Inventory
{
    /// <summary>
    /// Below the root key: &lt;Edition&gt;\Products\&lt;Product&gt;, Global\Bundles\&lt;Bundle&gt;\Products\&lt;Product&gt;
    /// and SetupUnits\&lt;ClientEntry&gt;. A product's or unit's Clients\&lt;name&gt; makes the part of that
    /// name its parent; a name that is no part is an Unknown part (a dead client entry).
    /// </summary>
    public class InventoryBase : MessageSender
    {
        private InventoryDS m_ds = new InventoryDS();

        /// <summary>
        /// The setup units by client entry.
        /// </summary>
        public Dictionary<string, SetupUnit> SetupUnits { get; private set; }

        public InventoryBase()
        {
            SetupUnits = new Dictionary<string, SetupUnit>(StringComparer.OrdinalIgnoreCase);
        }

        public InventoryDS GetInventoryDS()
        {
            return m_ds;
        }

        public void WriteXML(string path, bool writeSchema)
        {
            m_ds.WriteXml(path, writeSchema ? XmlWriteMode.WriteSchema : XmlWriteMode.IgnoreSchema);
            RaiseLogMessage("Inventory written to " + path);
        }

        public void Initialize()
        {
            m_ds = new InventoryDS();
            SetupUnits.Clear();
            string rootPath = RegistryEx.GetKnownSiemensKey(RegistryEx.KnownSiemensKeys.SceNet);
            string rootName = RegistryEx.GetRootKeyName(RegistryEx.MsiRootKey.UserKeys) + @"\" + rootPath;
            // Child id and client name of every client entry, resolved once all parts are known.
            List<string[]> clients = new List<string[]>();
            List<string[]> bundleProducts = new List<string[]>();
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey(rootPath))
            {
                if (root == null)
                {
                    RaiseLogMessage(LogMessageSeverity.Warning, "No software registered under " + rootName);
                    return;
                }
                foreach (string edition in root.GetSubKeyNames())
                {
                    if (IsName(edition, "Global") || IsName(edition, "SetupUnits"))
                    {
                        continue;
                    }
                    using (RegistryKey key = root.OpenSubKey(edition))
                    {
                        AddPart(key, edition, SoftPartType.Edition, edition, edition, null);
                    }
                    ReadChildren(root, edition + @"\Products", SoftPartType.SetupPro, edition, clients, delegate(RegistryKey key, DataRow product)
                    {
                        AddRelation(edition, (string)product["UniqueId"]);
                    });
                }
                ReadChildren(root, @"Global\Bundles", SoftPartType.Bundle, null, clients, delegate(RegistryKey key, DataRow bundle)
                {
                    foreach (string product in SubKeyNames(key, "Products"))
                    {
                        bundleProducts.Add(new string[] { (string)bundle["UniqueId"], product });
                    }
                });
                ReadChildren(root, "SetupUnits", SoftPartType.SetupEin, null, clients, delegate(RegistryKey key, DataRow unitRow)
                {
                    SetupUnit unit = new SetupUnit((string)unitRow["Name"], UnitType.Unknown, null, rootName + @"\" + unitRow["UniqueId"]);
                    unit.Is64Bit = Convert.ToInt32(key.GetValue("Is64Bit", 0)) != 0;
                    unit.SetupType = IsName((string)key.GetValue("SetupType"), "Patch") ? MsiSetupType.FullSetup : MsiSetupType.None;
                    SetupUnits[(string)unitRow["ClientEntry"]] = unit;
                });
            }
            foreach (string[] pair in bundleProducts)
            {
                foreach (DataRow product in FindParts(pair[1], SoftPartType.SetupPro))
                {
                    AddRelation(pair[0], (string)product["UniqueId"]);
                }
            }
            foreach (string[] pair in clients)
            {
                List<DataRow> parents = FindParts(pair[1], SoftPartType.SetupPro);
                parents.AddRange(FindParts(pair[1], SoftPartType.SetupEin));
                if (parents.Count == 0)
                {
                    string id = @"Unknown\" + pair[1];
                    parents.Add(m_ds.Tables["Part"].Rows.Find(id) ?? AddPart(null, id, SoftPartType.Unknown, pair[1], null, null));
                }
                foreach (DataRow parent in parents)
                {
                    AddRelation((string)parent["UniqueId"], pair[0]);
                }
            }
            m_ds.AcceptChanges();
        }

        /// <summary>
        /// Adds a part for each subkey of path below root, notes its client entries and hands it on.
        /// </summary>
        private void ReadChildren(RegistryKey root, string path, SoftPartType type, string editionMain, List<string[]> clients, Action<RegistryKey, DataRow> added)
        {
            foreach (string name in SubKeyNames(root, path))
            {
                string id = path + @"\" + name;
                using (RegistryKey key = root.OpenSubKey(id))
                {
                    // WorkerInventory builds the keys of products and bundles from their names;
                    // a unit's key is its client entry and its name a value.
                    bool unit = type == SoftPartType.SetupEin;
                    DataRow row = AddPart(key, id, type, unit ? (string)key.GetValue("Name", name) : name, editionMain, unit ? name : null);
                    foreach (string client in SubKeyNames(key, "Clients"))
                    {
                        clients.Add(new string[] { id, client });
                    }
                    added(key, row);
                }
            }
        }

        /// <summary>
        /// The subkey names of key\path, none if it is missing.
        /// </summary>
        private static string[] SubKeyNames(RegistryKey key, string path)
        {
            using (RegistryKey sub = key.OpenSubKey(path))
            {
                return sub == null ? new string[0] : sub.GetSubKeyNames();
            }
        }

        private DataRow AddPart(RegistryKey key, string id, SoftPartType type, string name, string editionMain, string clientEntry)
        {
            Func<string, string> value = valueName => key == null || key.GetValue(valueName) == null ? null : key.GetValue(valueName).ToString();
            return m_ds.Tables["Part"].Rows.Add(id, type.ToString(), name, value("EditionMain") ?? editionMain,
                value("DisplayName"), value("DisplayVersion"), value("Release"), value("SetupType"), clientEntry);
        }

        private void AddRelation(string parentId, string childId)
        {
            m_ds.Tables["Relation"].Rows.Add(parentId, childId);
        }

        private List<DataRow> FindParts(string name, SoftPartType type)
        {
            List<DataRow> found = new List<DataRow>();
            foreach (DataRow row in m_ds.Tables["Part"].Rows)
            {
                if (IsName((string)row["PartType"], type.ToString()) && IsName((string)row["Name"], name))
                {
                    found.Add(row);
                }
            }
            return found;
        }

        private static bool IsName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
