/*
 * Base class for per-attribute visibility and mandatory restrictions, with a shared empty instance
 * and a simple named result object. AttributePropertyModifier answers both restriction interfaces
 * through overridable methods that default to visible and not mandatory. It is never saved,
 * deleted or written to XML. A modifier is inherited by cloning it and pointing the copy at the
 * destination attribute.
 */
using System;
using System.Xml;

using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
    class AttributePropertyModifierResult : RObject
    {
        internal AttributePropertyModifierResult(decimal id, String name)
            : base(id, name)
        {
            _IsLoad = true;
        }
    }

    internal class AttributePropertyModifier : RBaseObject, IVisibilityRestriction, IMandatoryRestriction
    {
        static AttributePropertyModifier m_Empty;
        private IAttribute m_Attribute;

        internal AttributePropertyModifier(IAttribute attribute)
        {
            _IsLoad = true;
            m_Attribute = attribute;
        }

        /// <summary>
        /// Created on first access and reused afterwards; IsEmpty is true for this instance.
        /// </summary>
        public static AttributePropertyModifier Empty
        {
            get 
            {
                if (m_Empty == null)
                    m_Empty = new AttributePropertyModifierEmpty();

                return m_Empty;
            }
        }

        public virtual bool IsEmpty
        {
            get 
            {
                return false;
            }
        }

        protected override void VirtDelete(QUARATOR.Common.IRSaveProvider pConnection)
        {
            
        }

        public override bool NeedToSave
        {
            get { return false; }
        }

        public IAttribute Attribute
        {
            get { return this.m_Attribute; }
            internal set { m_Attribute = value; }
        }

        /// <summary>
        /// Calls the virtual copy so subclasses can override how the inherited copy is built.
        /// </summary>
        internal AttributePropertyModifier CreateInheritedCopyFor(RMetadataObject dest)
        {
            return VirtCreateInheritedCopyFor(dest);
        }

        protected override System.Xml.XmlNode VirtAppendToXML(System.Xml.XmlNode parent)
        {
            return null;
        }

        /// <summary>
        /// dest must be an IAttribute or the cast throws InvalidCastException; the clone keeps this
        /// modifier's state but is bound to dest.
        /// </summary>
        protected virtual AttributePropertyModifier VirtCreateInheritedCopyFor(RMetadataObject dest)
        {
            IAttribute attr = (IAttribute)dest;
            AttributePropertyModifier apm = (AttributePropertyModifier)this.Clone();
            apm.Attribute = attr;
            return apm;
        }

        protected virtual bool GetVisibilityResult(IObjectReference obj, Object context, IAttributeValue contextValue)
        {
            return true;
        }

        protected virtual bool GetMandatoryResult(IObjectReference obj, Object context, IAttributeValue contextValue)
        {
            return false;
        }

        /// <summary>
        /// Each interface's GetResult goes to its own virtual, so one object serves both
        /// restrictions with separate answers.
        /// </summary>
        bool IVisibilityRestriction.GetResult(IObjectReference obj, Object context, IAttributeValue contextValue)
        {
            return GetVisibilityResult(obj, context, contextValue);
        }

        bool IMandatoryRestriction.GetResult(IObjectReference obj, Object context, IAttributeValue contextValue)
        {
            return GetMandatoryResult(obj, context, contextValue);
        }

        /// <summary>
        /// The default returns null, meaning no attributes are listed.
        /// </summary>
        public virtual IAttributeCollection GetDependsFromAttributes()
        {
            return null;
        }        
    }

    /// <summary>
    /// Has no attribute and reports IsEmpty true; it keeps the base defaults of visible and not
    /// mandatory.
    /// </summary>
    internal class AttributePropertyModifierEmpty : AttributePropertyModifier
    {
        internal AttributePropertyModifierEmpty()
            : base(null)
        { }

        public override bool IsEmpty
        {
            get
            {
                return true;
            }
        }
    }
}
