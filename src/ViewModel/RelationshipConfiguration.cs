/*
 * Holds the options for one relationship load and compares configurations by value, so a gatherer
 * can tell whether a new request matches its cached load.
 */
namespace Connectivity.Explorer.Document.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

    public class RelationshipConfiguration
    {
        public RelationshipConfiguration()
        {
            RelationshipOptions = RelationshipOptions.None;
            // The default and options-only constructors start with an empty class list, which
            // requests no explicit link following.
            EntityClassesToRetrieveLinksFor = new List<EntityClass>();
        }

        public RelationshipConfiguration(RelationshipOptions options)
        {
            RelationshipOptions = options;
            EntityClassesToRetrieveLinksFor = new List<EntityClass>();
        }

        public RelationshipConfiguration(
            RelationshipOptions options,
            List<EntityClass> entityClassesToRetrieveLinksFor)
        {
            this.RelationshipOptions = options;
            this.EntityClassesToRetrieveLinksFor = entityClassesToRetrieveLinksFor;
        }

        public RelationshipConfiguration(RelationshipConfiguration src)
        {
            this.RelationshipOptions = src.RelationshipOptions;
            // Copies the list, so later changes to the source's list do not reach this copy.
            this.EntityClassesToRetrieveLinksFor = new List<EntityClass>(src.EntityClassesToRetrieveLinksFor);
        }

        public RelationshipOptions RelationshipOptions { get; set; }

        /// <summary>
        /// An empty list will not explicitly retrieve linked files.  Files inccluded as a result of following relationships
        /// will still be valid targets of leveraged link information.
        /// </summary>
        public List<EntityClass> EntityClassesToRetrieveLinksFor { get; set; }

        public override bool Equals(object obj)
        {
            RelationshipConfiguration otherObj = obj as RelationshipConfiguration;
            if (otherObj == null)
            {
                return false;
            }

            // The options must match exactly before the entity classes are compared.
            bool equals = (otherObj.RelationshipOptions == RelationshipOptions);

            if (equals)
            {
                string idsThis = string.Empty;
                string idsOther = string.Empty;

                // Ids are concatenated in DisplayName order, so list order does not matter.
                // Example: classes with DisplayNames B (Id 2) and A (Id 1) give the string 12 in
                // either order.
                foreach (EntityClass entClass in this.EntityClassesToRetrieveLinksFor.OrderBy(e => e.DisplayName))
                {
                    idsThis += entClass.Id;
                }

                foreach (EntityClass entClass in otherObj.EntityClassesToRetrieveLinksFor.OrderBy(e => e.DisplayName))
                {
                    idsOther += entClass.Id;
                }

                // The concatenated Ids are compared ignoring case.
                equals = idsThis.Equals(idsOther, StringComparison.InvariantCultureIgnoreCase);
            }

            return equals;
        }

        public override int GetHashCode()
        {
            // Uses only the options, which Equals requires to match, so equal configurations get
            // equal hash codes.
            return RelationshipOptions.GetHashCode();
        }

    }
}
