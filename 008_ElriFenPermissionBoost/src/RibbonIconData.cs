/*
 * Holds the settings for one ribbon icon (its command, size, optional tooltip and UI version) and
 * turns them into a RibbonIcon on request. The selection control keeps a list of these objects and
 * calls CreateIcon on each one during its Load step.
 */
using ElriFen.PermissionBoost;

namespace ElriFen.PermissionBoost
{
    public class RibbonIconData
    {
        #region Variables
        private string command = string.Empty;
        private IconSize iconSize = IconSize.Large;
        private string description = string.Empty;
        /// <summary>
        /// The default is V2010, so the two shorter constructors always produce icons through the
        /// 2010 path.
        /// </summary>
        private UIVersion uiVersion = UIVersion.V2010;
        #endregion

        #region Public Properties
        public string Command
        {
            get { return command; }
            set { command = value; }
        }
        public IconSize IconSize
        {
            get { return iconSize; }
            set { iconSize = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public UIVersion UIVersion
        {
            get { return uiVersion; }
            set { uiVersion = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Description stays empty with this constructor, so the rendered icon gets no title
        /// tooltip.
        /// </summary>
        public RibbonIconData(string command, IconSize iconSize)
        {
            this.command = command;
            this.iconSize = iconSize;
        }

        public RibbonIconData(string command, IconSize iconSize, string description)
        {
            this.command = command;
            this.iconSize = iconSize;
            this.description = description;
        }

        public RibbonIconData(string command, IconSize iconSize, string description, UIVersion uiVersion)
        {
            this.command = command;
            this.iconSize = iconSize;
            this.description = description;
            this.uiVersion = uiVersion;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Dispatches on UIVersion: V2010 goes to BuiltInRibbonIcons.CreateIcon and any other value
        /// goes to Create2007Icon. The selection control skips a null result.
        /// </summary>
        public RibbonIcon CreateIcon()
        {
            RibbonIcon icon = null;
            if (this.uiVersion == UIVersion.V2010)
            {
                icon = BuiltInRibbonIcons.CreateIcon(this);
            }
            else
            {
                icon = BuiltInRibbonIcons.Create2007Icon(this);
            }
            return icon;
        }

        #endregion
    }
}
