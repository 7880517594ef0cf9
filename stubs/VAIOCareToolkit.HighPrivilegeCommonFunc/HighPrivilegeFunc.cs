// Stand-in for VAIO Care's toolkit: writes into the key that VCCommonFunc reads.
using System.ComponentModel.Composition;
using VAIOCare.Utilities.VCUtilities;

namespace VAIOCareToolkit.HighPrivilegeCommonFunc
{
    [Export(typeof(IHighPrivilegeCommonFunc))]
    public class HighPrivilegeFunc : IHighPrivilegeCommonFunc
    {
        public void SetRegistryValue(string name, string value)
        {
            VCCommonFunc.SetRegistryValue(name, value);
        }
    }
}
