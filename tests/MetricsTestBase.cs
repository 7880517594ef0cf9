/*
 * Each test instance gets its own temporary program-data folder, a MEF container with AppCore
 * wired to it under UMS, and a registry without the names the tests set; Dispose removes all of
 * it. The helpers create a folder server and Intel reports, reset the cached MetricsEnabled, and
 * log an entry and read its keys back. The registry and static state are shared, so tests run one
 * at a time.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Xml.Linq;
using MetricsBL;
using Microsoft.Win32;
using VAIOCare.Utilities.VCUtilities;
using VAIOCareToolkit.APIs;
using VAIOCareToolkit.App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MetricsTests
{
    // Joins the module as the host does, over a program-data folder of its own.
    public abstract class MetricsTestBase : IDisposable
    {
        /// <summary>
        /// MetricsGUID is not among these, so a GUID created by one test remains for the later
        /// ones.
        /// </summary>
        private static readonly string[] RegistryNames = { "UploadNow", "EULAAccepted", "RetryDate", "DisableMetrics", "Region", "AuditMode" };

        protected readonly string ProgramData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly CompositionContainer Container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(ModuleInit).Assembly), new AssemblyCatalog(typeof(AppCore).Assembly)));

        protected MetricsTestBase()
        {
            ClearRegistry();
            Directory.CreateDirectory(ProgramData);
            // Every path that VCPathManager derives, Metrics.xml included, follows this value.
            VCPathManager.VCProgramDataPath = ProgramData;
            AppCore.ApplicationService = new ApplicationService(Container);
            AppCore.HostProcess = VCHostProcess.UMS;
            // Clears the cached value so MetricsEnabled is worked out again from the current
            // test's region and setting.
            ResetMetricsEnabled();
        }

        protected string ServerFolder
        {
            get { return Path.Combine(ProgramData, "MetricsServer"); }
        }

        protected string IntelReports
        {
            get { return Path.Combine(ProgramData, "IntelReports"); }
        }

        protected string SettingsFile
        {
            get { return Path.Combine(ProgramData, "Config", "MetricsSetting.config"); }
        }

        protected static void SetRegistry(string name, string value)
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\VAIO Care", name, value);
        }

        protected static void ResetMetricsEnabled()
        {
            // The private static field must keep this exact name; otherwise GetField returns null
            // and SetValue throws NullReferenceException.
            typeof(MetricsCommon).GetField("_MetricsEnabled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // A metrics server folder answering the given status.
        protected void StartServer(string status)
        {
            Directory.CreateDirectory(ServerFolder);
            // The file's text is the server's answer; the tests use "true", "false" and "disable".
            File.WriteAllText(Path.Combine(ServerFolder, "status"), status);
        }

        protected void AddIntelReports(int count)
        {
            Directory.CreateDirectory(IntelReports);
            for (int i = 0; i < count; i++)
            {
                File.WriteAllText(Path.Combine(IntelReports, "report" + i + ".xml"), "<report />");
            }
        }

        protected string[] LogAndReadKeys(IMetricEntry entry)
        {
            var log = Container.GetExportedValue<IMetricsLog>();
            log.LogItem(entry);
            // Its retry timer would save later, into another test's folder.
            ((Timer)typeof(MetricsLog).GetField("_retryTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(log)).Stop();
            log.UpdateMetricsFile();
            // Gives the attribute values of every Item in document order: one logged entry yields
            // its four keys, and no entries yield an empty array.
            return XDocument.Load(VCPathManager.MetricsFilePath).Root.Elements("Item").SelectMany(i => i.Attributes()).Select(a => a.Value).ToArray();
        }

        public void Dispose()
        {
            Container.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            ClearRegistry();
            // A recursive delete throws if a file inside is still open; the container is disposed
            // and finalizers are run before it.
            Directory.Delete(ProgramData, true);
        }

        private static void ClearRegistry()
        {
            foreach (var name in RegistryNames)
            {
                VCCommonFunc.DeleteRegistryValue(name);
            }
        }
    }
}
