/*
 * Designer contract returning a UI string and script file names.
 */
using System.Web;

namespace ElriFen.Workflow.Designer
{
    public interface IAsyncActivityDesigner
    {
        string GetActivityUI();
        string[] ScriptFiles { get; }
    }
}
