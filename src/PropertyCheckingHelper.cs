/*
 * Gathers warnings for a batch of file versions before a caller goes ahead, then asks the user
 * whether to continue. CheckPropertyCompliance reads compliance properties from the server and
 * turns problem values into name-and-reason pairs. FindParentOfVisualizationFiles pairs each
 * visualization file with its parent. CheckVisualizationCompliance then flags parents whose
 * visualization is stale and appends them to the same kind of list.
 * PromptWarningDialogWithDetailInfo shows whatever has gathered and returns the user's choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;

using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Explorer.Foundation;

using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Document.Request.File;

using Connectivity.Request.Document.Currency;

using Connectivity.Services.Document;
using PropertyValues = Connectivity.Request.Foundation.Currency.PropertyValues;

namespace Connectivity.Explorer.Document
{
    public class PropertyCheckingHelper
    {
        /// <summary>
        /// Fetches the requested property values for the given versions in one request. It returns
        /// null when either list is null or empty, so callers must test for null as well as for
        /// zero items.
        /// </summary>
        private static List<PropertyItem> GetPropertyItems(IList<FileVersion> fileVersions, List<Connectivity.Request.Foundation.Currency.PropertyDefinition> propDefs)
        {
            if (fileVersions == null
                || fileVersions.Count == 0
                || propDefs == null
                || propDefs.Count == 0)
            {
                return null;
            }

            // OfType keeps only the entries that are IEntity.
            List<IEntity> iEntities = fileVersions.OfType<IEntity>().ToList();

            PropertyValues values = RequestWrapper.GetPropertyValuesWrapper(null, iEntities, propDefs);

            List<PropertyItem> propertyItems = new List<PropertyItem>();

            foreach (PropertyValue value in values.GetValues())
            {
                // The entity iteration id becomes the item's object id. CheckPropertyCompliance
                // later uses that id to look up file versions by their Id.
                propertyItems.Add(new PropertyItem(value.Entity.EntityIterationId, value.PropertyDefinition, value.Value));
            }
            return propertyItems;
        }

        /// <summary>
        /// Finds a version by a linear scan and returns the first version whose Id matches. It
        /// returns null on a null or empty list, or when nothing matches.
        /// </summary>
        private static FileVersion GetFileVersionById(List<FileVersion> fileVersions, long fileVersionId)
        {
            if (fileVersions == null || fileVersions.Count == 0)
            {
                return null;
            }

            foreach (FileVersion fileVersion in fileVersions)
            {
                if (fileVersion.Id == fileVersionId)
                {
                    return fileVersion;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when there is nothing to show, or when the user answers Yes. Any other
        /// dialog result returns false.
        /// </summary>
        public static bool PromptWarningDialogWithDetailInfo(List<IRestrictionReasonPair> restrictionPairs)
        {
            if (restrictionPairs != null && restrictionPairs.Count > 0)
            {
                // The pairs are copied into an ArrayList, which is the form the dialog's
                // constructor takes.
                ArrayList restrictions = new ArrayList();
                restrictions.AddRange(restrictionPairs);

                using (RestrictionsDialog restrictionsDialog = new Explorer.Framework.RestrictionsDialog(restrictions))
                {
                    restrictionsDialog.SetMessagesExplicit(Explorer.Framework.ExplorerApp.Application.Title,
                                                            Resource.warningPropertyNoncompliantText,
                                                             Resource.WarningPropertyNoncompliantQuestion,
                                                             " ");
                    restrictionsDialog.ShowDetails = true;
                    restrictionsDialog.Buttons = RestrictionsDialog.ButtonConfiguration.YesNo;
                    restrictionsDialog.Type = RestrictionsDialog.DialogType.Warning;

                    if (restrictionsDialog.ShowDialog() == DialogResult.Yes)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }


                }

            }
            // With no restrictions the caller simply proceeds, without showing a dialog.
            return true;
        }

        /// <summary>
        /// Appends to the caller's restrictionList rather than replacing it. synchronized starts as
        /// a full copy of the map. Each parent whose visualization status is NotSynchronized or
        /// OutOfDate is removed from synchronized and adds one restriction named after its
        /// visualization file. Parents with any other status stay in synchronized and add nothing.
        /// </summary>
        public static void CheckVisualizationCompliance(Dictionary<FileVersion, FileVersion> mapParentToVizFile, 
            List<IRestrictionReasonPair> restrictionList, out Dictionary<FileVersion, FileVersion> synchronized)
        {
            synchronized = new Dictionary<FileVersion, FileVersion>(mapParentToVizFile);
            if (mapParentToVizFile == null || mapParentToVizFile.Count == 0)
            {
                return;
            }

            // Entries are only removed from synchronized, never from the dictionary being looped
            // over, so the loop can go on safely.
            foreach (FileVersion parentFileVersion in mapParentToVizFile.Keys)
            {
                FileVersion vizFileVersion = mapParentToVizFile[parentFileVersion];
                RestrictionsDialog.RestrictionReasonPair restriction = null;

                string infoTip = null;

                switch (parentFileVersion.File.DesignVisualizationAttachmentStatus)
                {
                    case DesignVisualizationAttachmentStatus.NotSynchronized:
                        infoTip = Resource.propertyVisualizationNotSynchronized;
                        break;
                    case DesignVisualizationAttachmentStatus.OutOfDate:
                        infoTip = Resource.propertyVisualizationFileOutOfDate;
                        break;
                }

                if (infoTip != null)
                {

                    restriction = new RestrictionsDialog.RestrictionReasonPair(vizFileVersion.Name, infoTip);
                    synchronized.Remove(parentFileVersion);
                }
                if (restriction != null)
                {
                    restrictionList.Add(restriction);

                }
            }

        }

        /// <summary>
        /// Returns a new list with one name-and-reason pair for each file version whose compliance
        /// value is a problem. An empty or null input gives an empty list.
        /// </summary>
        public static List<IRestrictionReasonPair> CheckPropertyCompliance(List<FileVersion> fileVersions)
        {
            List<IRestrictionReasonPair> restrictionList = new List<IRestrictionReasonPair>();
            if (fileVersions == null || fileVersions.Count == 0)
            {
                return restrictionList;
            }

            List<long> waitingCheckinVirsionIds = new List<long>();
            Dictionary<long, FileVersion> mapFileVerIdToFileVersion = new Dictionary<long, FileVersion>(fileVersions.Count);

            foreach (FileVersion fileVersion in fileVersions)
            {
                // Duplicate ids are merged, and the first version seen is kept. Each version is
                // therefore queried once and gets at most one warning.
                if (!mapFileVerIdToFileVersion.ContainsKey(fileVersion.Id))
                {
                    mapFileVerIdToFileVersion.Add(fileVersion.Id, fileVersion);

                }

                // A version at or above the highest checked-in number counts as awaiting check-in,
                // for example MaxCheckedInVersionNumber 3 with VersionNumber 3 or 4. Its file
                // version id is stored, matching the ObjectID used later.
                if (fileVersion.File.MaxCheckedInVersionNumber <= fileVersion.VersionNumber)
                {
                    waitingCheckinVirsionIds.Add(fileVersion.Id);
                }
            }

            List<Connectivity.Request.Foundation.Currency.PropertyDefinition> reqPropDefs = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();
            Connectivity.Request.Foundation.Currency.PropertyDefinition compFmtPropertyDef = null;
            Connectivity.Request.Foundation.Currency.PropertyDefinition compWBPropertyDef = null;

            // Without the "File Lifecycle" capability no definitions are requested.
            // GetPropertyItems then returns null, and the method returns an empty list.
            if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("File Lifecycle"))
            {
                compFmtPropertyDef = FoundationRequestWrapper.GetPropertyDefinition("Compliance(Ver)");
                if (compFmtPropertyDef != null)
                {
                    reqPropDefs.Add(compFmtPropertyDef);
                }

                // The "Compliance" definition is requested only when at least one version is
                // awaiting check-in, because only those versions use it below.
                if (waitingCheckinVirsionIds.Count > 0)
                {
                    compWBPropertyDef = FoundationRequestWrapper.GetPropertyDefinition("Compliance");
                    if (compWBPropertyDef != null)
                    {
                        reqPropDefs.Add(compWBPropertyDef);
                    }
                }
            }

            List<PropertyItem> propertyItems = GetPropertyItems(new List<FileVersion>(mapFileVerIdToFileVersion.Values), reqPropDefs);

            if (propertyItems == null || propertyItems.Count == 0)
            {
                return restrictionList;
            }
            else
            {
                List<PropertyItem> propertyItemsFmt = new List<PropertyItem>();

                // Each version keeps only one of the two properties. A version awaiting check-in
                // keeps "Compliance", and any other version keeps "Compliance(Ver)". For example,
                // a version awaiting check-in that comes back with both values keeps only its
                // "Compliance" item.
                foreach (PropertyItem prop in propertyItems)
                {
                    if (waitingCheckinVirsionIds.Contains(prop.ObjectID))
                    {
                        if ((compWBPropertyDef != null) && (prop.PropertyDefinitionID == compWBPropertyDef.Id))
                        {
                            propertyItemsFmt.Add(prop);

                        }
                    }
                    else
                    {
                        if ((compFmtPropertyDef != null) && (prop.PropertyDefinitionID == compFmtPropertyDef.Id))
                        {
                            propertyItemsFmt.Add(prop);

                        }
                    }

                }

                foreach (PropertyItem prop in propertyItemsFmt)
                {
                    // Values that are not enumerated values are skipped without a warning.
                    Connectivity.Request.Foundation.Currency.PropertyDefinition.EnumeratedValue enumerated = prop.Value as Connectivity.Request.Foundation.Currency.PropertyDefinition.EnumeratedValue;
                    if (enumerated != null)
                    {
                        RestrictionsDialog.RestrictionReasonPair restriction = null;


                        string infoTip = null;

                        // The enumerated value is converted to an int and read as a
                        // ComplianceEnum. Six cases produce a message. Any other value leaves
                        // infoTip null, so that version adds no restriction.
                        switch ((ComplianceEnum)Convert.ToInt32(enumerated.Value))
                        {
                            case ComplianceEnum.NonCompliantFormat:
                                infoTip = Resource.PropertyNonCompliantFormat;
                                break;
                            case ComplianceEnum.NonCompliantWriteBack:
                                infoTip = Resource.PropertyNonCompliantWriteBack;
                                break;

                            case ComplianceEnum.NonCompliantWriteBackAndFormat:
                                infoTip = Resource.PropertyNonCompliantWriteBackAndFormat;
                                break;

                            case ComplianceEnum.Pending:
                                infoTip = Resource.PropertyCompliancePending;
                                break;

                            case ComplianceEnum.Error:
                                infoTip = Resource.PropertyComplianceError;
                                break;

                            case ComplianceEnum.NotCalculated:
                                infoTip = Resource.PropertyComplianceNotCalculated;
                                break;
                        }

                        // ObjectID holds a file version id taken from this map, so the lookup
                        // finds the version whose name labels the warning.
                        FileVersion orderFileVersion = mapFileVerIdToFileVersion[prop.ObjectID];

                        if (orderFileVersion != null && infoTip != null)
                        {
                            restriction = new RestrictionsDialog.RestrictionReasonPair(orderFileVersion.Name, infoTip);

                        }
                        if (restriction != null)
                        {
                            restrictionList.Add(restriction);

                        }
                    }
                }
            }
            return restrictionList;
        }

        /// <summary>
        /// Maps each parent file version to its visualization file. Visualization files come from
        /// mapIdToVisualizationFile, and candidate parents from mapIdToPotentialParent. An empty
        /// visualization map returns an empty result without any request.
        /// </summary>
        public static Dictionary<FileVersion, FileVersion> FindParentOfVisualizationFiles(Dictionary<long, FileVersion> mapIdToVisualizationFile, Dictionary<long, FileVersion> mapIdToPotentialParent)
        {
            Dictionary<FileVersion, FileVersion> mapParentToVizFile = new Dictionary<FileVersion, FileVersion>();
            if (mapIdToVisualizationFile.Count > 0)
            {
                List<FileVersion> allVizFile = new List<FileVersion>(mapIdToVisualizationFile.Values);
                List<List<EntityRelationship>> allEntityRelationships;

                // Both branches ask for dependency relationships of all visualization files in one
                // request. The "Revision" capability selects the revision-aware request, which
                // takes one more flag.
                if (ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revision"))
                {
                    GetRevisionFileRelationships request = new GetRevisionFileRelationships(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection,
                        allVizFile, FileAssociationTypeEnum.Dependency, false, FileAssociationTypeEnum.None, false, false, true, true);
                    Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

                    allEntityRelationships = request.Result;
                    
                }
                else
                {
                    GetFileRelationships request = new GetFileRelationships(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection,
                        allVizFile, FileAssociationTypeEnum.Dependency, false, FileAssociationTypeEnum.None, false, false, true);
                    Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

                    allEntityRelationships = request.Result;
                }

                for (int i = 0; i < allVizFile.Count; i++)
                {
                    FileVersion visFileVer = allVizFile[i];
                    // The i-th list of relationships is read as belonging to the i-th
                    // visualization file, so the result and allVizFile are paired by position.
                    List<EntityRelationship> currentEntityRelationships = allEntityRelationships[i];
                    string visBaseName = System.IO.Path.GetFileNameWithoutExtension(visFileVer.Name); // Base name without extension.

                    foreach (EntityRelationship entityRelationship in currentEntityRelationships)
                    {
                        // A parent qualifies when its entity name equals the visualization's base
                        // name, ignoring case, and its iteration id is among the potential
                        // parents. For example, "Part1.dwf" has base name "Part1" and matches a
                        // parent named "part1".
                        if ((string.Compare(entityRelationship.Parent.Entity.EntityName, visBaseName, true) == 0) &&
                            mapIdToPotentialParent.ContainsKey(entityRelationship.Parent.Entity.EntityIterationId))
                        {

                            // Only the first qualifying relationship is used. If that parent
                            // already has a visualization file, the earlier pairing is kept and
                            // this file gets no parent.
                            if (mapParentToVizFile.ContainsKey((FileVersion)entityRelationship.Parent.Entity))
                            {
                                break;
                            }
                            else
                            {
                                mapParentToVizFile.Add((FileVersion)entityRelationship.Parent.Entity, visFileVer);
                                break;
                            }
                        }
                    }
                }
            }
            return mapParentToVizFile;
        }
    }
}
