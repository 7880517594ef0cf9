/*
 * WCF service that handles each request with a new MetricsUpload inside a using block. Dispose
 * therefore saves the metrics after every call, TimeToUpload included.
 */
using System;

using System.ServiceModel;
using VAIOCareToolkit.Metrics;

namespace MetricsBL.MetricsWCF
{
    public class Metrics : IMetricsServiceContract
    {
        #region IMetricsServiceContract Members

        public void UploadMetrics(DateTime currentDateTime)
        {
            using (var metricsUpload = new MetricsUpload())
            {
                metricsUpload.UploadMetrics(currentDateTime);
            }
        }

        public bool TimeToUpload(DateTime currentDateTime)
        {
            using (var metricsUpload = new MetricsUpload())
            {
                return metricsUpload.TimeToUpload(currentDateTime);
            }
        }

        #endregion
    }
}
