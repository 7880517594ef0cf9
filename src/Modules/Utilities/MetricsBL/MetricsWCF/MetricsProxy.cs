/*
 * Named-pipe WCF client for the metrics contract, aimed at the host's endpoint, with no send or
 * receive time limit. Callers open it through WaitForEvent before using it.
 */
using System;
using System.ServiceModel;
using VAIOCareToolkit.WcfHelper;

namespace MetricsBL.MetricsWCF
{
    public class MetricsProxy : ClientBase<IMetricsServiceContract>, IMetricsServiceContract
    {
        public MetricsProxy()
            : base(new NetNamedPipeBinding
            {
                ReceiveTimeout = TimeSpan.MaxValue,
                SendTimeout = TimeSpan.MaxValue
            },
                    AgentWcfHost<Metrics, IMetricsServiceContract>.EndpointAddress())
        {
        }

        #region IMetricsServiceContract Members

        public void UploadMetrics(DateTime currentDateTime)
        {
            Channel.UploadMetrics(currentDateTime);
        }

        public bool TimeToUpload(DateTime currentDateTime)
        {
            return Channel.TimeToUpload(currentDateTime);
        }

        #endregion

        /// <summary>
        /// Tries to open up to 50 times, one second apart, replacing the aborted proxy after each
        /// failure. For example, a host that becomes ready after 3 seconds is reached on the fourth
        /// try. If all 50 attempts fail, it returns false and the caller is left with an unopened
        /// proxy.
        /// </summary>
        public static bool WaitForEvent(ref MetricsProxy instance)
        {
            bool result = false;
            int index = 0;
            instance = new MetricsProxy();
            for (; index < 50; ++index)
            {
                try
                {
                    instance.Open();
                }
                catch
                {
                    instance.Abort();
                    instance = new MetricsProxy();
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                break;
            }
            if (index != 50)
            {
                result = true;
            }
            return result;
        }
    }
}
