/*
 * Holds a transfer target's select format, URL and version, and converts them to and from a
 * comma-separated key=value string. The string constructor parses what Serlalize writes, using the
 * same three keys. Unknown keys and malformed pairs are skipped, and any field not found keeps its
 * default.
 */
using System;
using System.Text;

namespace ElriFen.ListTransfer.Data
{
    internal class DefaultTarget
    {
        private const string TARGET_SELECT_FORMAT = "TargetSelectFormat";
        private const string TARGET_URL = "TargetUrl";
        private static readonly string CurrentVersion = "1.0";

        public DefaultTarget()
        {
            this.targetSelectFormat = TargetSelectType.Dropdown;
            this.version = CurrentVersion;
        }

        /// <summary>
        /// Parsing starts from the dropdown default, so a missing or unreadable format key still
        /// leaves a valid value; an absent URL stays null.
        /// </summary>
        public DefaultTarget(string encode)
        {
            this.targetSelectFormat = TargetSelectType.Dropdown;
            if (!String.IsNullOrEmpty(encode))
            {
                string[] keyValues = encode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string keyValue in keyValues)
                {
                    // Empty parts are dropped, so a pair like TargetUrl= or one whose value itself
                    // contains = does not split into exactly two parts and is ignored.
                    string[] keyValueArray = keyValue.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (keyValueArray.Length == 2)
                    {
                        if (TARGET_SELECT_FORMAT.Equals(keyValueArray[0]))
                        {
                            try
                            {
                                // A non-numeric value makes Convert throw and falls back to
                                // dropdown; a numeric value outside the enum is cast without error
                                // and kept.
                                this.TargetSelectFormat = (TargetSelectType)(Convert.ToInt32(keyValueArray[1]));
                            }
                            catch
                            {
                                this.targetSelectFormat = TargetSelectType.Dropdown;
                            }
                        }
                        else if (TARGET_URL.Equals(keyValueArray[0]))
                        {
                            this.TargetUrl = keyValueArray[1];
                        }
                        else if ("Version".Equals(keyValueArray[0]))
                        {
                            this.Version = keyValueArray[1];
                        }
                    }
                }
            }
        }

        private TargetSelectType targetSelectFormat;

        public TargetSelectType TargetSelectFormat
        {
            get
            {
                return targetSelectFormat;
            }
            set
            {
                this.targetSelectFormat = value;
            }
        }

        private string targetUrl;

        public string TargetUrl
        {
            get { return targetUrl; }
            set { targetUrl = value; }
        }

        private string version;

        public string Version
        {
            get
            {
                // An empty or missing version, as after parsing a string with no Version key, is
                // replaced with the current version on first read and stored.
                if (String.IsNullOrEmpty(this.version))
                {
                    this.version = CurrentVersion;
                }
                return version;
            }
            set { version = value; }
        }

        /// <summary>
        /// Writes TargetSelectFormat=n,TargetUrl=u,Version=v with the format as its integer. A null
        /// URL is written as TargetUrl=, which the parsing constructor skips, so it reads back as
        /// null.
        /// </summary>
        public string Serlalize()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("{0}={1},", TARGET_SELECT_FORMAT, (int)this.TargetSelectFormat);
            stringBuilder.AppendFormat("{0}={1},", TARGET_URL, this.TargetUrl);
            stringBuilder.AppendFormat("{0}={1}", "Version", this.Version);
            return stringBuilder.ToString();
        }
    }
}
