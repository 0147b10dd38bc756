/*
 * Thin wrapper over a ConditionAutoConfig that exposes only loading, syntax checking, and the
 * basic and advanced parser and picker data source collections.
 * IConditionManager.LoadConditionAutoConfig returns it. Every member forwards straight to the
 * wrapped object, so all state lives there.
 */
using ElriFen.ColumnViewPermission.Condition;
using ElriFen.Core.Calculator.NodeParsers;
using ElriFen.SharePoint.ConditionParser;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.CVP.SystemInterface.ConditionModule
{
    public class ConditionConfig
    {
        /// <summary>
        /// Kept private so callers cannot reach the wrapped object directly; a null argument is
        /// stored as is and throws on first use.
        /// </summary>
        private ConditionAutoConfig AutoConfig { get; set; }
        public ConditionConfig(ConditionAutoConfig autoConfig)
        {
            AutoConfig = autoConfig;
        }
        public void Load()
        {
            AutoConfig.Load();
        }

        public SyntaxError ConditionSyntaxCheck(SyntaxCheckEventArg e)
        {
            return AutoConfig.ConditionSyntaxCheck(e);
        }

        public NodeParserCollection BasicConditionParsers
        {
            get { return AutoConfig.BasicConditionParsers; }
        }
        public NodeParserCollection AdvancedConditionParsers
        {
            get { return AutoConfig.AdvancedConditionParsers; }
        }
        public PickerItemGroupCollection BasicConditionDataSource
        {
            get { return AutoConfig.BasicConditionDataSource; }
        }
        public PickerItemGroupCollection AdvancedConditionDataSource
        {
            get { return AutoConfig.AdvancedConditionDataSource; }
        }
    }
}
