/*
 * Settings content that callers set up through one Init call.
 */
using Microsoft.SharePoint.WebControls;

namespace ElriFen.ListManagement.Core.UI
{
    public interface ISettingContent
    {

        void Init();
    }
}
