/*
 * Declares a single check that reports, as a boolean, whether CVP4 exists.
 */
namespace ElriFen.CVP.SystemInterface.CVPProductModule
{
    public interface ICVPProductManager
    {
        bool DoesCVP4Exist();
    }
}
