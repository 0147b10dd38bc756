using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.ColumnViewPermission.Condition;
using ElriFen.Core.Calculator;
using ElriFen.CVP.SystemInterface.ConditionModule;
using ElriFen.SharePoint.Calculator.Type;
using ElriFen.SharePoint.ConditionParser.Parsers;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.CVP.BLL.ConditionModule
{
    /// <summary>
    /// The conditions of permission parts: what their editors offer and accept for a list (and an external list),
    /// with the configuration the column permission engine (001) computes them with.
    /// </summary>
    public class ConditionManager : IConditionManager
    {
        private AnalizerConfiguration conditionConfiguration;
        private AnalizerConfiguration viewPermissionConditionConfiguration;

        public ConditionConfig LoadConditionAutoConfig(Guid siteId, Guid webId, Guid listId, Guid extWebId, Guid extListId, bool needCurrent)
        {
            return new ConditionConfig(new ConditionAutoConfig(siteId, webId, listId, extWebId, extListId, needCurrent, ConditionConfiguration));
        }

        /// <summary>The engine's: every function, [Me] and the SharePoint constants as keywords.</summary>
        public AnalizerConfiguration ConditionConfiguration
        {
            get
            {
                if (conditionConfiguration == null)
                {
                    conditionConfiguration = CreateConfiguration(SPConstantParser.GetDefaultNodeNames());
                }
                return conditionConfiguration;
            }
        }

        /// <summary>The same without the constants a view permission condition may not use.</summary>
        public AnalizerConfiguration ViewPermissionConditionConfiguration
        {
            get
            {
                if (viewPermissionConditionConfiguration == null)
                {
                    viewPermissionConditionConfiguration = CreateConfiguration(SPConstantParser.GetDefaultNodeNames().Where(name => !ViewPermissionExcludeConstans.Contains(name)));
                }
                return viewPermissionConditionConfiguration;
            }
        }

        /// <summary>
        /// [Now] and [Today]: which views a user sees is decided for the user, not for the moment of the request.
        /// </summary>
        public List<string> ViewPermissionExcludeConstans
        {
            get { return new List<string> { NowNode.NodeName, TodayNode.NodeName }; }
        }

        private static AnalizerConfiguration CreateConfiguration(IEnumerable<string> constants)
        {
            AnalizerConfiguration configuration = ConfigurationManager.CreateDefaultConfiguration();
            configuration.RegistKeyWords(new[] { MeNode.NodeName });
            configuration.RegistKeyWords(constants.ToArray());
            TypeUser.RegistRelatedFunction(configuration);
            return configuration;
        }
    }
}
