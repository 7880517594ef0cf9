// Stand-in for VAIO Care's toolkit: the functions that need the agent's privileges.
namespace VAIOCareToolkit.HighPrivilegeCommonFunc
{
    public interface IHighPrivilegeCommonFunc
    {
        void SetRegistryValue(string name, string value);
    }
}
