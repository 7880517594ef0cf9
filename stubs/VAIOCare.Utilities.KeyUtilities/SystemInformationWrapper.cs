// Stand-in for VAIO Care's utilities: the model and serial number, from the registry values Model and SerialNumber.
using VAIOCare.Utilities.VCUtilities;

namespace VAIOCare.Utilities.KeyUtilities
{
    public class SystemInformationWrapper
    {
        public static readonly SystemInformationWrapper Instance = new SystemInformationWrapper();

        public void GetModelName(ref string model)
        {
            model = VCCommonFunc.GetRegistryValue("Model");
        }

        public static void GetSerialNumber(ref string serialNumber)
        {
            serialNumber = VCCommonFunc.GetRegistryValue("SerialNumber");
        }
    }
}
