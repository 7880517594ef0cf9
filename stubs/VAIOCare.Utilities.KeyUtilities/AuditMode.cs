// Stand-in for VAIO Care's utilities: the machine is in audit mode while the registry value AuditMode is "1".
using VAIOCare.Utilities.VCUtilities;

namespace VAIOCare.Utilities.KeyUtilities
{
    public static class AuditMode
    {
        public static bool InAudit()
        {
            return VCCommonFunc.GetRegistryValue("AuditMode") == "1";
        }
    }
}
