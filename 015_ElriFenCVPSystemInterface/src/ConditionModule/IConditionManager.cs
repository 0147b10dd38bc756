using System;
using System.Collections.Generic;
using ElriFen.Core.Calculator;

namespace ElriFen.CVP.SystemInterface.ConditionModule
{
    public interface IConditionManager
    {
        /// <summary>
        /// Load condition configuration
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="webId"></param>
        /// <param name="listId"></param>
        /// <param name="extWebId"></param>
        /// <param name="extListId"></param>
        /// <param name="needCurrent"></param>
        ConditionConfig LoadConditionAutoConfig(Guid siteId, Guid webId, Guid listId, Guid extWebId, Guid extListId, bool needCurrent);
        /// <summary>
        /// The two configurations are separate, so column and view conditions can differ in allowed
        /// syntax.
        /// </summary>
        AnalizerConfiguration ConditionConfiguration { get; }
        AnalizerConfiguration ViewPermissionConditionConfiguration { get; }
        /// <summary>
        /// Constant names excluded from view permission conditions.
        /// </summary>
        List<String> ViewPermissionExcludeConstans { get; }
    }
}
