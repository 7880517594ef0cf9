// Stand-in for VAIO Care's utilities: the machine's region; any other number is another region.
namespace VAIOCare.Utilities.VCUtilities
{
    public enum VCRegion
    {
        US = 5388
    }
}
