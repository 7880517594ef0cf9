// Stand-in for VAIO Care's utilities: the program-data folder, which the host may set,
// and the files and folders in it.
using System;
using System.IO;

namespace VAIOCare.Utilities.VCUtilities
{
    public static class VCPathManager
    {
        static VCPathManager()
        {
            VCProgramDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VAIO Care");
            Directory.CreateDirectory(VCProgramDataPath);
        }

        public static string VCProgramDataPath { get; set; }

        public static string MetricsFilePath
        {
            get { return Path.Combine(VCProgramDataPath, "Metrics.xml"); }
        }

        internal static string IntelReportsPath
        {
            get { return Path.Combine(VCProgramDataPath, "IntelReports"); }
        }

        internal static string MetricsServerPath
        {
            get { return Path.Combine(VCProgramDataPath, "MetricsServer"); }
        }
    }
}
