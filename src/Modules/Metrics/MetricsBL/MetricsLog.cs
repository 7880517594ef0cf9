using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Timers;
using VAIOCareToolkit.APIs;
using VAIOCareToolkit.Metrics;

namespace MetricsBL
{



    // This class is a MetricsLogging Wrapper for MetricsFor5.dll(VC6.0)
    // It translated MetricsEntry to Key0~KeyN which is expected
    // by MetricsFor5.dll(VC6.0)
    //
    // NOTE: Due to differences of data structure between VC6.0 and 5.0,
    // we can only translate the MetricsEntries to Key0 ~ Key3
    [Export(typeof(IMetricsLog))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MetricsLog : IMetricsLog
    {
        /* VC5.0ToolKit metric entry object that is translated into the legacy Key0~Key3 format.*/
        private IMetricEntry _metricEntry;
        readonly MetricsMethod.MetricsMethod _metricsMethod = new MetricsMethod.MetricsMethod();

        /// <summary>
        /// These lists are static in MetricsMethod, so every instance sees the same pending
        /// entries. The finalizer checks them to decide whether to save.
        /// </summary>
        private readonly List<string> _log = MetricsMethod.MetricsMethod.LOG;
        private readonly List<string> _moreInfo = MetricsMethod.MetricsMethod.MoreInfo;
        
        // The VC5.0 Metrics DLLs will throw file locking exceptions thrown repeatedly when saving metrics
        // dues to metric logs being made in quick sucsession.  Using a timer delays the file access
        // so when the next log comes, the timer will be reset and try to save ten seconds after
        // the last metric is logged.
        private Timer _retryTimer = new Timer(10000);

        private int retryCount = 0;
        private int logCount;

         /// <summary>
         /// Instances come from MEF as a shared part. The timer starts disabled and is armed by the
         /// first LogItem.
         /// </summary>
         private MetricsLog()
        {
            _retryTimer.Elapsed += new ElapsedEventHandler(_retryTimer_Elapsed);
            _retryTimer.Enabled = false;
        }
         /// <summary>
         /// Runs on the finalizer thread when the object is collected, and saves only if some log
         /// or more-info entry is pending.
         /// </summary>
         ~MetricsLog()
         {
            // Save the Metrics.xml only when metrics were recorded.
            if (_log.Count > 0 || _moreInfo.Count > 0)
            {
                Utilities.LogInformation("MetricsBL.MetricsLog.~MetricsLog", "Save Metrics.xml requested");
                _metricsMethod.UpdateMetrics();
            }
            else
            {
                Utilities.LogInformation("MetricsBL.MetricsLog.~MetricsLog", "Detected no metrics recorded. Save Metrics.xml request skipped");
            }
         }

        public void LogVCR(IMetricEntry metricEntry)
        {
            // Obsolete : Depricated Key0-Key3 in favor of VC5.0ToolKit Metric entry object.
        }

        /// <summary>
        /// Flattens the entry as ApplicationID, Area, Function, Action, Result, extension keys,
        /// then Value, and maps it onto four keys. Example: one extension key "x" and Value 3 give
        /// key0 ApplicationID, key1 Area, key2 Function, key3 "Action|Result|x|3".
        /// </summary>
        public void LogItem(IMetricEntry metricEntry)
        {
            _metricEntry = metricEntry;

            List<string> metricItem = new List<string>
            {
                _metricEntry.ApplicationID,
                _metricEntry.Area,
                _metricEntry.Function,
                _metricEntry.Action,
                _metricEntry.Result
            };

            if (_metricEntry.ExtensionKeys.Count > 0)
            {
                metricItem.AddRange(_metricEntry.ExtensionKeys);
            }

            if (_metricEntry.Value != null)
            {
                metricItem.Add(_metricEntry.Value.Value.ToString());
            }

            var key0 = string.Empty;
            string key1 = null;
            string key2 = null;
            string key3 = null;
            if (metricItem.Count > 0)
            {
                key0 = metricItem[0];
                metricItem.RemoveAt(0);
            }
            if (metricItem.Count > 0)
            {
                key1 = metricItem[0];
                metricItem.RemoveAt(0);
            }
            if (metricItem.Count > 0)
            {
                key2 = metricItem[0];
                metricItem.RemoveAt(0);
            }
            // The five base fields mean at least two items remain here, so key3 is always the
            // pipe-joined string.
            if (metricItem.Count > 0)
            {
                if (metricItem.Count > 1)
                {
                    key3 = BuildResultString(metricItem.ToArray());
                }
                else
                {
                    key3 = metricItem[0];
                }
            }

            LogItem(key0, key1, key2, key3);
            // Disabling and re-enabling restarts the ten-second interval, so the save fires ten
            // seconds after the last item of a burst.
            if (_retryTimer.Enabled)
            {
                _retryTimer.Enabled = false;
                _retryTimer.Enabled = true;
            }
            else
            {
                _retryTimer.Enabled = true;
            }
        }

        void LogItem(string key0, string key1, string key2, string key3)
        {
            // When metrics are disabled nothing is recorded, but the save timer is still armed by
            // the caller.
            if (MetricsCommon.MetricsEnabled)
            {
                _metricsMethod.LogItem(key0, key1, key2, key3);
            }            
        }
        

        // Build key3-keyN pipe-delimited string
        static string BuildResultString(IEnumerable<string> items)
        {
            StringBuilder sb = new StringBuilder();
            
            // Null or blank items are dropped rather than kept as empty fields, so a field's
            // position in key3 is not fixed. Example: "Open", "" and "x" give "Open|x".
            foreach (string val in items.Where(e => !String.IsNullOrWhiteSpace(e)))
            {
                sb.AppendFormat("{0}|", val);
            }
            // remove trailing '|' character after all data is processed
            if (sb.Length > 0)
            {
                sb.Length -= 1;
            }

            return sb.ToString();
        }

        #region Metrics file saving
        public void UpdateMetricsFile()
        {
            _metricsMethod.UpdateMetrics();
        }

        private bool SaveMetricsFile()
        {
            return _metricsMethod.UpdateMetrics();
        }
        #endregion


        /* timer to periodically try to update the Metrics file.
         * There is a DLL locking when trying to save the file too
         * quickly after the timestamp of the last save.  Using this timer
         * to wait ten seconds should clear the problem.  Limit the number of tries
         * so we don't try to save the file infinitely.*/
        void _retryTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // AutoReset is true by default, so the timer is stopped here and re-armed only after a
            // failed save.
            _retryTimer.Enabled = false;

            /* If unable to save the file,  try to save it again in 10 seconds, up to
             * 3 total attempts */
            if (!SaveMetricsFile())
            {
                // The count resets only on a successful save. Once it reaches 3, each later
                // LogItem gets one save attempt with no retry.
                retryCount++;
                if (retryCount < 3)
                {
                    _retryTimer.Enabled = true;
                }
            }
            else
            {
                retryCount = 0;
            }
        }
    }
}
