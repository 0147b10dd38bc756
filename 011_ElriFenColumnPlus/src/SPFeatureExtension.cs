using System;
using Microsoft.SharePoint;

namespace ElriFen.ColumnPlus
{
  /// <summary>
  /// Scans a feature collection in order and returns true as soon as a feature's DefinitionId
  /// equals the given GUID; an empty collection returns false.
  /// </summary>
  public static class SPFeatureExtension
  {
    public static bool Contains(this SPFeatureCollection collection, Guid featureID)
    {
      foreach (SPFeature feature in collection)
      {
        if (feature.DefinitionId == featureID)
        {
          return true;
        }
      }

      return false;
    }
  }
}
