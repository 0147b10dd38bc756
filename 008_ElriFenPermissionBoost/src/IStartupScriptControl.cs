/*
 * Exposes a control's list of startup script strings, which callers can read or append to.
 */
namespace ElriFen.PermissionBoost
{
    using System.Collections.Generic;

    public interface IStartupScriptControl
    {
        List<string> StartUpScripts { get; }
    }
}
