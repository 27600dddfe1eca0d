using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Siemens.Automation.Setup.Inventory.Worker;
using Siemens.Automation.Setup.Inventory.Worker.Tasks;
using Xunit;

// The tests share one registry (MONO_REGISTRY_PATH), so none of them runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InventoryWorker.Tests
{
    /// <summary>
    /// Builds installed software in the registry below the known root key, and removes it again.
    /// </summary>
    sealed class Machine : IDisposable
    {
        const string Root = @"SOFTWARE\Siemens\SceNet\";

        public Machine()
        {
            Dispose();
        }

        /// <summary>
        /// ed1: products alpha and beta (beta below alpha), bundle pack holding alpha; units A (MSI
        /// of alpha), PatchA (patch on A), Shared (alpha and beta), B (beta), Tool (Foreign, alpha)
        /// and Orphan (alpha and the dead client entry gone).
        /// </summary>
        public static Machine Sample()
        {
            return new Machine()
                .Key("ed1", "DisplayName=Edition One")
                .Key(@"ed1\Products\alpha", "DisplayName=Alpha Suite", "DisplayVersion=1.0")
                .Key(@"ed1\Products\beta", "DisplayName=Beta Addon", "DisplayVersion=1.0").Key(@"ed1\Products\beta\Clients\alpha")
                .Key(@"Global\Bundles\pack").Key(@"Global\Bundles\pack\Products\alpha")
                .Unit("msi_a", "A", "MSI", "alpha")
                .Unit("patch_a", "PatchA", "Patch", "A")
                .Unit("msi_shared", "Shared", "MSI", "alpha", "beta")
                .Unit("msi_b", "B", "MSI", "beta")
                .Unit("foreign", "Tool", "Foreign", "alpha")
                .Unit("orphan", "Orphan", "MSI", "alpha", "gone");
        }

        public Machine Key(string path, params string[] values)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Root + path))
            {
                foreach (string value in values)
                {
                    key.SetValue(value.Split('=')[0], value.Split('=')[1]);
                }
                key.Flush();
            }
            return this;
        }

        public Machine Unit(string entry, string name, string setupType, params string[] clients)
        {
            Key(@"SetupUnits\" + entry, "Name=" + name, "DisplayName=" + name + " unit", "DisplayVersion=1.0", "Release=1", "SetupType=" + setupType);
            foreach (string client in clients)
            {
                Key(@"SetupUnits\" + entry + @"\Clients\" + client);
            }
            return this;
        }

        public static bool Exists(string path)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Root + path))
            {
                return key != null;
            }
        }

        public static void Delete(string path)
        {
            Registry.LocalMachine.DeleteSubKeyTree(Root + path, false);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Root.TrimEnd('\\'), false);
        }

        /// <summary>
        /// The inventory that the analysis builds for a Remove string.
        /// </summary>
        public static WorkerInventory Analyse(string remove, bool recursive = false)
        {
            AnalysisTask analysis = new AnalysisTask(remove, recursive);
            analysis.Run();
            return analysis.Inventory;
        }

        public static string[] Names(WorkerInventory inventory)
        {
            return inventory.UninstallScript.Select(p => p.Name).ToArray();
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }
    }
}
