/*
 * Wraps a base domain for an analytical sign used as an expression. Name, description and ID come
 * from the sign; everything about values, types and hierarchy comes from the base domain. The
 * wrapper is always non-standard, sealed and a comparison root. Comparing it with another wrapper
 * of this kind needs comparable base domains and one sign listing the other among its comparable
 * signs. Any other domain is compared only through the base domain. The TypeID and ID setters
 * discard their values.
 */
using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    internal class RTypicalAnalyticalSignDomain : IDomain
    {
        private IDomain m_BaseDomain;
        private RTypicalAnalyticalSignAsExpression m_AnalyticalSign;

        public RTypicalAnalyticalSignDomain(RTypicalAnalyticalSignAsExpression analyticalSign, IDomain baseDomain)
        {
            m_BaseDomain = baseDomain;
            m_AnalyticalSign = analyticalSign;
        }

        #region IDomain Members

        public IDomain BaseDomain
        {
            get { return m_BaseDomain; }
        }

        public RTypicalAnalyticalSignAsExpression AnalyticalSign
        {
            get { return m_AnalyticalSign; }
        }

        #region IDomain Members

        public bool IsStandard
        {
            get { return false; }
        }

        /// <summary>
        /// Parent, Children and AllChildren are those of the base domain.
        /// </summary>
        public IDomain Parent
        {
            get { return BaseDomain.Parent; }
        }

        public bool IsSealed
        {
            get { return true; }
        }

        public string Description
        {
            get { return AnalyticalSign.Comment; }
        }

        public IDomainCollection Children
        {
            get { return BaseDomain.Children; }
        }

        public IDomainCollection AllChildren
        {
            get { return BaseDomain.AllChildren; }
        }

        public QUARATOR.Business.TypeManager.RPrimitiveTypes PrimitiveType
        {
            get { return BaseDomain.PrimitiveType; }
        }

        public bool IsNumber
        {
            get { return BaseDomain.IsNumber; }
        }

        public bool IsSumma
        {
            get { return BaseDomain.IsSumma; }
        }

        public bool IsString
        {
            get { return BaseDomain.IsString; }
        }

        public bool IsDate
        {
            get { return BaseDomain.IsDate; }
        }

        public bool IsBinary
        {
            get { return BaseDomain.IsBinary; }
        }

        public bool IsImage
        {
            get { return BaseDomain.IsImage; }
        }

        public bool IsBoolean
        {
            get { return BaseDomain.IsBoolean; }
        }

        public bool IsStructure
        {
            get { return BaseDomain.IsStructure; }
        }

        public bool IsObject
        {
            get { return BaseDomain.IsObject; }
        }

        public bool HasChildren
        {
            get { return BaseDomain.HasChildren; }
        }

        /// <summary>
        /// Example: two wrappers over the number domain for signs A and B compare true only if A
        /// lists B or B lists A. Against a plain number domain, the result is whatever the base
        /// domain returns.
        /// </summary>
        public bool IsComparableWith(IDomain domain)
        {
            RTypicalAnalyticalSignDomain asDomain = domain as RTypicalAnalyticalSignDomain;
            bool result = false;
            if (asDomain != null)
            {
                result = BaseDomain.IsComparableWith(asDomain.BaseDomain);
                if (result)
                {
                    // A's list is checked first, then B's, so the result does not depend on which
                    // side is asked.
                    result = AnalyticalSign.ComparableAnalyticalSigns.Contains((RTypicalAnalyticalSign)asDomain.AnalyticalSign);
                    if (!result)
                    {
                        result = asDomain.AnalyticalSign.ComparableAnalyticalSigns.Contains((RTypicalAnalyticalSign)AnalyticalSign);
                    }
                }
            }
            else
            {
                result = BaseDomain.IsComparableWith(domain);
            }
            return result;
        }

        public bool IsComparableRoot
        {
            get { return true; }
        }

        public ICollection<INamedValueDescription> StructureElements
        {
            get { return BaseDomain.StructureElements; }
        }
        #endregion

        #region IHavePossibleValues Members

        public bool HasPossibleValues
        {
            get { return BaseDomain.HasPossibleValues; }
        }

        public INamedValueCollection PossibleValues
        {
            get { return BaseDomain.PossibleValues; }
        }

        public INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            return BaseDomain.GetPossibleValues(parameters);
        }

        #endregion
        #endregion

        #region INamed Members

        public string Name
        {
            get { return AnalyticalSign.Name; }
        }

        #endregion

        #region IBDObjectReference Members

        public long TypeID
        {
            get
            {
                return BaseDomain.TypeID;
            }
            // Ignored; the type always comes from the base domain.
            set
            {
            }
        }

        public decimal ID
        {
            get
            {
                return AnalyticalSign.ID;
            }
            // Ignored; the ID always comes from the sign.
            set
            {
            }
        }

        #endregion
    }
}
