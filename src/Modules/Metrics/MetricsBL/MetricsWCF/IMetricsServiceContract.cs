/*
 * WCF contract for two calls: run an upload, and check whether an upload is due. Both take the
 * caller's current time.
 */
using System;
using System.ServiceModel;

namespace MetricsBL
{
    [ServiceContract]
    public interface IMetricsServiceContract
    {
        [OperationContract]
        void UploadMetrics(DateTime currentDateTime);

        [OperationContract]
        bool TimeToUpload(DateTime currentDateTime);
    }
}
