using System;
using System.Linq;
using System.Collections.Generic;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;


namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Fires an Event anytime the manager has some information (changes)
    /// about its entity restrictions.
    /// </summary>
    public class EntityRestrictionManager
    {
        /// <summary>
        /// Defines a class for an entity restriction that should
        /// be managed by <see cref="EntityRestrictionManager"/>.
        /// </summary>
        public class EntityRestriction
        {
            /// <summary>
            /// Should be the file version's entity-iteration id that
            /// is affected by the restriction.
            /// </summary>
            public long EntityId { get; set; }
            /// <summary>
            /// The name of the restricted entity.
            /// </summary>
            public string EntityName { get; set; }
            /// <summary>
            /// The message that will be displayed in the UI
            /// if the restricted file version's row is (de)selected.
            /// </summary>
            public string RestrictionMessage { get; set; }
            /// <summary>
            /// Denotes the type of the restriction. A restriction type could be
            /// a warning or an information. A warning type restriction would indicate
            /// that the affected cell or the row should be marked with an exclamation
            /// mark image. On the contrary, an information type would mean that the
            /// affected entity should be highlighted with an information (i) sign.
            /// </summary>
            public RestrictionType RestrictionType { get; set; }
            /// <summary>
            /// If a restriction is suppressed, it shouldn't generate any warnings.
            /// </summary>
            public bool Suppressed { get; set; }
        }
        /// <summary>
        /// While true, every change still happens but FireRestrictionChanged returns early, so
        /// listeners hear nothing until EndUpdate. The flag is a plain bool rather than a counter,
        /// so nested BeginUpdate calls end at the first EndUpdate.
        /// </summary>
        private bool m_updating;
        /// <summary>
        /// Keyed by entity-iteration id, so each entity holds at most one restriction. Adding again
        /// for the same id replaces the stored restriction as a whole; it does not merge with it.
        /// </summary>
        private Dictionary<long, EntityRestriction> m_restrictionsDictionary;
        // This dictionary holds restrictions that are not object level,
        // like a find that returns no results. The key is the restriction
        // string, the value describes the affected objects.
        private Dictionary<string, string> m_generalRestrictionsDictionary;
        /// <summary>
        /// Initializes a new instance of this class with default values.
        /// </summary>
        public EntityRestrictionManager()
        {
            // Both dictionaries are created here and never reassigned, so the null check in
            // HasWarnings can never be true.
            m_restrictionsDictionary = new Dictionary<long, EntityRestriction>();
            m_generalRestrictionsDictionary = new Dictionary<string, string>();
        }

        /// <summary>
        /// Updates in this instance will not fire an event. When calling this method,
        /// make sure you will eventually call <see cref="EndUpdate"/>. Update methods
        /// (Add, Remove etc.) won't trigger restriction events often.
        /// If the manager is in update mode, the update will be performed, but
        /// no event will be fired.
        /// </summary>
        public void BeginUpdate()
        {
            // Nothing checks whether an update is already open. Calling this twice and then
            // EndUpdate once turns events back on after the first EndUpdate.
            m_updating = true;
        }
        /// <summary>
        /// Indicates that the updating is done and the update methods can fire
        /// events again. Call this method after you call <see cref="BeginUpdate"/>,
        /// but use it once after all updates are done.
        /// </summary>
        public void EndUpdate()
        {
            m_updating = false;
            // This fires once even when nothing changed in between, so a single notification
            // stands for the whole batch.
            FireRestrictionChanged();
        }
        /// <summary>
        /// Adds the given <see cref="IEntity"/> to this manager. The entity's
        /// entity-iteration id will be saved as the entity restriction's id. The
        /// restriction will be displayed as a warning.
        /// </summary>
        /// <param name="entity">The entity whose entity-iteration id will be used as the
        /// entity restriction's id.</param>
        /// <param name="restrictionMessage">The restriction's message that should
        /// be displayed in the UI.</param>
        public void AddOrUpdateRestriction(IEntity entity, string restrictionMessage)
        {
            AddOrUpdateRestriction(entity, restrictionMessage, RestrictionType.Warning);
        }
        /// <summary>
        /// Adds or updates the given <see cref="IEntity"/> to this manager. The entity's
        /// entity-iteration id will be saved as the entity restriction's id. The
        /// restriction will be displayed as a warning.
        /// </summary>
        /// <param name="entity">The entity whose entity-iteration id will be used as the
        /// entity restriction's id.</param>
        /// <param name="restrictionMessage">The restriction's message that should
        /// be displayed in the UI.</param>
        /// <param name="suppressed">Set to true if you want the restriction's to be won't
        /// applied (but still retained in the manager).</param>
        public void AddOrUpdateRestriction(IEntity entity, string restrictionMessage, bool suppressed)
        {
            AddOrUpdateRestriction(entity, restrictionMessage, RestrictionType.Warning, suppressed);
        }
        /// <summary>
        /// Adds or updates the given <see cref="IEntity"/> to this manager. The entity's
        /// entity-iteration id will be saved as the entity restriction's id.
        /// </summary>
        /// <param name="entity">The entity whose entity-iteration id will be used as the
        /// entity restriction's id.</param>
        /// <param name="restrictionMessage">The restriction's message that should
        /// be displayed in the UI.</param>
        /// <param name="restrictionType">Denotes the type of the restriction. A restriction type could be
        /// a warning or an information. A warning type restriction would indicate
        /// that the affected cell or the row should be marked with an exclamation
        /// mark image. On the contrary, an information type would mean that the
        /// affected entity should be highlighted with an information (i) sign.</param>
        public void AddOrUpdateRestriction(IEntity entity, string restrictionMessage, RestrictionType restrictionType)
        {
            AddOrUpdateRestriction(entity, restrictionMessage, restrictionType, false);
        }
        /// <summary>
        /// Adds or updates the given <see cref="IEntity"/> to this manager. The entity's
        /// entity-iteration id will be saved as the entity restriction's id.
        /// </summary>
        /// <param name="entity">The entity whose entity-iteration id will be used as the
        /// entity restriction's id.</param>
        /// <param name="restrictionMessage">The restriction's message that should
        /// be displayed in the UI.</param>
        /// <param name="restrictionType">Denotes the type of the restriction. A restriction type could be
        /// a warning or an information. A warning type restriction would indicate
        /// that the affected cell or the row should be marked with an exclamation
        /// mark image. On the contrary, an information type would mean that the
        /// affected entity should be highlighted with an information (i) sign.</param>
        /// <param name="suppressed">Set to true if you want the restriction's to be won't
        /// applied (but still retained in the manager).</param>
        public void AddOrUpdateRestriction(IEntity entity, string restrictionMessage, RestrictionType restrictionType, bool suppressed)
        {
            // Only the exact empty string is rejected here. A null message is accepted and stored,
            // and so is a message made only of whitespace.
            if (entity == null || restrictionMessage == string.Empty)
                return;

            EntityRestriction newEntityRestriction = new EntityRestriction();
            newEntityRestriction.EntityId = entity.EntityIterationId;
            newEntityRestriction.EntityName = entity.EntityName;
            newEntityRestriction.RestrictionMessage = restrictionMessage;
            newEntityRestriction.RestrictionType = restrictionType;
            newEntityRestriction.Suppressed = suppressed;

            // A new EntityRestriction replaces any existing one, so an earlier Suppressed value is
            // lost unless the caller passes it again.
            if (!m_restrictionsDictionary.ContainsKey(entity.EntityIterationId))
                m_restrictionsDictionary.Add(entity.EntityIterationId, newEntityRestriction);
            else
                m_restrictionsDictionary[entity.EntityIterationId] = newEntityRestriction;

            // This fires on every add or update, even when the new values equal the stored ones.
            FireRestrictionChanged();
        }
        /// <summary>
        /// Removes the given <see cref="IEntity"/> from this manager.
        /// This is the counter part of <see cref="AddOrUpdateRestriction(IEntity, string)"/>.
        /// </summary>
        /// <param name="entity">The entity whose entity-iteration id will be used as the
        /// entity restriction's id.</param>
        public void RemoveRestriction(IEntity entity)
        {
            if (entity == null)
                return;

            RemoveRestriction(entity.EntityIterationId);
        }
        /// <summary>
        /// Removes the given file version id (used as the restriction's id) from this manager.
        /// This is the counter part of <see cref="AddOrUpdateRestriction(IEntity, string)"/>.
        /// </summary>
        /// <param name="fileVersionId">The file version id that should be used to match
        /// the restriction that should be removed.</param>
        public void RemoveRestriction(long fileVersionId)
        {
            // The event fires only if something was actually removed. Removing an unknown id does
            // nothing and stays silent.
            if (!m_restrictionsDictionary.ContainsKey(fileVersionId))
                return;

            m_restrictionsDictionary.Remove(fileVersionId);
            FireRestrictionChanged();
        }
        /// <summary>
        /// Adds a general restriction and saves it in a
        /// separate list from actual object restrictions.
        /// </summary>
        /// <param name="restrictionString">The restriction string to be saved.</param>
        /// <param name="affectedObjects">The objects effected by the restriction.</param>
        public void AddGeneralRestriction(string restrictionString, string affectedObjects)
        {
            // The indexer overwrites an entry with the same restriction string, so a duplicate
            // string keeps only the latest affectedObjects. A null key throws
            // ArgumentNullException.
            m_generalRestrictionsDictionary[restrictionString] = affectedObjects;
            FireRestrictionChanged();
        }
        /// <summary>
        /// Removes the given restriction from the general restrictions
        /// dictionary.
        /// </summary>
        /// <param name="restrictionString">The restriction string to be removed.</param>
        public void RemoveGeneralRestriction(string restrictionString)
        {
            if (!m_generalRestrictionsDictionary.ContainsKey(restrictionString))
                return;

            m_generalRestrictionsDictionary.Remove(restrictionString);
            FireRestrictionChanged();
        }
        /// <summary>
        /// Removes all restrictions, including general restrictions.
        /// </summary>
        public void RemoveAllRestrictions()
        {
            // This clears both dictionaries but fires only one event. It fires even when both were
            // already empty.
            m_restrictionsDictionary.Clear();
            m_generalRestrictionsDictionary.Clear();
            FireRestrictionChanged();
        }
        /// <summary>
        /// Updates the suppression's value of the given entity.
        /// </summary>
        /// <param name="entity">The entity whose restriction's suppression
        /// is to be changed.</param>
        /// <param name="suppressed">The new suppression's value.</param>
        public void UpdateSuppression(IEntity entity, bool suppressed)
        {
            if (entity == null)
                return;

            UpdateSuppression(entity.EntityIterationId, suppressed);
        }
        /// <summary>
        /// Updates the suppression's value of the given file version id.
        /// </summary>
        /// <param name="fileVersionId">The file version (restriction) id that
        /// should be used to match the restriction.</param>
        /// <param name="suppressed">The new suppression's value of the restriction
        /// identified by the given file version's id.</param>
        public void UpdateSuppression(long fileVersionId, bool suppressed)
        {
            // An id that is not in the manager is ignored. Suppression cannot create a
            // restriction.
            if (!m_restrictionsDictionary.ContainsKey(fileVersionId))
                return;

            // This changes the stored instance in place, so any caller already holding the
            // restriction from GetRestriction or Restrictions sees the new value.
            m_restrictionsDictionary[fileVersionId].Suppressed = suppressed;

            FireRestrictionChanged();
        }
        /// <summary>
        /// Determines whether this manager contains a restriction
        /// for the given <see cref="IEntity"/>.
        /// </summary>
        /// <param name="entity">The entity whose restriction (using
        /// the entity's entity-iteration id) should be determined
        /// whether this manager contains it.</param>
        /// <returns>True if the manager contains the restriction; otherwise,
        /// false.</returns>
        public bool ContainsRestriction(IEntity entity)
        {
            if (entity == null)
                return false;

            return ContainsRestriction(entity.EntityIterationId);
        }
        /// <summary>
        /// Determines whether this manager contains a restriction
        /// for the given file version id.
        /// </summary>
        /// <param name="fileVersionId">The id that should be used to determine
        /// whether this manager contains the restriction.</param>
        /// <returns></returns>
        public bool ContainsRestriction(long fileVersionId)
        {
            return m_restrictionsDictionary.ContainsKey(fileVersionId);
        }
        /// <summary>
        /// Determines whether this manager contains at least one unsuppressed warning
        /// or a non-empty general restriction.
        /// </summary>
        /// <returns>True if this manager contains at least one unsuppressed restriction or
        /// a non-empty general restriction; otherwise, false.</returns>
        public bool HasWarnings()
        {
            // Only unsuppressed Warning entries count here. Information entries and suppressed
            // warnings never make this return true.
            foreach (EntityRestriction restriction in m_restrictionsDictionary.Values)
            {
                if (restriction.RestrictionType == RestrictionType.Warning
                    && !restriction.Suppressed)
                {
                    // At least one unsuppressed warning exists.
                    return true;
                }
            }
            // General restrictions have no suppression flag, so any one of them counts as a
            // warning. Their value may even be null or empty.
            if (m_generalRestrictionsDictionary != null && m_generalRestrictionsDictionary.Count > 0)
            {
                // There is at least one general restriction.
                return true;
            }

            return false;
        }
        /// <summary>
        /// Determines whether this manager contains at least one unsuppressed information restriction.
        /// </summary>
        /// <returns>True if this manager contains at least one unsuppressed information restriction;
        /// otherwise, false.</returns>
        public bool HasInfos()
        {
            // General restrictions are never counted as infos.
            foreach (EntityRestriction restriction in m_restrictionsDictionary.Values)
            {
                if (restriction.RestrictionType == RestrictionType.Information
                    && !restriction.Suppressed)
                {
                    // At least one unsuppressed information restriction exists.
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns the restriction whose entity-iteration id matches with
        /// the given entity's entity-iteration id.
        /// </summary>
        /// <param name="entity">The entity whose entity-iteration id
        /// should be used for the restriction search.</param>
        /// <returns>The matching restricion if one is found; otherwise, null.</returns>
        public EntityRestriction GetRestriction(IEntity entity)
        {
            if (entity == null)
                return null;

            return GetRestriction(entity.EntityIterationId);
        }
        /// <summary>
        /// Returns the restriction whose entity-iteration id matches with
        /// the given id.
        /// </summary>
        /// <param name="fileVersionId">The id that
        /// should be used to match the restriction.</param>
        /// <returns>The matching restricion if one is found; otherwise, null.</returns>
        public EntityRestriction GetRestriction(long fileVersionId)
        {
            if (!m_restrictionsDictionary.ContainsKey(fileVersionId))
                return null;

            return m_restrictionsDictionary[fileVersionId];
        }
        /// <summary>
        /// Returns an <see cref="IEnumerable{T}"/> of all restrictions
        /// of this manager (does not include the general restrictions).
        /// </summary>
        public IEnumerable<EntityRestriction> Restrictions
        {
            // This returns the live dictionary value collection, not a copy. Adding or removing
            // restrictions while a caller enumerates it throws InvalidOperationException.
            get { return m_restrictionsDictionary.Values; }
        }
        /// <summary>
        /// Makes a list of restriction reason pairs from the restrictions added.
        /// This entails all non-suppressed restrictions and
        /// the general restrictions.
        /// </summary>
        /// <returns>The IList of restriction reason pair.</returns>
        public List<IRestrictionReasonPair> GetRestrictionReasonPairs()
        {
            return GetRestrictionReasonPairs(false, true);
        }
        /// <summary>
        /// Makes a list of restriction reason pairs from the restrictions added.
        /// </summary>
        /// <param name="includeSuppressed">Flags indicating whether to include
        /// suppressed restrictions in the constructed new list of restriction-reason
        /// pairs.</param>
        /// <param name="includeGeneralRestriction">Flags indicating whether to include
        /// the pairs from the general restriction list added.</param>
        /// <returns>The IList of restriction reason pair.</returns>
        public List<IRestrictionReasonPair> GetRestrictionReasonPairs(bool includeSuppressed, bool includeGeneralRestriction)
        {
            List<IRestrictionReasonPair> restrictionReasonPairList = new List<IRestrictionReasonPair>();

            // This returns early only when both dictionaries are empty. Suppressed entries still
            // count as content, so they can get past this check and then be filtered out below.
            if ((m_restrictionsDictionary.Keys == null || m_restrictionsDictionary.Keys.Count <= 0) && m_generalRestrictionsDictionary.Count <= 0)
            {
                return restrictionReasonPairList;
            }
            
            // General pairs always come before entity pairs. They are built as (affected objects,
            // restriction string), the same order as (entity name, message) below.
            if (includeGeneralRestriction)
            {
                foreach (string key in m_generalRestrictionsDictionary.Keys)
                {
                    restrictionReasonPairList.Add(
                        new RestrictionReasonPair(
                            m_generalRestrictionsDictionary[key],
                            key));
                }
            }

            foreach (EntityRestriction restriction in
                m_restrictionsDictionary.Values)
            {
                // When includeSuppressed is false, only unsuppressed restrictions are listed.
                // Information entries are included alongside warnings.
                if (includeSuppressed || !restriction.Suppressed)
                {
                    restrictionReasonPairList.Add(
                        new RestrictionReasonPair(
                            restriction.EntityName, 
                            restriction.RestrictionMessage));
                }
            }

            return restrictionReasonPairList;
        }
        /// <summary>
        /// Raised with null EventArgs, so handlers must not dereference e.
        /// </summary>
        public event EventHandler RestrictionsChanged;
        private void FireRestrictionChanged()
        {
            if (m_updating)
                return;

            // The event is read twice here. A handler unsubscribed on another thread between the
            // two reads could cause a NullReferenceException.
            if (RestrictionsChanged != null)
                RestrictionsChanged(this, null);
        }

        /// <summary>
        /// Gets the actual error message from the restrictions dictionary for a specific <see cref="FileVersion"/>.
        /// </summary>
        /// <param name="fileVersion">The <see cref="FileVersion"/> to look up the entry in the restrictions dictionary.</param>
        /// <returns>The error message if one exists for the given <see cref="FileVersion"/>; otherwise, an empty string.</returns>
        public string GetFileErrorMessage(FileVersion fileVersion)
        {
            // The lookup uses fileVersion.Id, while entries added from an IEntity are keyed by
            // EntityIterationId. A hit requires the two ids to be equal.
            if (fileVersion == null ||
                !m_restrictionsDictionary.ContainsKey(fileVersion.Id) ||
                m_restrictionsDictionary[fileVersion.Id].Suppressed)
                return string.Empty;

            return m_restrictionsDictionary[fileVersion.Id].RestrictionMessage;
        }
    }
}
