/*
 * Sealed attribute, not inherited, for a field or property. It holds a RelationshipType fixed by
 * its only constructor and exposed read-only, so the marked member's relationship kind cannot
 * change after construction.
 */
using System;
using QUARATOR.Business.Core.Relationships;
using QUARATOR.Core.Objects;

namespace QUARATOR.Core
{
    /// <summary>
    /// Задать тип отношения
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false)]
    public sealed class RelationshipAttribute : Attribute
    {
        readonly RelationshipType m_RelationshipType;

        public RelationshipAttribute(RelationshipType relationshipType)
        {
            m_RelationshipType = relationshipType;
        }

        public RelationshipType RelationshipType
        {
            get { return m_RelationshipType; }
        }
    }
}
