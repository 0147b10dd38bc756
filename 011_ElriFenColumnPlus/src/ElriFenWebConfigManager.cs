using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

namespace ElriFen.ColumnPlus
{
  /// <summary>
  /// This is a general utility class for web.config updating
  /// </summary>
  public class ElriFenWebConfigManager
  {
    /// <summary>
    /// Add modifications into web.config
    /// </summary>
    /// <param name="webApp">web application</param>
    /// <param name="modifications">modifications</param>
    public static void AddWebConfigModifications(SPWebApplication webApp, IEnumerable<SPWebConfigModification> modifications)
    {
      // Entries whose Path and Value already exist are skipped, so running this again adds no
      // duplicates.
      foreach (var modification in modifications)
      {
        //double guarantee,prevent exception if web config has been updated
        if (!IsModificationExsit(webApp.WebConfigModifications, modification))
        {
          webApp.WebConfigModifications.Add(modification);
        }
      }

      // Changes are saved and then pushed to the servers together in a single update.
      UpdateWebConfiguration(webApp);
    }

    /// <summary>
    /// Removes the web config modifications by owner.
    /// </summary>
    /// <param name="webApp">The web app.</param>
    /// <param name="owner">The owner.</param>
    public static void RemoveWebConfigModificationsByOwner(SPWebApplication webApp, string owner)
    {
      //Find all modifications which belongs to target owner
      var collection = webApp.WebConfigModifications;
      // Matches are collected first, because removing items while walking the collection would
      // shift the indexes.
      var list = new System.Collections.ObjectModel.Collection<SPWebConfigModification>();

      for (int count = collection.Count, i = 0; i < count; i++)
      {
        var modification = collection[i];
        if (modification.Owner == owner)
        {
          list.Add(modification);
        }
      }

      //If the collection contains at least one modification from targeted owner, then we update the web.config
      if (list.Count > 0)
      {
        foreach (var item in list)
        {
          webApp.WebConfigModifications.Remove(item);
        }

        UpdateWebConfiguration(webApp);
      }
    }

    /// <summary>
    /// Checks whether the modification exists.
    /// </summary>
    /// <param name="collection">The collection.</param>
    /// <param name="target">The target.</param>
    /// <returns></returns>
    static bool IsModificationExsit(ICollection<SPWebConfigModification> collection, SPWebConfigModification target)
    {
      var exsit = false;
      foreach (var modification in collection)
      {
        // Two entries count as the same when both Path and Value match; Name and Owner are
        // ignored.
        if (modification.Path == target.Path && modification.Value == target.Value)
        {
          exsit = true;
          break;
        }
      }

      return exsit;
    }

    /// <summary>
    /// Updates the web configuration.
    /// </summary>
    /// <param name="webApp">The web app.</param>
    static void UpdateWebConfiguration(SPWebApplication webApp)
    {
      // Saves the web application, then the web service, and only then applies the modifications.
      webApp.Update();
      webApp.WebService.Update();
      webApp.WebService.ApplyWebConfigModifications();
    }
  }
}
