/*
 * Checks the rules beneath the jobs: how Key3 is filled, when region and setting enable metrics,
 * audit mode, what blocks an upload, and how a disable answer and failed uploads are handled.
 * ResetMetricsEnabled between steps makes MetricsEnabled be worked out again after the region or
 * setting changes.
 */
using System;
using System.IO;
using System.Xml.Linq;
using MetricsAPI;
using MetricsBL;
using MetricsBL.MetricsWCF;
using VAIOCare.Utilities.VCUtilities;
using VAIOCareToolkit.APIs;
using VAIOCareToolkit.Metrics;
using Xunit;

namespace MetricsTests
{
    // The rules and error paths that the jobs rest on.
    public class RuleTests : MetricsTestBase
    {
        [Fact]
        public void Key3IsEmptyWhenNothingFollowsKey2()
        {
            var entry = new MetricEntry { ApplicationID = "VAIO Care", Area = "Tune-up", Function = "Clean" };
            // With nothing after Function, Key3 is the empty string rather than a missing
            // attribute.
            Assert.Equal(new[] { "VAIO Care", "Tune-up", "Clean", string.Empty }, LogAndReadKeys(entry));
        }

        [Fact]
        public void MetricsAreOnInTheUSAndFollowTheSettingElsewhere()
        {
            var manager = Container.GetExportedValue<IMetricsConfigSettingManager>();
            manager.GetConfigSetting();
            manager.SaveConfigSetting(new MetricsConfigSettings { EnablePerfMetricsCollection = false });
            // With no Region value, VCCommonFunc.GetRegionEnumValue gives 5388, VCRegion.US, and
            // metrics are expected on even though false was saved.
            Assert.True(MetricsCommon.MetricsEnabled);

            ResetMetricsEnabled();
            // Region 1 is not US, so the saved false turns metrics off, and logging then writes no
            // Item.
            SetRegistry("Region", "1");
            Assert.False(MetricsCommon.MetricsEnabled);
            Assert.Empty(LogAndReadKeys(new MetricEntry { ApplicationID = "VAIO Care" }));

            ResetMetricsEnabled();
            manager.SaveConfigSetting(new MetricsConfigSettings { EnablePerfMetricsCollection = true });
            Assert.True(MetricsCommon.MetricsEnabled);

            ResetMetricsEnabled();
            // A region that is not a number is expected to leave metrics off.
            SetRegistry("Region", "unknown");
            Assert.False(MetricsCommon.MetricsEnabled);
        }

        [Fact]
        public void AuditModeKeepsSettingsInMemory()
        {
            SetRegistry("AuditMode", "1");
            var manager = Container.GetExportedValue<IMetricsConfigSettingManager>();
            manager.GetConfigSetting();
            // In audit mode the saved false holds only in memory; the file keeps the default true.
            manager.SaveConfigSetting(new MetricsConfigSettings { EnablePerfMetricsCollection = false });
            Assert.False(manager.GetConfigSetting().EnablePerfMetricsCollection);
            Assert.Contains("value=\"true\"", File.ReadAllText(SettingsFile));
        }

        [Fact]
        public void NoUploadWithoutEulaWithinTheRetryPeriodOrWhileDisabled()
        {
            var now = DateTime.Now;
            SetRegistry("UploadNow", "1");
            var upload = Container.GetExportedValue<IMetricsSaveUpload>();
            // UploadNow alone is not enough while EULAAccepted is missing.
            Assert.False(upload.TimeToUpload(now));

            SetRegistry("EULAAccepted", MetricsUtility.FormatDate(now));
            SetRegistry("RetryDate", MetricsUtility.FormatDate(now));
            // A RetryDate of now has not passed the one-day RetryDays of MetricsBase.
            Assert.False(upload.TimeToUpload(now));

            VCCommonFunc.DeleteRegistryValue("RetryDate");
            SetRegistry("DisableMetrics", MetricsUtility.FormatDate(now));
            // A missing RetryDate counts as passed, so DisableMetrics blocks alone: now plus 30
            // days is not before now, but it is before now plus 31.
            Assert.False(upload.TimeToUpload(now));
            Assert.True(upload.TimeToUpload(now.AddDays(31)));
        }

        [Fact]
        public void ServerDisableDeletesTheMetricsAndIsRecorded()
        {
            SetRegistry("EULAAccepted", MetricsUtility.FormatDate(DateTime.Now));
            SetRegistry("UploadNow", "1");
            StartServer("disable");
            AddIntelReports(1);
            LogAndReadKeys(new MetricEntry { ApplicationID = "VAIO Care" });

            // Through the agent's Metrics service, which creates its own MetricsUpload
            // and saves Metrics.xml afresh, with the header only, as the call ends.
            Assert.False(new Metrics().TimeToUpload(DateTime.Now));
            // After the disable answer the file has no children, the Intel reports are gone and
            // the disable date is recorded.
            Assert.Empty(XDocument.Load(VCPathManager.MetricsFilePath).Root.Elements());
            Assert.Empty(Directory.GetFiles(IntelReports));
            Assert.NotNull(VCCommonFunc.GetRegistryValue("DisableMetrics"));
        }

        [Fact]
        public void FailedUploadKeepsTheMetricsAndServerFalseTrimsIntelReports()
        {
            var now = DateTime.Now;
            SetRegistry("EULAAccepted", MetricsUtility.FormatDate(now));
            SetRegistry("UploadNow", "1");
            var upload = Container.GetExportedValue<IMetricsSaveUpload>();
            // With no server folder UploadManager returns false, so the metrics file and a
            // RetryDate are expected to remain.
            upload.UploadMetrics(now);
            Assert.True(File.Exists(VCPathManager.MetricsFilePath));
            Assert.NotNull(VCCommonFunc.GetRegistryValue("RetryDate"));

            // Removing RetryDate lets the second call past the retry period.
            VCCommonFunc.DeleteRegistryValue("RetryDate");
            StartServer("false");
            AddIntelReports(5);
            upload.UploadMetrics(now);
            // Five reports fall to MaxIntelReports, 3; RemoveExcessIntelFiles keeps the newest by
            // write time.
            Assert.Equal(3, Directory.GetFiles(IntelReports).Length);
        }
    }
}
