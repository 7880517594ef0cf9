// Stand-in for VAIO Care's toolkit: the application core that the host process sets up.
namespace VAIOCareToolkit.App
{
    public static class AppCore
    {
        public static readonly WcfHostRegistry WcfHosts = new WcfHostRegistry();

        public static VCHostProcess HostProcess { get; set; }

        public static ApplicationService ApplicationService { get; set; }
    }
}
