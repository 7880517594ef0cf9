// Stand-in for VAIO Care's toolkit: the folder of the files shipped for the current language.
namespace VAIOCareToolkit.Localization
{
    public interface ILocalizationSupport
    {
        string GetLangPath();
    }
}
