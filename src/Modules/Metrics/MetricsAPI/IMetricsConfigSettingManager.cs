/*
 * Contract to read, save, restore or cancel the metrics collection setting.
 */
namespace MetricsAPI
{
    public interface IMetricsConfigSettingManager
    {
        MetricsConfigSettings GetConfigSetting();
        void SaveConfigSetting(MetricsConfigSettings configSettings);
        MetricsConfigSettings RestoreConfigSetting();
        MetricsConfigSettings Cancel();
    }
}
