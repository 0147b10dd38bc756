/*
 * Result of a save call, exposed as public fields: success flag, next URL, error details.
 */
namespace ElriFen.CVP.SystemInterface.ColumnPermissionModule
{
    public class SaveColumnPermissionConfResult
    {
        public bool succeed;
        public string nextStepUrl;
        public string erroLocation;
        public string errorMsg;
    }
}
