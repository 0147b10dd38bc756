using System;
using System.Collections.Generic;
using System.Web.UI;
using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Define the view permission setting serializable class.
    /// </summary>
    public class ViewPermissionSetting
    {
        private List<ViewPermissionSettingUnit> viewPermissionUnits = new List<ViewPermissionSettingUnit>();

        private DefaultViewPermissionType defaultViewPermissionType;

        /// <summary>
        /// Gets or sets the view permission units.
        /// </summary>
        /// <value>The view permission units.</value>
        public List<ViewPermissionSettingUnit> ViewPermissionUnits
        {
            get { return viewPermissionUnits; }
            set { viewPermissionUnits = value; }
        }

        /// <summary>
        /// Gets or sets the default view permission setting.
        /// </summary>
        /// <value>The default view permission setting.</value>
        public DefaultViewPermissionType DefaultViewPermissionType
        {
            get { return defaultViewPermissionType; }
            set { defaultViewPermissionType = value; }
        }

        /// <summary>
        /// check contain view
        /// </summary>
        /// <param name="viewName"></param>
        /// <returns></returns>
        internal bool IsContainView(string viewName)
        {
            bool isContainView = false;

            foreach (ViewPermissionSettingUnit viewPermissionSettingUnit in ViewPermissionUnits)
            {
                if (viewPermissionSettingUnit.ViewName.Equals(viewName))
                {
                    isContainView = true;
                    break;
                }
            }

            return isContainView;
        }

        /// <summary>
        /// Views the can be displayed.
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="defaultViewPermissionType">Default type of the view permission.</param>
        /// <returns>Is can be displayed</returns>
        internal bool ViewCanBeDisplayed(string viewName, DefaultViewPermissionType defaultViewPermissionType)
        {
            // A view with no unit follows the default, which is visible only for
            // DefaultViewPermissionType.Visible. Read and ReadAndWrite both count as displayable.
            bool canBeDisplayed = defaultViewPermissionType == DefaultViewPermissionType.Visible;

            foreach (ViewPermissionSettingUnit viewPermissionSettingUnit in this.ViewPermissionUnits)
            {
                if (viewPermissionSettingUnit.ViewName.Equals(viewName))
                {
                    canBeDisplayed = viewPermissionSettingUnit.PermissionLevel != PermissionLevel.Invisible;
                    break;
                }
            }

            return canBeDisplayed;
        }

        /// <summary>
        /// Determines whether [is edit in data sheet view] [the specified view name].
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <returns>
        /// 	<c>true</c> if [is edit in data sheet view] [the specified view name]; otherwise, <c>false</c>.
        /// </returns>
        internal bool CanBeEditInDataSheetView(string viewName)
        {
            // A view with no unit allows datasheet editing no matter what the default type is.
            bool canBeEditInDataSheetView = true;
            foreach (ViewPermissionSettingUnit viewPermissionSettingUnit in this.ViewPermissionUnits)
            {
                if (viewPermissionSettingUnit.ViewName.Equals(viewName))
                {
                    canBeEditInDataSheetView = !viewPermissionSettingUnit.DisableEditInDataSheetMenu;
                    break;
                }
            }

            return canBeEditInDataSheetView;
        }

		/// <summary>
		/// Check if view can be edited.
		/// </summary>
		/// <param name="viewName">Name of the view.</param>
		/// <param name="defaultViewPermissionType">Default view permission type.</param>
		internal bool ViewCanBeEdited(string viewName, DefaultViewPermissionType defaultViewPermissionType)
		{
			// A view with no unit follows the default. A view with a unit is editable only at
			// ReadAndWrite.
			bool canBeEdited = defaultViewPermissionType == DefaultViewPermissionType.Visible;

			foreach (ViewPermissionSettingUnit viewPermissionSettingUnit in this.ViewPermissionUnits)
			{
				if (viewPermissionSettingUnit.ViewName.Equals(viewName))
				{
					canBeEdited = viewPermissionSettingUnit.PermissionLevel == PermissionLevel.ReadAndWrite;
					break;
				}
			}

			return canBeEdited;
		}

        /// <summary>
        /// Determines whether the specified control is hidden control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="viewName">Name of the view.</param>
        /// <returns></returns>
        internal bool IsHiddenControl(Control control, string viewName)
        {
            bool isHiddenControl = false;

            // IsContainView and the loop below both match by ViewName; a view that is not found is
            // never hidden.
            if (this.IsContainView(viewName))
            {
                foreach (ViewPermissionSettingUnit viewPermissionSettingUnit in this.ViewPermissionUnits)
                {
                    if (viewPermissionSettingUnit.ViewName.Equals(viewName))
                    {
                        isHiddenControl = viewPermissionSettingUnit.IsHiddenControl(control);
                        break;
                    }
                }
            }
            else
            {
                isHiddenControl = false;
            }
            // The first unit with a matching name wins in all of these lookups; later duplicates
            // are ignored.
            return isHiddenControl;
        }

        internal static string GetViewPermissionTypeTitle(DefaultViewPermissionType viewPermissionType)
        {
            string title = string.Empty;

            // Any other enum value leaves the title as an empty string.
            switch (viewPermissionType)
            {
                case DefaultViewPermissionType.Visible:
                    title = ViewPermissionSettingRes.ViewPermissionType_Remove;
                    break;

                case DefaultViewPermissionType.Invisible:
                    title = ViewPermissionSettingRes.ViewPermissionType_Assignment;
                    break;

            }

            return title;
        }

    }

    /// <summary>
    /// Define the view permission unit serializable class
    /// </summary>
    public class ViewPermissionSettingUnit
    {

        private Guid viewID = Guid.Empty;

        private string viewName = string.Empty;

        /// <summary>
        /// New units default to Read, so a unit saved without an access drop-down stays Read.
        /// </summary>
        private PermissionLevel permissionLevel = PermissionLevel.Read;

        private HideActionSetting hideActionSetting = new HideActionSetting();

        private bool disableEditInDataSheetMenu;

		public Guid ViewID
		{
			get { return viewID; }
			set { viewID = value; }
		}
		
		public string ViewName
		{
			get { return viewName; }
			set { viewName = value; }
		}
		
		public PermissionLevel PermissionLevel
		{
			get { return permissionLevel; }
			set { permissionLevel = value; }
		}
		
		public HideActionSetting HideActionSetting
		{
			get { return hideActionSetting; }
			set { hideActionSetting = value; }
		}
        /// <summary>
        /// to perform "see edit in datasheet view" in view
        /// </summary>
        public bool DisableEditInDataSheetMenu
        {
            get { return disableEditInDataSheetMenu; }
            set { disableEditInDataSheetMenu = value; }
        }

        /// <summary>
        /// Determines whether the specified control is hidden control.
        /// </summary>
        /// <param name="control"> The check control.</param>
        /// <returns></returns>
        internal bool IsHiddenControl(Control control)
        {
            bool isHiddenControl = false;
            // The datasheet menu item is hidden by this flag alone. Otherwise the decision goes to
            // HideActionSetting.
            if (HideActionSetting.IsEditInDataSheetMenuItem(control) && this.DisableEditInDataSheetMenu)
            {
                isHiddenControl = true;
            }
            else
            {
                isHiddenControl = this.HideActionSetting.IsHiddenControl(control);
            }

            return isHiddenControl;
        }

        /// <summary>
        /// Gets the SPView object from SPList.
        /// It supports get SPView object by view guid or view name
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        internal SPView GetView(SPList list)
        {
            SPView spView = null;
            try
            {
                // The lookup is by ID first, then by name. Each lookup can throw when nothing
                // matches, and null is returned when both fail.
                spView = list.Views[ViewID];
            }
            catch (Exception)
            {
            }

            if (spView == null)
            {
                try
                {
                    spView = list.Views[ViewName];
                }
                catch (Exception)
                {
                }
            }
            
            return spView;
        }
    }
}
