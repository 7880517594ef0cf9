// Stand-in for VAIO Care's utilities: the machine's values (region, UploadNow, EULAAccepted, ...)
// are kept in the key HKEY_CURRENT_USER\Software\VAIO Care.
using System.Globalization;
using Microsoft.Win32;

namespace VAIOCare.Utilities.VCUtilities
{
    public class VCCommonFunc
    {
        public static readonly VCCommonFunc Instance = new VCCommonFunc();

        private const string KeyName = @"Software\VAIO Care";

        public string CultureFolder
        {
            get { return CultureInfo.CurrentUICulture.Name; }
        }

        public VCRegion GetRegionEnumValue()
        {
            return (VCRegion)int.Parse(GetRegistryValue("Region") ?? "5388");
        }

        public string GetVersion()
        {
            return GetType().Assembly.GetName().Version.ToString();
        }

        public void OpenVCAgentServic()
        {
            // The agent is a service of its own; the stand-in has none to start.
        }

        public static string GetRegistryValue(string name)
        {
            return Registry.GetValue(@"HKEY_CURRENT_USER\" + KeyName, name, null) as string;
        }

        public static void DeleteRegistryValue(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.DeleteValue(name, false);
            }
        }

        internal static void SetRegistryValue(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue(name, value);
            }
        }
    }
}
