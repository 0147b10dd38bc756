/*
 * Builds a JavaScript object literal string for a calendar client from a context id, accessor
 * profiles, an AM12String value and a service URL. GenerateJSON writes each name/value pair
 * through GenerateParameterJSON, which picks the literal form from the value. The Obsolete
 * attribute with its error flag set to true makes any reference to the class a compile error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using ElriFen.Calendar.Model;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Calendar
{
    [Obsolete("no reference, I think it is useless.", true)]
    internal class CalendarContext
    {
        public CalendarContext()
        {
        }

        public string ContextId
        {
            get;
            set;
        }

        public string ServiceUrl
        {
            get;
            set;
        }

        public string AM12String
        {
            get;
            set;
        }

        public List<CalendarAccessorProfileBase> AccessorProfiles
        {
            get;
            set;
        }

        internal string GenerateJSON()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("{");
            GenerateParameterJSON(buffer, "ctxId", ContextId).Append(",");
            // The flag true makes GenerateParameterJSON append the serialized list as raw text
            // instead of quoting it.
            GenerateParameterJSON(buffer, "accessors", JsonSerializer<List<CalendarAccessorProfileBase>>.Serialize(AccessorProfiles), true).Append(",");
            // AM12String must be non-null here, since ToLowerInvariant runs on it before the null
            // check in GenerateParameterJSON.
            GenerateParameterJSON(buffer, "am12String", AM12String.ToLowerInvariant()).Append(",");
            GenerateParameterJSON(buffer, "serviceUrl", ServiceUrl);
            buffer.Append("}");

            return buffer.ToString();
        }

        private StringBuilder GenerateParameterJSON(StringBuilder builder, string name, object value)
        {
            return GenerateParameterJSON(builder, name, value, false);
        }

        /// <summary>
        /// Keys are written unquoted. A null value gives null, the json flag appends ToString raw,
        /// and a bool gives true or false. Any other value is encoded with
        /// EcmaScriptStringLiteralEncode inside single quotes. The builder is returned so calls can
        /// chain.
        /// </summary>
        private StringBuilder GenerateParameterJSON(StringBuilder builder, string name, object value, bool json)
        {
            builder.Append(name).Append(":");

            if (value == null)
            {
                builder.Append("null");
                return builder;
            }

            if (json)
            {
                builder.Append(value.ToString());
                return builder;
            }

            if (value.GetType() == typeof(bool))
            {
                builder.Append((bool)value ? "true" : "false");
                return builder;
            }

            string valueStr = SPHttpUtility.EcmaScriptStringLiteralEncode(value.ToString());
            builder.Append("'").Append(valueStr).Append("'");
            return builder;
        }

        /// <summary>
        /// Writes one object per profile, separated by commas. A null Title becomes an empty name,
        /// and primary is true only when ID is Guid.Empty.
        /// </summary>
        private string GenerateAccessorsJSON()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            for (int i = 0; i < AccessorProfiles.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(",");
                }

                object[] args = new object[] { 
					AccessorProfiles[i].ID, 
					(AccessorProfiles[i].Title == null) ? "" : SPHttpUtility.EcmaScriptStringLiteralEncode(AccessorProfiles[i].Title),
					SPHttpUtility.EcmaScriptStringLiteralEncode(AccessorProfiles[i].Color), 
					(AccessorProfiles[i].ID == Guid.Empty) ? "true" : "false"
				};

                sb.AppendFormat("{{id:'{0}',name:'{1}',color:'{2}',primary:{3}}}", args);
            }
            sb.Append("]");

            return sb.ToString();
        }
    }
}
