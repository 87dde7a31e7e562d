/*
 * Fetches property definitions for one entity class once, then loads values for the bound objects
 * in batches. The values are split between each object's property list and its thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Request.Runtime;
using Connectivity.Common;
using Connectivity.Request.Document;
using Connectivity.Application.VaultBase;
using Connectivity.Request.Vault;

namespace Connectivity.Explorer.Document
{
  public class VerticalGridLoadingUtilities
  {
    public static void BulkLoadPropertyValues(string eclassId, Func<VerticalGridBoundObject, IEntity> GetEntityFromObjectFunc,
      IList<VerticalGridBoundObject> boundObjects, List<string> propertiesToIgnore, int maxObjectsPerRequest)
    {
      var getDefsRequest = new GetPropertyDefinitions(ConnectionManager.Instance.Connection, eclassId);
      // Only active definitions are fetched, without internal ones and without the names in
      // propertiesToIgnore.
      getDefsRequest.FilterByActive = true;
      getDefsRequest.OmitInternalPropdefs = true;
      getDefsRequest.OmitPropDefs = propertiesToIgnore;
      RequestRuntimeManager.Instance.RequestExecutor.Execute(getDefsRequest);

      var propDefs = getDefsRequest.Result.Values.ToList();

      // Works on a copy so that removing processed batches leaves the caller's list unchanged.
      var currentSetOfBoundObjects = new List<VerticalGridBoundObject>(boundObjects);
      while (currentSetOfBoundObjects.Count > 0)
      {
        // With 250 objects and a maximum of 100, the batches are 100, 100 and 50.
        // maxObjectsPerRequest must be at least 1 for the list to get shorter each pass.
        var numberToProcess = Math.Min(maxObjectsPerRequest, currentSetOfBoundObjects.Count);
        var objects = currentSetOfBoundObjects.GetRange(0, numberToProcess);
        currentSetOfBoundObjects.RemoveRange(0, numberToProcess);

        var iterationIdTos = new Dictionary<long, VerticalGridBoundObject>();
        var iterations = new List<IEntity>();

        foreach (var obj in objects)
        {
          var entity = GetEntityFromObjectFunc.Invoke(obj);

          // Objects without an entity are not requested and keep their old values, because only
          // mapped objects are cleared.
          if (entity != null)
          {
            iterations.Add(entity);
            // Keyed by iteration id, so returned values can be routed back to their object. If two
            // objects share an id, the later one receives the values.
            iterationIdTos[entity.EntityIterationId] = obj;
            obj.PropertyValues.Clear();
          }
        }

        var valuesRequest = new GetPropertyValues(ConnectionManager.Instance.Connection, iterations, propDefs, true);
        RequestRuntimeManager.Instance.RequestExecutor.Execute(valuesRequest);
        var values = valuesRequest.Result.GetValues();

        // put the values in the matching object
        foreach (var value in values)
        {
          // Internal values are dropped again here. A definition named "Thumbnail" goes to the
          // thumbnail slot and not into the property list.
          if (value.PropertyDefinition.IsInternal == false)
          {
            if (value.PropertyDefinition.SystemName == "Thumbnail")
            {
              iterationIdTos[value.Entity.EntityIterationId].ThumbnailProperty = value;
            }
            else
            {
              iterationIdTos[value.Entity.EntityIterationId].PropertyValues.Add(value);
            }
          }
        }
      }
    }
  }
}
