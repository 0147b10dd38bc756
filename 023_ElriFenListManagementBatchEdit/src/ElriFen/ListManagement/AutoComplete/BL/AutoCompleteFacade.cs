/*
 * Answers two questions about one list: which plain text columns it has, and whether autocomplete
 * is on for a given column. The field filter, the stored setting and the license result are each
 * computed on first use and then reused for the life of the instance, so repeated checks on one
 * instance load each of them only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.ListManagement.AutoComplete.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Portal.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.ListManagement.BatchEdit;

namespace ElriFen.ListManagement.AutoComplete.BL
{
    class AutoCompleteFacade
    {
        private SPList list;
        private ListFieldsFilter filter;
        private Setting conf;
        private bool settingInited;

        private bool licenseChecked;
        private bool licenseValid;

        private ListFieldsFilter Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = new ListFieldsFilter(list);
                }
                return filter;
            }
        }

        private Setting Conf
        {
            get
            {
                // settingInited stops a second load when the list has no stored setting and
                // LoadSetting returned null.
                if (!settingInited && conf == null)
                {
                    conf = SettingHelper.LoadSetting(list);
                    settingInited = true;
                }
                return conf;
            }
        }

        private bool LicenseValid
        {
            get
            {
                if (!licenseChecked)
                {
                    licenseValid = ProjectGlobal.LicenseUtility.LicenseValid;
                    licenseChecked = true;
                }
                return licenseValid;
            }
        }

        public AutoCompleteFacade(SPList list)
        {
            this.list = list;
        }

        public Dictionary<string, string> GetTextFields()
        {
            return Filter.GetColumnsByType(SPFieldType.Text);
        }

        public bool ColumnAutoCompleteEnabled(string internalName)
        {
            // All four conditions must hold: the feature is active on the parent web, the license
            // is valid, a setting exists, and it names the column. Because of the && order, the
            // setting is loaded only once the feature and license checks have passed.
            return list.ParentWeb.FeatureActivated(ProjectGlobal.FeatureId) && LicenseValid && Conf != null && Conf.Fields.Contains(internalName);
        }
    }
}
