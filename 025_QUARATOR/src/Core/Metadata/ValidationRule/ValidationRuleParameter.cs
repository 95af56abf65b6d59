/*
 * Holds one positional value for a validation message. It never returns null and raises a change
 * notification on every assignment.
 */
using System.Linq.Expressions;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;

namespace QUARATOR.Core.Metadata.ValidationRule
{
	/// <summary>
	/// Параметр сообщения с результатом проверки.
	/// </summary>
	internal class ValidationRuleParameter : ObservableObject
	{
        private string m_Value;
        public string Value
        {
            get
            {
                // A null value is read back as empty, so serializing can append it directly.
                return m_Value ?? string.Empty;
            }
            set
            {
                m_Value = value;
                RaisePropertyChanged<string>(() => Value);
            }
        }
	}
}
