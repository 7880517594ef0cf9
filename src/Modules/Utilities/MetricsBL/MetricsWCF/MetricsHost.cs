/*
 * Hosts the Metrics service for this contract through the shared agent WCF host base.
 */
using VAIOCareToolkit.WcfHelper;

namespace MetricsBL.MetricsWCF
{
    public class MetricsHost : AgentWcfHost<Metrics, IMetricsServiceContract>
    {
    }
}
