// Stand-in for VAIO Care's toolkit: a usage metric that callers fill.
using System.Collections.Generic;
using VAIOCareToolkit.APIs;

namespace VAIOCareToolkit.Metrics
{
    public class MetricEntry : IMetricEntry
    {
        private readonly List<string> _extensionKeys = new List<string>();

        public string ApplicationID { get; set; }
        public string Area { get; set; }
        public string Function { get; set; }
        public string Action { get; set; }
        public string Result { get; set; }
        public int? Value { get; set; }

        public List<string> ExtensionKeys
        {
            get { return _extensionKeys; }
        }
    }
}
