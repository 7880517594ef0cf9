/*
 * Module start-up hook. It marks the module as initialized but not published. In the UMS process
 * it opens the metrics WCF host and registers it under the name Metrics. In every process it then
 * initializes MetricsMethod with the version, numeric region and culture folder.
 */
using System.ComponentModel.Composition;
using MetricsBL.MetricsWCF;
using MetricsMethod;
using VAIOCare.Utilities.VCUtilities;
using VAIOCareToolkit.APIs;
using VAIOCareToolkit.App;
using VAIOCareToolkit.Plugins;
using VAIOCareToolkit.WcfHelper;
using MetricsAPI;

namespace MetricsBL
{
    [Export(typeof(IModuleInit))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ModuleInit : IModuleInit
    {
        public void Initialize()
        {
            Utilities.LogInformation("MetricsBL.ModuleInit.Initialize", "Legacy Metrics Initialization");

            this.IsInitialized = true;
            this.IsPublished = false;

            var instance = VCCommonFunc.Instance;
            var versionString = instance.GetVersion();
            var metricsMethod = new MetricsMethod.MetricsMethod();

            // Only UMS hosts the service. Other processes reach it through MetricsProxy, which
            // waits for this host to open.
            if (AppCore.HostProcess == VCHostProcess.UMS)
            {
                MetricsHost host = new MetricsHost();
                host.Open();
                AppCore.WcfHosts.RegisterHost("Metrics", host);
            }

            metricsMethod.Initialize("VAIO Care", versionString, instance.GetRegionEnumValue().ToString(), instance.CultureFolder);
        }

        public void ConfigureLocalization()
        {
            // We DO NOT have any Metrics resources to publish here.
            // This branch uses legacy metric DLLs wrapped for registry Metrics information for VC5.0 Metrics Viewer
        }

        public bool IsInitialized { get; set; }
        public bool IsPublished { get; set; }

    }
}
