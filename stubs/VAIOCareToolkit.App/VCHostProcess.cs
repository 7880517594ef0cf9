// Stand-in for VAIO Care's toolkit: the process a module runs in.
namespace VAIOCareToolkit.App
{
    public enum VCHostProcess
    {
        UI,
        UMS
    }
}
