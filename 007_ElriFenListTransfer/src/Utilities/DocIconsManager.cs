/*
 * Maps file extensions to icon image paths read once from an XML file under the layouts folder. It
 * also exposes that map as JSON and gives the URL of an upload handler. The single instance is
 * built on first access with double-checked locking. Its constructor resolves the file path
 * through HttpContext.Current, so the first access must happen during a web request. After
 * loading, the map is only read, except that IconsToJson briefly adds two extra keys while
 * serializing.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Web.Script.Serialization;

using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.Utilities
{
	internal class DocIconsManager
	{
		internal static string DocIconsConfig = string.Format("/_layouts/15/{0}/DocIcons.xml" , ProjectGlobal.ProjectName);

		internal static string DocIconsPath = "/_layouts/15/images/";

		private static DocIconsManager _instance;

		private static object _synObj = new object();

		private Dictionary<string, string> docIconsMappings;

		private string defaultIcons;

		private string jsonIcons;

		public static DocIconsManager Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_synObj)
					{
						if (_instance == null)
						{
							_instance = new DocIconsManager();
						}
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// Entries missing Key or Value are skipped, and a repeated key keeps its first value. Keys
		/// are stored as written, while GetDocIcon lowercases its input, so lookups only reach keys
		/// written in lower case.
		/// </summary>
		DocIconsManager()
		{
			if (docIconsMappings == null)
			{
				docIconsMappings = new Dictionary<string, string>();
			}

			string configFullPath = HttpContext.Current.Server.MapPath(DocIconsConfig);

			XmlDocument xDoc = new XmlDocument();
			xDoc.XmlResolver = null;
			xDoc.Load(configFullPath);

			XmlNodeList xListMapping = xDoc.SelectNodes("DocIcons/ByExtension/Mapping");
			if (xListMapping != null)
			{
				foreach (XmlElement xmlNode in xListMapping)
				{
					string key = xmlNode.GetAttribute("Key");
					string value = xmlNode.GetAttribute("Value");
					if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
					{
						if (!this.docIconsMappings.ContainsKey(key))
						{
							this.docIconsMappings.Add(key, value);
						}
					}
				}
			}

			XmlElement defaultNode = xDoc.SelectSingleNode("DocIcons/Default/Mapping") as XmlElement;
			if (defaultNode != null)
			{
				defaultIcons = defaultNode.GetAttribute("Value");
			}
		}

		/// <summary>
		/// A null or unmapped extension falls back to the default mapping, e.g. "DOCX" is looked up
		/// as "docx". If the XML had no default mapping, an unmapped extension yields just the
		/// image folder path.
		/// </summary>
		public string GetDocIcon(string docExtension)
		{
			if (docExtension != null)
			{
				docExtension = docExtension.ToLower();
			}
			
			string iconPath = defaultIcons;

			if (docExtension != null && docIconsMappings.ContainsKey(docExtension))
			{
				iconPath = docIconsMappings[docExtension];
			}

			return DocIconsPath + iconPath;
		}

		/// <summary>
		/// Serializes the map once and caches the string. The two extra entries put the default
		/// icon and the image folder into the same JSON object. They are removed afterwards so
		/// GetDocIcon cannot match them as extensions.
		/// </summary>
		public string IconsToJson
		{
			get
			{
				if (string.IsNullOrEmpty(jsonIcons))
				{					
					if (!docIconsMappings.ContainsKey("defaultIcons"))
					{
						docIconsMappings.Add("defaultIcons", defaultIcons);
					}

					if (!docIconsMappings.ContainsKey("docIconsPath"))
					{
						docIconsMappings.Add("docIconsPath", DocIconsPath);
					}
					
					var jsSerializer = new JavaScriptSerializer();
					jsonIcons = jsSerializer.Serialize(docIconsMappings);

					//remove default icon object
					docIconsMappings.Remove("defaultIcons");

					//remove doc icon path object
					docIconsMappings.Remove("docIconsPath");
				}

				return jsonIcons;
			}
		}

		public static string HttpHandlerUrl
		{
			get
			{
				// Built from the current context web, so the URL points at the handler under the
				// web serving this request.
				SPWeb site = SPContext.Current.Web;

				return string.Format(@"{0}/_layouts/{1}/{2}", site.Url, ProjectGlobal.ProjectName, "HttpUploadHandler.ashx");
			}
		}
	}
}
