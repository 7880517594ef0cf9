/*
 * Holds the one switch for performance metrics collection.
 */
namespace MetricsAPI
{
    public class MetricsConfigSettings
    {
        public bool EnablePerfMetricsCollection { get; set; }
    }
}
