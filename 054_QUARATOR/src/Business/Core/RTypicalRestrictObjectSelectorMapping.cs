/*
 * Pairs one parameter of the running report or operation with an expression for a member's object
 * selector. The parameter name is fixed at creation, while the expression can be edited and raises
 * a change event. Validation asks the owning selector for its current report and for its member's
 * type to check both values.
 */
using System;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;
using System.Linq;

namespace QUARATOR.Business.Core
{
    internal class RTypicalRestrictObjectSelectorMapping : RBaseObject, ITypicalRestrictObjectSelectorMapping
    {
        private string m_ParameterName;
        private string m_Expression;
        /// <summary>
        /// The owning selector supplies IsReport and the running report, and through its member the
        /// type used to check Expression.
        /// </summary>
        private RTypicalRestrictObjectSelector m_Owner;

        public RTypicalRestrictObjectSelectorMapping(
            RTypicalRestrictObjectSelector owner, string parameterName, string expression)
        {
            m_Owner = owner;

            m_ParameterName = parameterName;
            m_Expression = expression;
        }

        [QUARATOR.Core.Metadata.Reflection.RValidateProperty]
        public string ParameterName
        {
            get
            {
                return m_ParameterName;
            }
        }

        [QUARATOR.Core.Metadata.Reflection.RValidateProperty]
        public string Expression
        {
            get { return m_Expression; }
            set
            {
                m_Expression = value;
                RaisePropertyChanged(() => Expression);
            }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errorColl = base.VirtCheckValue(propName, propValue);

            // Both checks apply only to report selectors; for an operation selector no errors are
            // added here.
            if (m_Owner.IsReport)
            {
                if (String.Compare(propName, GetPropertyName(() => ParameterName), true) == 0)
                {
                    IReport report = m_Owner.RunningObject2 as IReport;

                    if (report.Parameters != null)
                    {
                        // Matching is exact, case included, and SingleOrDefault throws if the
                        // report lists a name twice; no match adds an error naming the report and
                        // the parameter.
                        IReportParameter resolvedParam = report.Parameters
                            .SingleOrDefault(mappingItem => mappingItem.Name == ParameterName);

                        if (resolvedParam == null)
                        {
                            errorColl.Add(new RError(
                                RError.TEXT,
                                String.Format("В отчете '{0}' не найден параметр '{1}'", report.ShortName, ParameterName)));
                        }
                    }
                }
                else if (String.Compare(propName, GetPropertyName(() => Expression), true) == 0 &&
                    !String.IsNullOrWhiteSpace(Expression))
                {
                    // The expression is treated as an attribute short name of the member's type:
                    // Expression X passes only if that type has an attribute with short name X,
                    // and a member without a type is not checked.
                    IType memberType = m_Owner.TypicalRestrictMember.MemberTypeObject as IType;

                    if (memberType != null)
                    {
                        IAttribute attr = memberType.AllAttributes.FindByShortName(Expression);

                        if (attr == null)
                        {
                            errorColl.Add(new RError(
                                RError.TEXT,
                                String.Format("В типе '{0}' не найден атрибут '{1}'", memberType.Name, Expression)));
                        }
                    }
                }
            }

            return errorColl;
        }
    }
}
