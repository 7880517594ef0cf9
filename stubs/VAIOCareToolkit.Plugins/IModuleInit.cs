// Stand-in for VAIO Care's toolkit: the interface of a module that the host composes and starts.
namespace VAIOCareToolkit.Plugins
{
    public interface IModuleInit
    {
        void Initialize();
        void ConfigureLocalization();
        bool IsInitialized { get; set; }
        bool IsPublished { get; set; }
    }
}
