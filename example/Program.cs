/*
 * Hosts the Metrics module from the command line. It builds a MEF container over the assemblies of
 * ModuleInit and AppCore, points AppCore at it, initializes every exported IModuleInit and then
 * runs one command. "log" records an entry and prints the metrics file, "settings" changes or
 * shows the collection switch, and "upload" reports whether an upload is due and then calls it.
 * Any other command prints the usage and returns 1; the others close the WCF hosts in AppCore and
 * dispose the container, then return 0.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using MetricsAPI;
using MetricsBL;
using VAIOCare.Utilities.VCUtilities;
using VAIOCareToolkit.APIs;
using VAIOCareToolkit.App;
using VAIOCareToolkit.Metrics;
using VAIOCareToolkit.Plugins;

namespace Example
{
    // Does the host's part: composes the Metrics module with MEF, starts it and runs one command.
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // "--agent" is dropped wherever it appears, so "--agent log A B C D E" and "log A B C
            // D E --agent" both leave the command at index 0 and the five fields at 1 to 5.
            var words = args.Where(a => a != "--agent").ToList();
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(ModuleInit).Assembly), new AssemblyCatalog(typeof(AppCore).Assembly)));
            // Both AppCore values are set before any module initializes; the tests expect
            // Initialize under UMS to register an opened "Metrics" host.
            AppCore.ApplicationService = new ApplicationService(container);
            AppCore.HostProcess = args.Contains("--agent") ? VCHostProcess.UMS : VCHostProcess.UI;
            foreach (var module in container.GetExportedValues<IModuleInit>())
            {
                module.Initialize();
            }

            var command = words.FirstOrDefault();
            // Six words are the command plus the five required fields; with fewer, "log" falls
            // through to the usage text.
            if (command == "log" && words.Count >= 6)
            {
                var entry = new MetricEntry { ApplicationID = words[1], Area = words[2], Function = words[3], Action = words[4], Result = words[5] };
                foreach (var word in words.Skip(6))
                {
                    if (word.StartsWith("value="))
                    {
                        // "value=" is six characters, so "value=42" sets Value to 42; a
                        // non-numeric remainder makes int.Parse throw.
                        entry.Value = int.Parse(word.Substring(6));
                    }
                    else
                    {
                        // Every other word becomes an extension key, in the order given.
                        entry.ExtensionKeys.Add(word);
                    }
                }
                var log = container.GetExportedValue<IMetricsLog>();
                log.LogItem(entry);
                log.UpdateMetricsFile();
                Console.WriteLine(File.ReadAllText(VCPathManager.MetricsFilePath));
            }
            else if (command == "settings")
            {
                var manager = container.GetExportedValue<IMetricsConfigSettingManager>();
                var action = words.ElementAtOrDefault(1);
                // Any other action, or none, only prints the current value.
                if (action == "on" || action == "off")
                {
                    manager.SaveConfigSetting(new MetricsConfigSettings { EnablePerfMetricsCollection = action == "on" });
                }
                else if (action == "restore")
                {
                    manager.RestoreConfigSetting();
                }
                else if (action == "cancel")
                {
                    manager.Cancel();
                }
                Console.WriteLine("EnablePerfMetricsCollection: {0}", manager.GetConfigSetting().EnablePerfMetricsCollection);
            }
            else if (command == "upload")
            {
                var upload = container.GetExportedValue<IMetricsSaveUpload>();
                Console.WriteLine("TimeToUpload: {0}", upload.TimeToUpload(DateTime.Now));
                // UploadMetrics is called whether or not TimeToUpload said an upload was due.
                upload.UploadMetrics(DateTime.Now);
            }
            else
            {
                Console.WriteLine("usage: Example.exe [--agent] log <ApplicationID> <Area> <Function> <Action> <Result> [extension keys...] [value=N]");
                Console.WriteLine("       Example.exe [--agent] settings [on|off|restore|cancel]");
                Console.WriteLine("       Example.exe [--agent] upload");
                // Returns here without closing the hosts or disposing the container.
                return 1;
            }

            foreach (var host in AppCore.WcfHosts.Values)
            {
                host.Close();
            }
            container.Dispose();
            return 0;
        }
    }
}
