/*
 * Reads and writes the metrics enable flag, stored as the value attribute of an
 * EnableMetricsCollect XML element in a config file under the program data folder. If that file is
 * missing, the copy from the current language folder is copied into place and read. If neither
 * file exists, collection defaults to on. In audit mode, reads and saves use an in-memory settings
 * object instead of disk, and the file is parsed at most once. Restore reads the language-folder
 * default and writes it to the program data file only outside audit mode.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Xml;
using MetricsAPI;
using VAIOCare.Utilities.KeyUtilities;
using VAIOCare.Utilities.VCUtilities;
using VAIOCareToolkit.App;
using VAIOCareToolkit.Localization;

namespace MetricsBL
{
    /// <summary>
    /// MEF shares a single instance. When the class is created with new instead, the import below
    /// stays null.
    /// </summary>
    [Export(typeof(IMetricsConfigSettingManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MetricsConfigSettingMgr : IMetricsConfigSettingManager
    {
        /// <summary>
        /// Holds the last string that SaveSettingToFile wrote, either "true" or "false".
        /// </summary>
        private string _enableMetricsCollect = string.Empty;
        private const string ConfigurationFileName = @"Config\MetricsSetting.config";
        private const string SettingNodeName = "EnableMetricsCollect";
        private const string MetricsValue = "value";
        /// <summary>
        /// Full path of the live config file. Its folder is taken later by cutting at the last
        /// backslash.
        /// </summary>
        readonly string _configFile = Path.Combine(VCPathManager.VCProgramDataPath, ConfigurationFileName);
        private MetricsConfigSettings _configSetting = new MetricsConfigSettings();
        /// <summary>
        /// Settings used only in audit mode. It stays null until the first audit-mode read or save.
        /// </summary>
        private MetricsConfigSettings _configSettingsTemp;

        /// <summary>
        /// MEF fills this when the class is composed. GetDefaultConfigurationSetting looks it up
        /// through AppCore when it is still null.
        /// </summary>
        [Import(typeof(ILocalizationSupport))]
        private ILocalizationSupport _localSupport;

        /// <summary>
        /// Outside audit mode the file is parsed on every call, so changes on disk are picked up.
        /// In audit mode the first call parses the file, and later calls return the cached object,
        /// including anything stored by SaveConfigSetting.
        /// </summary>
        public MetricsConfigSettings GetConfigSetting()
        {
            MetricsConfigSettings value;

            if (AuditMode.InAudit())
            {
                //get configuration data from temporary variable in runtime audit mode
                if (_configSettingsTemp == null)
                {
                    _configSettingsTemp = new MetricsConfigSettings();
                    _configSettingsTemp = ParseConfigurationFile();
                    value = _configSettingsTemp;                   
                }

                else                
                    value = _configSettingsTemp;                
            }

            else
            {
                // Parsing can itself create the live file from the language default when it is
                // missing.
                value = ParseConfigurationFile();
                _configSetting = value;
            }

            return value;
        }

        /// <summary>
        /// Only the EnablePerfMetricsCollection flag is written to disk. In audit mode the object
        /// is kept in memory instead, and the next GetConfigSetting returns it.
        /// </summary>
        public void SaveConfigSetting(MetricsConfigSettings configSettings)
        {
            _configSetting = configSettings;

            if (!AuditMode.InAudit())
                SaveSettingToFile(_configSetting);

            else
            {
                //save setting to temporary variable in runtime for audit mode
                if (_configSettingsTemp == null) 
                    _configSettingsTemp = new MetricsConfigSettings();
                _configSettingsTemp = _configSetting;
            }
        }
        /// <summary>
        /// Reads the language default without copying the file. In audit mode nothing is stored, so
        /// the in-memory settings keep their previous value.
        /// </summary>
        public MetricsConfigSettings RestoreConfigSetting()
        {
            var settings = this.GetDefaultConfigurationSetting(false);

            if (!AuditMode.InAudit())
                SaveSettingToFile(settings);

            return settings;
        }


        /// <summary>
        /// Discards unsaved edits by reading the stored settings again, with the same audit-mode
        /// caching as GetConfigSetting.
        /// </summary>
        public MetricsConfigSettings Cancel()
        {
            return this.GetConfigSetting();
        }


        /// <summary>
        /// Get Metrics from Default configuration file
        /// </summary>
        /// <returns></returns>
        private MetricsConfigSettings GetDefaultConfigurationSetting(bool copyFlag)
        {
            // The path stays empty when no language path is known. File.Exists returns false for
            // an empty path, so the built-in default of true is used.
            var filePath = string.Empty;
            if (_localSupport == null)
            {
                _localSupport = AppCore.ApplicationService.GetInstanceOf<ILocalizationSupport>();
            }
            if (!string.IsNullOrEmpty(_localSupport.GetLangPath()))
            {
                filePath = Path.Combine(_localSupport.GetLangPath(), ConfigurationFileName);
            }

            var settings = new MetricsConfigSettings();

            if (File.Exists(filePath))
            {
                // Only ParseConfigurationFile passes true. An existing program-data file is never
                // overwritten.
                if (copyFlag && !File.Exists(_configFile))
                {
                    string folder = _configFile.Substring(0, _configFile.LastIndexOf("\\"));
                    //check whether configuration directory is exist.
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    File.Copy(filePath, _configFile);
                }               

                StreamReader sr = new StreamReader(filePath);
                XmlReader reader = XmlReader.Create(sr);

                // Walks every node. Each node named EnableMetricsCollect sets the flag, and a node
                // without a value attribute reads as false. A value that bool.Parse rejects is
                // ignored by the empty catch, leaving the flag as it was.
                while (reader.Read())
                {
                    try
                    {
                        //Find Configuration node of Metrics
                        if (reader.Name == SettingNodeName)
                        {
                            string value = reader[MetricsValue] ?? false.ToString();
                            settings.EnablePerfMetricsCollection = bool.Parse(value);
                        }
                    }
                    catch
                    {
                    }
                }
                sr.Close();
                reader.Close();
            }
            else
            {
                //set defult configuration data 
                settings.EnablePerfMetricsCollection = true;
            }
            return settings;
        }

        /// <summary>
        /// Parse <Metrics_name> in current configuration file
        /// </summary>
        private MetricsConfigSettings ParseConfigurationFile()
        {
            // Reads the live file the same way as the default. When the live file is absent, the
            // language default is copied into place and its value is returned.
            MetricsConfigSettings settings = new MetricsConfigSettings();
            if (File.Exists(_configFile))
            {
                StreamReader sr = new StreamReader(_configFile);
                XmlReader reader = XmlReader.Create(sr);

                while (reader.Read())
                {
                    try
                    {
                        if (reader.Name == SettingNodeName)
                        {

                            string value = reader[MetricsValue] ?? false.ToString();
                            settings.EnablePerfMetricsCollection = bool.Parse(value);
                        }
                    }
                    catch
                    {
                    }
                }
                sr.Close();
                reader.Close();
            }
            else
            {
                settings = this.GetDefaultConfigurationSetting(true);
            }
            return settings;
        }

        /// <summary>
        /// Save Metrics setting to Configuration file
        /// </summary>
        /// <param name="setting"></param>
        private void SaveSettingToFile(MetricsConfigSettings setting)
        {
            // Writes only into a file that exists and loads. Otherwise nothing is saved, but the
            // string is still recorded.
            _enableMetricsCollect = setting.EnablePerfMetricsCollection ? "true" : "false";

            XMLWrapper xmlWrapper = new XMLWrapper();

            if (File.Exists(_configFile))
            {
                if (xmlWrapper.LoadXmlFile(_configFile))
                {
                    // Key = MetricsSetting
                    XMLWrapper eNodeR = xmlWrapper.FindChild("MetricsSetting");

                    if (eNodeR != null)
                    {
                        // The attribute is updated only when MetricsSetting is found and
                        // FirstChild2 returns true. The file is saved whenever it loaded, even if
                        // no node changed.
                        if (eNodeR.FirstChild2())
                        {
                            SetChildNodeVaule(eNodeR, _enableMetricsCollect);
                        }
                    }
                    xmlWrapper.GetRoot2();
                    xmlWrapper.SaveXml(_configFile);
                }
            }
         
        }

        /// <summary>
        /// Skips the update when the wrapper is null or the value is empty. SaveSettingToFile
        /// always passes "true" or "false".
        /// </summary>
        private static void SetChildNodeVaule(XMLWrapper xml, string value)
        {
            if (xml != null && !string.IsNullOrEmpty(value))
            {
                xml.UpdateAttribute(MetricsValue, value);
            }
        }


    }
}
