/*
 * Serves as the base for restrictions that limit an attribute to a set of values. It keeps the
 * IsEditable and IsMultiSelection flags, which are saved as XML attributes, and a cache field,
 * m_PossibleValues, that subclasses fill. Every public way of getting possible values funnels into
 * the virtual GetPossibleValues(parameters). TryCheckValue compares each non-null item of a value
 * list against those possible values and adds a warning for each item it cannot find.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Core.Metadata.ValueRestriction
{
    internal abstract class MultiValueRestriction : ValueRestriction, IMultiValueRestriction
    {
        /// <summary>
        /// Cache slot shared with subclasses; null means the values have not been built yet or have
        /// been invalidated.
        /// </summary>
        protected INamedValueCollection m_PossibleValues = null;

        internal MultiValueRestriction(IAttribute attribute)
            : base(attribute)
        {
        }

        #region IMultiValueRestriction

        public bool IsEditable { get; set; }

        public bool IsMultiSelection { get; set; }

        /// <summary>
        /// Passes null parameters, so values that depend on other attributes get no parameter
        /// values through this property.
        /// </summary>
        public INamedValueCollection PossibleValues
        {
            get { return GetPossibleValues((ICollection<INamedValue>)null); }
        }

        /// <summary>
        /// completeCollection is ignored; only parameters reach the virtual overload.
        /// </summary>
        public INamedValueCollection GetPossibleValues(INamedValueCollection completeCollection, ICollection<INamedValue> parameters)
        {
            return GetPossibleValues(parameters);
        }

        /// <summary>
        /// Returns true whether or not any values actually exist.
        /// </summary>
        public bool HasPossibleValues
        {
            get { return true; }
        }

        /// <summary>
        /// The base returns null. TryCheckValue treats null as "no list", so a subclass that does
        /// not override this produces no warnings.
        /// </summary>
        public virtual INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            return null;
        }

        #endregion


        /// <summary>
        /// A missing attribute leaves the current flag unchanged. Boolean.Parse accepts only "True"
        /// or "False", in any letter case.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlAttribute curAttr;
            curAttr = node.Attributes["IsEditable"];
            if (curAttr != null)
                IsEditable = Boolean.Parse(curAttr.Value);

            curAttr = node.Attributes["IsMultiSelection"];
            if (curAttr != null)
                IsMultiSelection = Boolean.Parse(curAttr.Value);
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode me = base.VirtAppendToXML(parent);

            XmlDocument doc = parent.OwnerDocument;
            XmlAttribute curAttr;
            // Flags are written only when true, so a false flag is simply absent and loading keeps
            // the default.
            if (IsEditable)
            {
                curAttr = doc.CreateAttribute("IsEditable");
                curAttr.Value = IsEditable.ToString();
                me.Attributes.Append(curAttr);
            }

            if (IsMultiSelection)
            {
                curAttr = doc.CreateAttribute("IsMultiSelection");
                curAttr.Value = IsMultiSelection.ToString();
                me.Attributes.Append(curAttr);
            }

            return me;
        }

        /// <summary>
        /// Returns null for a null value list; otherwise it returns a collection that may be empty
        /// and holds warnings only. The caller's possible values are copied when non-empty. If they
        /// are not, they are fetched on the first non-null item from the values this attribute
        /// depends on in attrVal.
        /// </summary>
        public override IErrorCollection TryCheckValue(IObjectReference contextObject, ICollection<INamedValue> possibleValues, IList value, IAttributeValue attrVal)
        {
            IErrorCollection errors = null;

            if (value != null)
            {
                errors = new RErrorCollection();
                ICollection<INamedValue> possibleValuesDependent = null;
                ICollection<INamedValue> PossibleValuesInner = null;

                if (possibleValues != null && possibleValues.Count > 0)
                    PossibleValuesInner = new List<INamedValue>(possibleValues);

                foreach (object curr in value)
                {
                    if (curr == null)
                        continue;

                    // After a successful fetch the list is reused for later items. If
                    // GetPossibleValues returns null, the fetch is repeated for the next item.
                    if (PossibleValuesInner == null)
                    {
                        possibleValuesDependent = Attribute.GetValuesDependsFromAttributes_PossibleValues(contextObject, attrVal);
                        PossibleValuesInner = GetPossibleValues(possibleValuesDependent);
                    }

                    // Если это не редактируемое перечисление, проверить что значение есть в списке допустимых
                    NamedValue TestedValue = new AttributeNamedValue(Attribute, curr, String.Empty);

                    // An editable restriction accepts any value, so Found starts true and the
                    // lookup loop is skipped.
                    bool Found = IsEditable; // Редактируемое значение всегда корректное
                    // Ignore becomes false only once the list yields an entry, so a missing or
                    // empty list never produces a warning.
                    bool Ignore = true;

                    // только для фиксированного списка
                    if (!Found && PossibleValuesInner != null)
                    {
                        string CurrStr = Convert.ToString(curr);
                        foreach (INamedValue val in PossibleValuesInner)
                        {
                            Ignore = false; // Нет смысле применять проверку если в списке есть хотя бы одно значение
                            // ПРоверка как строку без учета регистра
                            if (Attribute.IsString)
                            {
                                if (String.Compare(Convert.ToString(val.Value), CurrStr, true) == 0)
                                {
                                    Found = true;
                                    break;
                                }
                                else
                                    continue;
                            }

                            // Такая же проверка с учетом MCOD
                            NamedValue candidate = new AttributeNamedValue(Attribute, val.Value, String.Empty);
                            if (TestedValue.Value.Equals(candidate.Value))
                            {
                                Found = true;
                                break;
                            }
                        }
                    }

                    // The message is a warning, not an error, and names the value, the attribute
                    // and its type declaration.
                    if (!Found && !Ignore)
                        errors.Add(new RWarning("TEXT", String.Format("Значение '{0}' не найдено среди допустимых значений для '{1}' типа '{2}'", curr, Attribute.Name, Attribute.TypeDeclaration.Name)));
                }
            }

            return errors;
        }
    }
}
