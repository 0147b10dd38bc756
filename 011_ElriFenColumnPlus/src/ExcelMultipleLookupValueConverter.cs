/*
 * Rewrites multi-value lookup attributes in a GetListItems XML response so that each value keeps
 * only its text parts, joined by semicolons. GetSoapRequest parses the request body for the list
 * GUID and view fields. GetFieldsNeedReslove keeps the view fields whose type FieldTypeNeedResolve
 * lists. Resolve then edits the matching ows_ attributes on each z:row of the captured output and
 * returns the new XML, or null to leave the response as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using Microsoft.SharePoint;

namespace ElriFen.ColumnPlus
{
  internal class ExcelMultipleLookupValueConverter : FieldTypeConverter
  {
    internal GetListItemSOAPRequest soapRequest;

    private List<string> fieldsNeedResolve;

    /// <summary>
    /// the field types whose values need to be resolved
    /// </summary>
    private List<String> fieldTypeNeedResolve;

    /// <summary>
    /// Get the field type need to be resolved from column+
    /// </summary>
    /// <value>The field type need resolve.</value>
    protected List<String> FieldTypeNeedResolve
    {
      // Built once per instance on first read and then cached. It needs SPContext.Current and
      // stays empty unless the web application has the cascaded lookup feature; while empty,
      // GetFieldsNeedReslove returns no fields.
      get
      {
        if (fieldTypeNeedResolve == null)
        {
          fieldTypeNeedResolve = new List<String>();

          // cascaded
          if (SPContext.Current.Site.WebApplication.Features.Contains(ProjectGlobal.CascadedLookupDataAdapterFeatureID))
          {
            fieldTypeNeedResolve.Add(ProjectGlobal.MultipleCascadedLookupFieldType);
          }
        }

        return fieldTypeNeedResolve;
      }
    }

    public ExcelMultipleLookupValueConverter(Stream filter, GetListItemSOAPRequest soapRequest) : base(filter) 
    {
      this.soapRequest = soapRequest;
    }
    
    internal override string Resolve(HttpApplication context)
    {
      if (ContentStream != null && ContentStream.Length > 0)
      {
        // Computed only once output has been captured, since it queries the list through
        // SPContext.
        fieldsNeedResolve = GetFieldsNeedReslove(context);

        if (fieldsNeedResolve != null && fieldsNeedResolve.Count != 0)
        {
          StreamReader reader = new StreamReader(ContentStream);
          StringBuilder strbuilder = new StringBuilder((int)ContentStream.Length);
          reader.BaseStream.Position = 0;
          string xml = reader.ReadToEnd();

          XmlDocument doc = new XmlDocument();
          doc.XmlResolver = null;
          doc.LoadXml(xml);
          XmlNodeList rowList = doc.GetElementsByTagName("z:row");
          // Worked example: in "1;#Alpha;#2;#Beta" the leading "1;#" becomes ";" and "a;#2;#"
          // becomes "a;", because the captured last character is kept. This gives ";Alpha;Beta",
          // and any ";;" collapses to ";".
          Regex lookupValuePattern = new Regex(@"(^(\d+;#))|((?<char>[^;]{1});#\d+;#)|(;;)");

          foreach (XmlElement row in rowList)
          {
            foreach (string fieldName in fieldsNeedResolve)
            {
              string realFieldName = @"ows_" + fieldName;
              string originValue = row.GetAttribute(realFieldName);

              if (!string.IsNullOrEmpty(originValue))
              {
                string newValue = lookupValuePattern.Replace(originValue, @"${char};");
                // Substring(1) drops the leading ";" left by the first alternative, so the example
                // is stored as "Alpha;Beta".
                row.SetAttribute(realFieldName, newValue.Substring(1));
              }
            }
          }
          return doc.OuterXml;
        }
      }

      return null;
    }

    internal virtual List<string> GetFieldsNeedReslove(HttpApplication context)
    {
      List<string> fieldnames = new List<string>();
      SPWeb web = SPContext.Current.Web;
      // The list is taken from the current web by the GUID in soapRequest, so soapRequest must be
      // non-null and the list must exist in that web.
      SPList list = web.Lists[soapRequest.listID];
      SPField field;

      foreach (string fieldName in soapRequest.viewFields)
      {
        // View fields that the list does not have are skipped instead of causing a failure.
        field = ColumnPlusUtility.TryToGetFieldByInternalName(list.Fields, fieldName);
        if (field != null)
        {
          if (FieldTypeNeedResolve.Contains(field.TypeAsString))
          {
            fieldnames.Add(fieldName);
          }
        }
      }

      return fieldnames;
    }

    internal static GetListItemSOAPRequest GetSoapRequest(HttpApplication context)
    {
      GetListItemSOAPRequest soapRequest = null;
      List<string> viewFields = new List<string>();

      StreamReader reader = new StreamReader(context.Request.InputStream);
      reader.BaseStream.Position = 0;
      string xml = reader.ReadToEnd();
      // Rewinding after the read leaves the input stream at its start for the web service that
      // processes the request.
      reader.BaseStream.Position = 0;

      if (!string.IsNullOrEmpty(xml))
      {
        soapRequest = new GetListItemSOAPRequest();
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xml);
        // The body must contain listName and ViewFields elements, and the listName text must parse
        // as a GUID; an empty body returns null instead.
        string listGUIDString = doc.GetElementsByTagName("listName")[0].FirstChild.Value;
        XmlNodeList nodes = doc.GetElementsByTagName("ViewFields")[0].ChildNodes;

        foreach (XmlElement node in nodes)
        {
          string fieldName = node.GetAttribute("Name");
          viewFields.Add(fieldName);
        }

        soapRequest.listID = new Guid(listGUIDString);
        soapRequest.viewFields = viewFields;
      }

      return soapRequest;
    }
  }
}
