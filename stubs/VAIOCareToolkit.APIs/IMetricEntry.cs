// Stand-in for VAIO Care's toolkit: one usage metric.
using System.Collections.Generic;

namespace VAIOCareToolkit.APIs
{
    public interface IMetricEntry
    {
        string ApplicationID { get; }
        string Area { get; }
        string Function { get; }
        string Action { get; }
        string Result { get; }
        List<string> ExtensionKeys { get; }
        int? Value { get; }
    }
}
