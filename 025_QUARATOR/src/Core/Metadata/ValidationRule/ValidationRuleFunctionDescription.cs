/*
 * Describes a function offered to the condition builder: a variable description that carries a
 * parameter list, a presentation type and tags. The tags are fixed to ExpressionBuilder, the bit
 * TreeConditionValidationRule filters functions by. Two function descriptions are comparable when
 * the base comparison holds and their parameters match pairwise, in the same count and order.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Localization;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.ValidationRule
{
    class ValidationRuleFunctionDescription : VariableDescription, IFunctionDescription
    {
        /// <summary>
        /// Tags has no setter, so every instance reports ExpressionBuilder and passes the condition
        /// builder's tag filter.
        /// </summary>
        FunctionTags _tags = FunctionTags.ExpressionBuilder;

        protected override void Initialize()
        {
            base.Initialize();
            // After base initialization the presentation defaults to PrefixStandard; it can be set
            // afterwards.
            FunctionType = FunctionPresentationType.PrefixStandard;
        }

        public bool IsParams { get; set; }

        public bool IsFirstArgumentOnLeft { get; set; }

        private IList<INamedValueDescription> m_Parameters;
        public IList<INamedValueDescription> Parameters
        {
            get
            {
                // The list is created on first read, so Parameters never returns null and callers
                // can add to it directly.
                if (m_Parameters == null)
                {
                    m_Parameters = new List<INamedValueDescription>();
                }
                return m_Parameters;
            }
        }
        public FunctionPresentationType FunctionType { get; set; }

        public FunctionTags Tags
        {
            get
            {
                return _tags;
            }
        }

        public override bool IsComparableWith(INamedValueDescription namedValueDescription)
        {
            // When the other description is not a function, only the base result counts. Otherwise
            // the parameter counts must be equal and each pair comparable. For example, (number,
            // string) against (number, string) passes if both pairs do, while 2 parameters against
            // 3 fails.
            bool result = base.IsComparableWith(namedValueDescription);
            if (result)
            {
                IFunctionDescription param = namedValueDescription as IFunctionDescription;
                if (param != null)
                {
                    result = Parameters.Count == param.Parameters.Count;
                    if (result)
                    {
                        for (int i = 0; i < Parameters.Count; i++)
                        {
                            result = Parameters[i].IsComparableWith(param.Parameters[i]);
                            if (!result)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        public ICollection<IAttributeValue> AttributeValues
        {
            get { throw new NotImplementedException(); }
        }

        public ICollection<INamedValue> Values
        {
            get { throw new NotImplementedException(); }
        }

        public IAttributeValue this[IAttribute attribute]
        {
            get { throw new NotImplementedException(); }
        }

        public System.ComponentModel.AttributeCollection GetAttributes()
        {
            throw new NotImplementedException();
        }

        public string GetClassName()
        {
            throw new NotImplementedException();
        }

        public string GetComponentName()
        {
            throw new NotImplementedException();
        }

        public System.ComponentModel.TypeConverter GetConverter()
        {
            throw new NotImplementedException();
        }

        public System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            throw new NotImplementedException();
        }

        public System.ComponentModel.PropertyDescriptor GetDefaultProperty()
        {
            throw new NotImplementedException();
        }

        public object GetEditor(Type editorBaseType)
        {
            throw new NotImplementedException();
        }

        public System.ComponentModel.EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            throw new NotImplementedException();
        }

        public System.ComponentModel.EventDescriptorCollection GetEvents()
        {
            throw new NotImplementedException();
        }

        public System.ComponentModel.PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            throw new NotImplementedException();
        }

        public System.ComponentModel.PropertyDescriptorCollection GetProperties()
        {
            throw new NotImplementedException();
        }

        public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            throw new NotImplementedException();
        }
    }

}
