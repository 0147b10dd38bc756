/*
 * Exposes one method that returns resource strings as a key-value dictionary.
 */
using System.Collections.Generic;

namespace ElriFen.CVP.SystemInterface.ResourceModule
{
    /// <summary>
    /// 获取对应页面的资源文件，供js使用
    /// </summary>
    public interface ICVPResourceManager
    {
        Dictionary<string, string> GetResources();
    }
}
