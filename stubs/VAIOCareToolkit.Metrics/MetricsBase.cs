// Stand-in for VAIO Care's toolkit: the base of the metrics upload, keeping its dates in the
// registry, the Intel reports in VCPathManager.IntelReportsPath and asking the metrics server
// (the folder VCPathManager.MetricsServerPath) through its file "status".
using System;
using System.IO;
using System.Linq;
using VAIOCare.Utilities.VCUtilities;

namespace VAIOCareToolkit.Metrics
{
    public class MetricsBase
    {
        private const int RetryDays = 1;
        private const int DisabledDays = 30;
        private const int MaxUploadDays = 365;
        private const int MaxIntelReports = 3;

        protected string MetricsGUID
        {
            get
            {
                if (VCCommonFunc.GetRegistryValue("MetricsGUID") == null)
                {
                    VCCommonFunc.SetRegistryValue("MetricsGUID", Guid.NewGuid().ToString());
                }
                return VCCommonFunc.GetRegistryValue("MetricsGUID");
            }
        }

        protected bool RetryTimeLimitPassed(DateTime currentDateTime)
        {
            return DaysPassed("RetryDate", RetryDays, currentDateTime);
        }

        protected void SetRetryDate(DateTime currentDateTime)
        {
            VCCommonFunc.SetRegistryValue("RetryDate", MetricsUtility.FormatDate(currentDateTime));
        }

        protected bool CachedServerDisabledUpload(DateTime currentDateTime)
        {
            return !DaysPassed("DisableMetrics", DisabledDays, currentDateTime);
        }

        protected bool ExceededMaxUploadPeriod(DateTime currentDateTime)
        {
            return DaysPassed("EULAAccepted", MaxUploadDays, currentDateTime);
        }

        protected string GetMetricsServerStatus()
        {
            var statusFile = Path.Combine(VCPathManager.MetricsServerPath, "status");
            return File.Exists(statusFile) ? File.ReadAllText(statusFile).Trim() : string.Empty;
        }

        protected FileSystemInfo[] GetIntelFiles()
        {
            var folder = new DirectoryInfo(VCPathManager.IntelReportsPath);
            return folder.Exists ? folder.GetFiles() : new FileSystemInfo[0];
        }

        protected void RemoveExcessIntelFiles(FileSystemInfo[] files)
        {
            foreach (var file in files.OrderByDescending(f => f.LastWriteTime).Skip(MaxIntelReports))
            {
                file.Delete();
            }
        }

        protected void DeleteIntelReports()
        {
            foreach (var file in GetIntelFiles())
            {
                file.Delete();
            }
        }

        protected void DeleteFile(string fileName)
        {
            File.Delete(fileName);
        }

        protected string GetPreName()
        {
            return "IR";
        }

        // True when the date in the registry value is missing or more than the given days ago.
        private static bool DaysPassed(string name, int days, DateTime currentDateTime)
        {
            var value = VCCommonFunc.GetRegistryValue(name);
            return value == null || DateTime.Parse(value, MetricsUtility.USCulture).AddDays(days) < currentDateTime;
        }
    }
}
