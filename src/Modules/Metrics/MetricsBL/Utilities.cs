/*
 * Writes a message to the trace listeners, using the source as its category.
 */
using System.Diagnostics;

namespace MetricsBL
{
    public static class Utilities
    {
        public static void LogInformation(string source, string message)
        {
            Trace.WriteLine(message, source);
        }
    }
}
