// Stand-in for VAIO Care's toolkit: the metrics logging service that modules call.
namespace VAIOCareToolkit.APIs
{
    public interface IMetricsLog
    {
        void LogVCR(IMetricEntry metricEntry);
        void LogItem(IMetricEntry metricEntry);
        void UpdateMetricsFile();
    }
}
