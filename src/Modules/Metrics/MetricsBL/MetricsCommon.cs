/*
 * Decides once per process whether performance metrics are collected and caches the answer in a
 * static nullable flag. On the first read it loads the stored settings and checks the numeric
 * region value. One region is always on, and every other region uses the configured
 * EnablePerfMetricsCollection value. If anything in that lookup throws, false is cached, so later
 * reads return false without retrying.
 */
using System;
using MetricsAPI;
using VAIOCare.Utilities.VCUtilities;

namespace MetricsBL
{
    public class MetricsCommon
    {
        /// <summary>
        /// Null means not yet decided. Once it holds true or false, the lookup is never repeated.
        /// </summary>
        private static bool? _MetricsEnabled;
        public static bool MetricsEnabled
        {
            get
            {
                try
                {
                    if (!_MetricsEnabled.HasValue)
                    {
                        // The settings are read before the region check, so a failure reading them
                        // disables metrics even for the always-on region. Because the manager is
                        // created with new rather than composed, its localization import starts
                        // out null and is resolved on demand.
                        MetricsConfigSettingMgr mgr = new MetricsConfigSettingMgr();
                        MetricsConfigSettings settings = mgr.GetConfigSetting();

                        int numericalRegion = (int)VCCommonFunc.Instance.GetRegionEnumValue();
                        // US region = 5388 is always ON
                        if (5388 != numericalRegion)
                        {
                            _MetricsEnabled = settings.EnablePerfMetricsCollection;
                            Utilities.LogInformation("MetricsBL.MetricsCommon.MetricsEnabled", "Not US Region, Metrics Enabled pulled from Metrics Config Settings");
                        }
                        else
                        {
                            _MetricsEnabled = true;
                            Utilities.LogInformation("MetricsBL.MetricsCommon.MetricsEnabled", "Is US Region, Metrics Enabled by default");
                        }
                    }
                }
                catch (Exception)
                {
                    // On any exceptions, disable metrics
                    _MetricsEnabled = false;

                    Utilities.LogInformation("MetricsBL.MetricsCommon.MetricsEnabled", "Exception Encountered. MetricsEnabled set to false");
                }

                // This log line runs on every read, including reads served from the cache.
                Utilities.LogInformation("MetricsBL.MetricsCommon.MetricsEnabled", string.Format("Metrics Enabled: {0}", _MetricsEnabled));
                return _MetricsEnabled.GetValueOrDefault();
            }
        }
    }
}
