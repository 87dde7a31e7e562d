/*
 * Exposes file and file-version explorer objects to the vertical property grid. Register puts one
 * shared instance into the service container under both object types, and GetBoundObject wraps
 * either kind in a FileVerticalGridBoundObject. The other members work on those wrappers: grouping
 * a multi-selection by category, deciding whether editing is allowed, turning the selection into
 * files for the edit command, and loading property values in batches through
 * VerticalGridLoadingUtilities.
 */
using System;
using System.Collections.Generic;
using Connectivity.Explorer.Framework;
using Connectivity.Common;
using Connectivity.Request.Foundation;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Explorer.Foundation;
using File = Connectivity.Services.Document.File;
using Connectivity.Application.VaultBase;
using Connectivity.Request.Runtime;

namespace Connectivity.Explorer.Document
{
  public class FileVerticalGridProvider : IVerticalGridProvider
  {
    public static void Register()
    {
      FileVerticalGridProvider provider = new FileVerticalGridProvider();
      // The same provider object serves both explorer object types, so it must not hold
      // per-selection state.
      CommonApp.Instance.Services.Add<IVerticalGridProvider>(provider, typeof(FileExplorerObject));
      CommonApp.Instance.Services.Add<IVerticalGridProvider>(provider, typeof(FileVersionExplorerObject));
    }
    #region IVerticalGridProvider Members

    /// <summary>
    /// Both branches build the same wrapper type, so later code can cast any bound object it made
    /// back to FileVerticalGridBoundObject. Any other object type gives null.
    /// </summary>
    public virtual VerticalGridBoundObject GetBoundObject(object explorerObject)
    {
      if (explorerObject is FileExplorerObject)
      {
        FileExplorerObject feo = (FileExplorerObject)explorerObject;
        return new FileVerticalGridBoundObject(feo);
      }
      else if (explorerObject is FileVersionExplorerObject)
      {
        FileVersionExplorerObject fveo = (FileVersionExplorerObject)explorerObject;
        return new FileVerticalGridBoundObject(fveo);
      }
      return null;
    }

    public IList<WildcardListItem> GetWildcards(IList<VerticalGridBoundObject> typeConverters)
    {
      List<WildcardListItem> items = new List<WildcardListItem>();

      // Groups the selected file wrappers by category name. For example, two files in category A
      // and one in B give two entries, with lists of two and one.
      Dictionary<string, List<VerticalGridBoundObject>> categoryNameToBoundObjectLookup = new Dictionary<string, List<VerticalGridBoundObject>>();
      foreach (VerticalGridBoundObject typeConverter in typeConverters)
      {
        // Bound objects of other types are left out of every group.
        if (typeConverter is FileVerticalGridBoundObject)
        {
          List<VerticalGridBoundObject> typeConverterList;
          FileVerticalGridBoundObject fvgbo = typeConverter as FileVerticalGridBoundObject;
          if (categoryNameToBoundObjectLookup.ContainsKey(fvgbo.FileVersion.CategoryInfo.CategoryName))
            typeConverterList = categoryNameToBoundObjectLookup[fvgbo.FileVersion.CategoryInfo.CategoryName];
          else
          {
            typeConverterList = new List<VerticalGridBoundObject>();
            categoryNameToBoundObjectLookup[fvgbo.FileVersion.CategoryInfo.CategoryName] = typeConverterList;
          }
          typeConverterList.Add(typeConverter);
        }
      }
      if (categoryNameToBoundObjectLookup.Count >= 1)
      {
        foreach (KeyValuePair<string, List<VerticalGridBoundObject>> keyValuePair in categoryNameToBoundObjectLookup)
        {
          // One wildcard item per category. The label is formatted from the resource with the
          // category name and the number of objects in it, and the item carries that category's
          // objects.
          items.Add(new WildcardListItem(String.Format(Resource.MultipleFilesSelectedForPropertyControl,
            keyValuePair.Key, keyValuePair.Value.Count), keyValuePair.Value));
        }
      }
      return items;
    }

    /// <summary>
    /// An empty selection returns true. The first object that fails the check ends the loop, so a
    /// later file object cannot switch the answer back to true.
    /// </summary>
    public bool CanEditProperties(IList<VerticalGridBoundObject> boundObjects)
    {
      bool canEditProperties = true;
      foreach (VerticalGridBoundObject bo in boundObjects)
      {
        if (bo.BoundObject is FileExplorerObject)
        {
          canEditProperties = true;
        }
        else if (bo.BoundObject is FileVersionExplorerObject)
        {
          FileVersionExplorerObject fveo = bo.BoundObject as FileVersionExplorerObject;
          // A version is editable only if it is the latest checked-in one. Version 3 of a file
          // whose highest checked-in version is 5 gives false.
          canEditProperties = fveo.FileVersion.File.MaxCheckedInVersionNumber == fveo.FileVersion.VersionNumber;          
        }

        // if its offce based file and checkedin for design viewing then dont allow editing
        if (ExplorerApp.IsVaultOffice && ExplorerApp.IsDesiginDocument(bo.BoundObject))
          canEditProperties = false;

        if (!canEditProperties)
          break;
      }

      return canEditProperties;
    }

    public bool SupportsSelectedPropertyEditing
    {
      get { return true; }
    }

    public bool SupportsHeterogeneousEdits
    {
      get { return true; }
    }

    /// <summary>
    /// Each version selection is replaced by a FileExplorerObject for its parent file, so the edit
    /// command acts on the file and not on the older version shown. Objects that are not
    /// IExplorerObject are dropped.
    /// </summary>
    public void EditProperties(IList<VerticalGridBoundObject> boundObjects, List<Connectivity.Request.Foundation.Currency.PropertyDefinition> specificProperties)
    {
      //do quick conversion
      IList<IExplorerObject> feoCollection = new List<IExplorerObject>();
      foreach (VerticalGridBoundObject bo in boundObjects)
      {
        if (bo.BoundObject is FileExplorerObject)
        {
          feoCollection.Add((FileExplorerObject)bo.BoundObject);
        }
        else if (bo.BoundObject is FileVersionExplorerObject)
        {
          FileVersionExplorerObject fveo = bo.BoundObject as FileVersionExplorerObject;
          feoCollection.Add(new FileExplorerObject(fveo.FileVersion.File));
        }
        else if (bo.BoundObject is IExplorerObject)
        {
          feoCollection.Add(bo.BoundObject as IExplorerObject);
        }
      }
      EditPropertiesCommand cmd = new EditPropertiesCommand(feoCollection, specificProperties);
      cmd.Execute();
    }

    /// <summary>
    /// Loads values in batches under the "FILE" entity class. Only a single selected file that is
    /// the tip version of its tip revision also gets its property compliance failures.
    /// </summary>
    public void BulkLoadPropertyValues(IList<VerticalGridBoundObject> boundObjects, List<string> propertiesToIgnore, int maxObjectsPerRequest)
    {
      VerticalGridLoadingUtilities.BulkLoadPropertyValues("FILE", GetEntityFromObjectFunc, boundObjects, propertiesToIgnore, maxObjectsPerRequest);
      if (boundObjects.Count == 1)
      {
        var fileVerticalGridBO = boundObjects[0] as FileVerticalGridBoundObject;
        if (fileVerticalGridBO != null && fileVerticalGridBO.FileVersion.File.RevisionInfo.IsTipVersionOfTipRevision)
        {
          Dictionary<Connectivity.Request.Foundation.Currency.PropertyDefinition, ComplianceFailures> failures = FoundationRequestWrapper.GetPropertyComplianceFailures(fileVerticalGridBO.FileVersion);
          boundObjects[0].Failures = failures;
        }
      }
    }

    /// <summary>
    /// Passed to the loader as its entity mapper. Returning null makes the loader skip that object.
    /// </summary>
    private IEntity GetEntityFromObjectFunc(VerticalGridBoundObject boundObject)
    {
      var fileBO = boundObject as FileVerticalGridBoundObject;
      if (fileBO != null)
        return fileBO.FileVersion;
      return null;
    }
    #endregion
  }
}
