/*
 * Carries the per-page calendar state: an ID, the service URL and the list of source profiles, and
 * adjusts those profiles before use. MixinBasicSetting takes the site's BasicSettingProfile and
 * SetAccessorEventPermission takes the current web. The latter needs AccessorProfiles to be
 * non-null, while the former returns early on null.
 */
using Microsoft.SharePoint;
using System.Collections.Generic;
using System.Web;

namespace ElriFen.Calendar.Model
{
    class CalendarContext
    {
        public string ID { get; set; }

        public string ServiceUrl { get; set; }

        public List<CalendarAccessorProfileBase> AccessorProfiles { get; set; }
        internal void MixinBasicSetting(BasicSettingProfile profile)
        {
            if (AccessorProfiles == null)
            {
                return;
            }
            for(int i=0;i<AccessorProfiles.Count;i++)
            {
                CalendarAccessorProfileBase profileBase = AccessorProfiles[i];
                // Only profiles that ask for default colors while the site setting supplies
                // explicit ones change. Such a profile is cloned, and the copy, now holding the
                // site colors with ByDefaultColor cleared, replaces the list entry, so the
                // original object stays unmodified.
                if(profileBase.ByDefaultColor && !profile.ColorByDefault)
                {
                    var color = profileBase.MixinBasicSettingColor(profile);
                    if(color!=null)
                    {
                        var copyProfile = profileBase.Clone();
                        copyProfile.Color = color.BackgroundColor;
                        copyProfile.TextColor = color.FrontColor;
                        copyProfile.BorderColor = color.BorderColor;
                        copyProfile.ByDefaultColor = false;
                        AccessorProfiles[i] = copyProfile;
                    }
                } 
            }
        }
        internal void SetAccessorEventPermission(SPWeb web)
        {
            AccessorProfiles.ForEach(profile=> {
                profile.ClientCanEdit= profile.CanUserEditEvent(web);
                profile.ClientCanDelete = profile.CanUserDeleteEvent(web);
            });
            
        }
    }
}
