using System;
using System.ServiceModel;

namespace MetricsBL
{
    [ServiceContract]
    public interface IMetricsServiceContract
    {
        #region Done
        [OperationContract]
        void UploadMetrics(DateTime currentDateTime);

        [OperationContract]
        bool TimeToUpload(DateTime currentDateTime);
        #endregion
    }
}
