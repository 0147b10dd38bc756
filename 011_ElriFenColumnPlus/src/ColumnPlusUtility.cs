/*
 * Classifies a client by looking for fixed version markers in its User-Agent string, and finds a
 * list field by internal name. Each single-marker check returns false for a null agent, so the
 * combined checks are null-safe as well. Matching is a case-sensitive Contains, so a marker
 * anywhere in the agent string is enough.
 */
using System;
using Microsoft.SharePoint;

namespace ElriFen.ColumnPlus
{
  internal class ColumnPlusUtility
	{
    internal static bool IsUserAgentExcel(string userAgent)
    {
      // IsAccessWebDatasheet is part of this check, so CheckNeedHandle treats those datasheet
      // agents like the spreadsheet agents for GetListItems.
      return ColumnPlusUtility.IsUserAgentExcel2010(userAgent) || ColumnPlusUtility.IsUserAgentExcel2007(userAgent) || ColumnPlusUtility.IsUserAgentExcel2003(userAgent) || ColumnPlusUtility.IsAccessWebDatasheet(userAgent);
    }

    internal static bool IsUserAgentExcel2010(string userAgent)
    {
      if (userAgent == null)
      {
        return false;
      }
      return userAgent.Contains("Excel 14");
    }

    internal static bool IsUserAgentExcel2007(string userAgent)
    {
      if (userAgent == null)
      {
        return false;
      }
      return userAgent.Contains("Excel 12");
    }

    internal static bool IsUserAgentExcel2003(string userAgent)
    {
      if (userAgent == null)
      {
        return false;
      }
      return userAgent.Contains("Excel 11");
    }

    internal static bool IsAccessWebDatasheet(string userAgent)
    {
      if (userAgent == null)
      {
        return false;
      }
      // Either marker is enough; for example, an agent containing "Access Web Datasheet 12"
      // returns true.
      return userAgent.Contains("Access Web Datasheet 14") || userAgent.Contains("Access Web Datasheet 12");
    }

    internal static bool IsUserAgentOutlook(string userAgent)
    {
      return ColumnPlusUtility.IsUserAgentOutlook2010(userAgent) || ColumnPlusUtility.IsUserAgentOutlook2007(userAgent);
    }

    internal static bool IsUserAgentOutlook2010(string userAgent)
    {
      if (userAgent == null)
      {
        return false;
      }
      return userAgent.Contains("Outlook 2010");
    }

    internal static bool IsUserAgentOutlook2007(string userAgent)
    {
      if (userAgent == null)
      {
        return false;
      }
      return userAgent.Contains("Outlook 12");
    }

    internal static bool IsUserAgentAccess(string userAgent)
    {
      return ColumnPlusUtility.IsUserAgentAccess2010(userAgent) || ColumnPlusUtility.IsUserAgentAccess2007(userAgent);
    }

    internal static bool IsUserAgentAccess2010(string userAgent)
    {
      if (userAgent == null)
      {
        return false;
      }
      return userAgent.Contains("Access 14");
    }

    internal static bool IsUserAgentAccess2007(string userAgent)
    {
      if (userAgent == null)
      {
        return false;
      }
      return userAgent.Contains("Access 12");
    }

    internal static SPField TryToGetFieldByInternalName(SPFieldCollection fields, string internalName)
    {
      SPField result = null;
      // A null collection or a null or empty name returns null without scanning.
      if (fields != null && !string.IsNullOrEmpty(internalName))
      {
        for (int i = 0; i < fields.Count; i++)
        {
          // A field whose retrieval or InternalName read throws is skipped, and the scan goes on
          // with the next index.
          try
          {
            SPField sPField = fields[i];
            // The comparison ignores case, so "Title" matches "TITLE", and the first match by
            // index wins.
            if (sPField.InternalName.Equals(internalName, StringComparison.OrdinalIgnoreCase))
            {
              result = sPField;
              break;
            }
          }
          catch
          {
          }
        }
      }
      return result;
    }
	}
}
