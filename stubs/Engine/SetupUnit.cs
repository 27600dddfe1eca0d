// Stand-in for the setup engine library's setup unit (Siemens.Automation.Setup.Sia.Engine.XmlDb),
// written from its callers in this program. Windows Installer is not here: uninstalling a unit
// deletes its registration.
using System.Collections.Generic;
using Microsoft.Win32;
using Siemens.Automation.Setup.Sia.Engine.Exec.Result;

namespace Siemens.Automation.Setup.Sia.Engine.XmlDb
{
    public enum UnitType
    {
        Unknown,
        Simulated
    }

    /// <summary>
    /// FullSetup marks a patch on an MSI.
    /// </summary>
    public enum MsiSetupType
    {
        None,
        FullSetup
    }

    public class SetupUnit
    {
        public SetupUnit(string name, UnitType unitType, object definition, string regKey)
        {
            Name = name;
            RegKey = regKey;
            ClientEntryRegKeys = new Dictionary<string, bool>();
        }

        public string Name { get; private set; }
        public MsiSetupType SetupType { get; set; }
        /// <summary>
        /// The unit's full key, root name included, or null.
        /// </summary>
        public string RegKey { get; private set; }
        public bool Is64Bit { get; set; }
        /// <summary>
        /// Full key names of client entries to delete, each with its bitness.
        /// </summary>
        public Dictionary<string, bool> ClientEntryRegKeys { get; private set; }

        /// <summary>
        /// Deletes RegKey and every client entry key; a missing key is already gone. With
        /// execute, which stands in for Windows Installer, a unit that is no longer registered fails.
        /// </summary>
        public IInstallResult Uninstall(bool execute)
        {
            bool registered = RegKey != null && DeleteKey(RegKey, Is64Bit);
            foreach (KeyValuePair<string, bool> pair in ClientEntryRegKeys)
            {
                DeleteKey(pair.Key, pair.Value);
            }
            return new InstallResultClass(Name, execute && !registered ? ResultCodeType.BATCH_INTERNAL_ERROR : ResultCodeType.Success);
        }

        /// <summary>
        /// Keys are rooted at HKEY_LOCAL_MACHINE (RegistryEx). Returns whether the key was there.
        /// </summary>
        private static bool DeleteKey(string fullName, bool is64Bit)
        {
            string subKey = fullName.Substring(fullName.IndexOf('\\') + 1);
            using (RegistryKey hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64Bit ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                using (RegistryKey key = hive.OpenSubKey(subKey))
                {
                    if (key == null)
                    {
                        return false;
                    }
                }
                hive.DeleteSubKeyTree(subKey, false);
                return true;
            }
        }
    }
}
