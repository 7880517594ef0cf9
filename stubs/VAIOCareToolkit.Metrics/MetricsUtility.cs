// Stand-in for VAIO Care's toolkit: the EULA acceptance (its date in the registry value
// EULAAccepted) and the date format of the metrics registry values.
using System;
using System.Globalization;
using VAIOCare.Utilities.VCUtilities;

namespace VAIOCareToolkit.Metrics
{
    public static class MetricsUtility
    {
        public static readonly CultureInfo USCulture = new CultureInfo("en-US");

        public static bool EULAAccepted
        {
            get { return VCCommonFunc.GetRegistryValue("EULAAccepted") != null; }
        }

        public static string FormatDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", USCulture);
        }
    }
}
