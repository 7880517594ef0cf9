/*
 * Runs each job of the Metrics module through the container that MetricsTestBase sets up: starting
 * in the agent, logging, the settings round trip, the upload decision and a full upload to the
 * folder server. Each test starts from cleared registry values and its own program-data folder.
 */
using System;
using System.IO;
using System.ServiceModel;
using MetricsAPI;
using VAIOCare.Utilities.VCUtilities;
using VAIOCareToolkit.APIs;
using VAIOCareToolkit.App;
using VAIOCareToolkit.Metrics;
using VAIOCareToolkit.Plugins;
using Xunit;

namespace MetricsTests
{
    // One test for each job of the module.
    public class JobTests : MetricsTestBase
    {
        [Fact]
        public void InitializeInTheAgentRegistersAnOpenedMetricsHost()
        {
            var module = Container.GetExportedValue<IModuleInit>();
            // The base sets HostProcess to UMS, so Initialize is expected to add an opened host
            // under "Metrics", which the test then closes.
            module.Initialize();
            var host = AppCore.WcfHosts["Metrics"];
            Assert.Equal(CommunicationState.Opened, host.State);
            host.Close();
        }

        [Fact]
        public void LogItemSavesKeysWithTheRestJoinedAndBlanksDropped()
        {
            var entry = new MetricEntry { ApplicationID = "VAIO Care", Area = "Tune-up", Function = "Clean", Action = "Run", Result = "OK", Value = 3 };
            // The blank " " key is dropped; Key3 joins Action, Result, the remaining keys and
            // Value with "|".
            entry.ExtensionKeys.AddRange(new[] { "fast", " ", "disk" });
            Assert.Equal(new[] { "VAIO Care", "Tune-up", "Clean", "Run|OK|fast|disk|3" }, LogAndReadKeys(entry));
        }

        [Fact]
        public void SettingsAreCopiedFromTheDefaultSavedAndRestored()
        {
            var manager = Container.GetExportedValue<IMetricsConfigSettingManager>();
            // The first read is expected to create the settings file from the default, which has
            // collection on.
            Assert.True(manager.GetConfigSetting().EnablePerfMetricsCollection);
            Assert.True(File.Exists(SettingsFile));
            manager.SaveConfigSetting(new MetricsConfigSettings { EnablePerfMetricsCollection = false });
            Assert.False(manager.GetConfigSetting().EnablePerfMetricsCollection);
            manager.RestoreConfigSetting();
            Assert.True(manager.GetConfigSetting().EnablePerfMetricsCollection);
        }

        [Fact]
        public void TimeToUploadOnUploadNowOrAWeekOldMetricsFile()
        {
            // An accepted EULA together with UploadNow "1" makes an upload due at once.
            SetRegistry("EULAAccepted", MetricsUtility.FormatDate(DateTime.Now));
            SetRegistry("UploadNow", "1");
            var upload = Container.GetExportedValue<IMetricsSaveUpload>();
            Assert.True(upload.TimeToUpload(DateTime.Now));
            VCCommonFunc.DeleteRegistryValue("UploadNow");
            // Without UploadNow, a freshly written metrics file is not due now but is due eight
            // days later.
            Container.GetExportedValue<IMetricsLog>().UpdateMetricsFile();
            Assert.False(upload.TimeToUpload(DateTime.Now));
            Assert.True(upload.TimeToUpload(DateTime.Now.AddDays(8)));
        }

        [Fact]
        public void UploadInTheAgentSendsIntelReportsAndMetricsToTheServer()
        {
            SetRegistry("EULAAccepted", MetricsUtility.FormatDate(DateTime.Now));
            SetRegistry("UploadNow", "1");
            StartServer("true");
            AddIntelReports(1);
            var now = DateTime.Now;
            Container.GetExportedValue<IMetricsSaveUpload>().UploadMetrics(now);

            // Both archives take the time of now and the MetricsGUID that the upload stored, with
            // its dashes turned into underscores.
            var name = now.ToString("yyMMdd_HHmm_") + VCCommonFunc.GetRegistryValue("MetricsGUID").Replace("-", "_") + ".zip";
            Assert.True(File.Exists(Path.Combine(ServerFolder, "IR_" + name)));
            Assert.True(File.Exists(Path.Combine(ServerFolder, "VM_" + name)));
            // A successful upload is expected to empty the Intel reports folder, remove
            // Metrics.xml and clear UploadNow.
            Assert.Empty(Directory.GetFiles(IntelReports));
            Assert.False(File.Exists(VCPathManager.MetricsFilePath));
            Assert.Null(VCCommonFunc.GetRegistryValue("UploadNow"));
        }
    }
}
