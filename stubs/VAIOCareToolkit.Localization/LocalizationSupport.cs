// Stand-in for VAIO Care's toolkit: the shipped files lie in the program's own folder.
using System;
using System.ComponentModel.Composition;

namespace VAIOCareToolkit.Localization
{
    [Export(typeof(ILocalizationSupport))]
    public class LocalizationSupport : ILocalizationSupport
    {
        public string GetLangPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
