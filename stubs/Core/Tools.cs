// Stand-in for the setup core library's tools (Siemens.Automation.Setup.Core.Tools), written from
// their callers in this program.
namespace Siemens.Automation.Setup.Core.Tools
{
    public static class General
    {
        public static bool ConvertString(string value, bool defaultValue)
        {
            bool result;
            return bool.TryParse(value, out result) ? result : defaultValue;
        }

        public static int ConvertString(string value, int defaultValue)
        {
            int result;
            return int.TryParse(value, out result) ? result : defaultValue;
        }
    }

    public static class RegistryEx
    {
        public enum MsiRootKey
        {
            UserKeys
        }

        public enum KnownSiemensKeys
        {
            SceNet
        }

        public static string GetRootKeyName(MsiRootKey rootKey)
        {
            return "HKEY_LOCAL_MACHINE";
        }

        public static string GetKnownSiemensKey(KnownSiemensKeys key)
        {
            return @"SOFTWARE\Siemens\SceNet";
        }
    }
}
