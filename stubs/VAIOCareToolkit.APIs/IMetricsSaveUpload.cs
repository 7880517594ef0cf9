// Stand-in for VAIO Care's toolkit: the metrics upload service.
using System;

namespace VAIOCareToolkit.APIs
{
    public interface IMetricsSaveUpload
    {
        void UploadMetrics(DateTime currentDateTime);
        bool TimeToUpload(DateTime currentDateTime);
    }
}
