/*
 * Tracks a per-product trial of OverDueDay days in a web's property bag. SaveTrialDate records the
 * start once under TrialKey. TrialOverDue and TrialAllowDays measure whole days from that start to
 * now. GetTrialDate falls back to now when the value is missing or cannot be parsed, and removes a
 * value it cannot parse.
 */
using System;
using System.Globalization;
using Microsoft.SharePoint;

namespace ElriFen.SharePoint
{
    public class TrialUtility
    {
        private static readonly string TrialDate = "_Trial_Date";
        private static readonly int OverDueDay = 30;

        #region Property

        private string productKey;
        private string TrialKey
        {
            get
            {
                // The product key is used as a prefix, so product key "X" stores its date under
                // "X_Trial_Date".
                return String.Format("{0}{1}", productKey, TrialDate);
            }
        }

        #endregion

        public TrialUtility(string productKey)
        {
            this.productKey = productKey;
        }

        public bool TrialOverDue(SPWeb web)
        {
            DateTime trialDate = GetTrialDate(web);
            TimeSpan span = DateTime.Now - trialDate;
            // Zero to 30 whole days inclusive counts as within the trial. After 31 days, or when
            // the stored date lies in the future (negative days), the trial is overdue.
            if (span.Days >= 0 && span.Days <= OverDueDay)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public int TrialAllowDays(SPWeb web)
        {
            DateTime trialDate = GetTrialDate(web);
            TimeSpan span = DateTime.Now - trialDate;
            int currentDay = span.Days;
            // A future start is clamped to day 0, which gives the full 30 days. The result goes
            // negative after the trial ends: 40 days gives -10.
            if (currentDay < 0) { currentDay = 0; }
            return OverDueDay - currentDay;
        }

        public void SaveTrialDate(SPWeb web)
        {
            // Only the first call writes, so later calls never move the start. The invariant
            // format matches the first parse attempt in GetTrialDate.
            if (!web.Properties.ContainsKey(TrialKey))
            {
                string now = DateTime.Now.ToString(DateTimeFormatInfo.InvariantInfo);
                WebUtility.SaveWebProperty(web, TrialKey, now);
            }
        }

        private DateTime GetTrialDate(SPWeb web)
        {
            DateTime trialDate = DateTime.Now;

            if (web.Properties.ContainsKey(TrialKey))
            {
                string propValue = web.Properties[TrialKey];
                try
                {
                    trialDate = Convert.ToDateTime(propValue, DateTimeFormatInfo.InvariantInfo);
                }
                catch
                {
                    // The second attempt parses with the current culture. If that also fails, the
                    // property is removed and now is returned, so the next SaveTrialDate stores a
                    // new start.
                    try
                    {
                        trialDate = Convert.ToDateTime(propValue);
                    }
                    catch
                    {
                        WebUtility.RemoveWebProperty(web, TrialKey);
                    }
                }
            }

            return trialDate;
        }
    }
}
