/*
 * Builds metric items as XML strings in a static list, and UpdateMetrics merges them into the
 * metrics file with the header set by Initialize and PrepareCallCenterData. Every instance shares
 * the lists and the header fields, and LOG is the lock for both adding and saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using VAIOCare.Utilities.VCUtilities;

namespace MetricsMethod
{
    // The legacy metrics recorder: keeps the logged Key0~Key3 items until
    // UpdateMetrics adds them to Metrics.xml under the shared header.
    public class MetricsMethod
    {
        /// <summary>
        /// Each entry is a serialized Item element, which UpdateMetrics parses back.
        /// </summary>
        public static readonly List<string> LOG = new List<string>();
        public static readonly List<string> MoreInfo = new List<string>();

        /// <summary>
        /// Static, so the last value set applies to every instance; a value still null removes that
        /// attribute from the root when the file is saved.
        /// </summary>
        private static string _appName;
        private static string _version;
        private static string _region;
        private static string _culture;
        private static string _model;
        private static string _serialNumber;

        public void Initialize(string appName, string version, string region, string culture)
        {
            _appName = appName;
            _version = version;
            _region = region;
            _culture = culture;
        }

        public void LogItem(string key0, string key1, string key2, string key3)
        {
            var item = new XElement("Item");
            string[] keys = { key0, key1, key2, key3 };
            // A null key leaves its attribute out: LogItem("a", "b", null, "d") gives only Key0,
            // Key1 and Key3.
            for (int i = 0; i < keys.Length; i++)
            {
                item.SetAttributeValue("Key" + i, keys[i]);
            }

            lock (LOG)
            {
                LOG.Add(item.ToString());
            }
        }

        public void PrepareCallCenterData(string model, string serialNumber)
        {
            _model = model;
            _serialNumber = serialNumber;
            // Saves at once, so the new model and serial number reach the file together with any
            // pending items.
            UpdateMetrics();
        }

        public bool UpdateMetrics()
        {
            lock (LOG)
            {
                try
                {
                    var fileName = VCPathManager.MetricsFilePath;
                    // An existing file keeps its children and the new items are appended after
                    // them; with no file, the root starts as an empty Metrics element.
                    var document = File.Exists(fileName) ? XDocument.Load(fileName) : new XDocument(new XElement("Metrics"));
                    var root = document.Root;
                    root.SetAttributeValue("AppName", _appName);
                    root.SetAttributeValue("Version", _version);
                    root.SetAttributeValue("Region", _region);
                    root.SetAttributeValue("Culture", _culture);
                    root.SetAttributeValue("Model", _model);
                    root.SetAttributeValue("SerialNumber", _serialNumber);
                    foreach (var item in LOG)
                    {
                        root.Add(XElement.Parse(item));
                    }
                    foreach (var info in MoreInfo)
                    {
                        root.Add(new XElement("MoreInfo", info));
                    }
                    document.Save(fileName);

                    // The lists are cleared only after Save succeeds; any exception returns false
                    // and keeps every pending item for the next call.
                    LOG.Clear();
                    MoreInfo.Clear();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
