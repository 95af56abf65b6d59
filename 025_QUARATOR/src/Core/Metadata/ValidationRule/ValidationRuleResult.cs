/*
 * Represents one message entry of a validation rule: an error level, a typical-error code, and
 * positional parameters that fill that code's template. The parameter list is built lazily from
 * the template that the environment's typical-error manager returns, with one parameter per '^'
 * separator. When the code changes, the list is rebuilt and old values are kept by position.
 * Entries are written to and read from XML under their owning rule, and ErrorMessage passes the
 * '^'-joined values to the manager for formatting.
 */
using System.Text;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.Business.TypeManager;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Threading;
using QUARATOR.Core;

namespace QUARATOR.Core.Metadata.ValidationRule
{
	internal class ValidationRuleResult : RBaseObject, IBDObjectReference
	{
		private IValidationRule m_ValidationRule;

		/// <summary>
		/// Shared by all instances and filled from the ErrorLevel enum on first access.
		/// </summary>
		private static IDictionary<ErrorLevel, string> g_ErrorLevels;

		private ErrorLevel m_ErrorLevel;

		private string m_ErrorCode;

		private ReadOnlyCollection<ValidationRuleParameter> m_Parameters;

		internal ValidationRuleResult(IValidationRule validationRule)
		{
			_IsLoad = true;
			// Every result needs an owning rule; a null rule throws ArgumentNullException.
			if (validationRule == null)
			{
				throw new ArgumentNullException("validationRule");
			}
			m_ValidationRule = validationRule;
		}

		public decimal ID
		{
			get;
			set;
		}

		public long TypeID
		{
			get;
			set;
		}

		public ErrorLevel ErrorLevel
		{
			get
			{
				return m_ErrorLevel;
			}
			set
			{
				m_ErrorLevel = value;
				NotifyPropertyChanged(() => ErrorLevel);
			}
		}

		public IDictionary<ErrorLevel, string> ErrorLevels
		{
			get
			{
				if (g_ErrorLevels == null)
				{
					g_ErrorLevels = EnumUtility.GetDictionary<ErrorLevel>();
				}
				return g_ErrorLevels;
			}
		}

		public string Template
		{
			get
			{
				string errorCode = ErrorCode;
				ITypicalErrorManager typicalErrorManager = REnvironment.Current.SystemPreferences.TypicalErrorManager;
				ITypicalError typicalError = typicalErrorManager.GetTypicalError(errorCode);
				return typicalError.Template;
			}
		}

		public string ErrorCode
		{
			get
			{
				// An unset or whitespace code reads as "TEXT", so Template and ErrorMessage always
				// have a code to look up.
				if (!string.IsNullOrWhiteSpace(m_ErrorCode))
				{
					return m_ErrorCode;
				}
				return "TEXT";
			}
			set
			{
				m_ErrorCode = value;
				// The old list is swapped out atomically. Parameters then builds a list for the
				// new template, and values are copied by index up to the shorter length. For
				// example, 3 old values copied into a 2-parameter template keep the first 2.
				ReadOnlyCollection<ValidationRuleParameter> readOnlyCollection = Interlocked.Exchange(ref m_Parameters, null);
				if (readOnlyCollection != null)
				{
					for (int i = 0; i < Math.Min(readOnlyCollection.Count, Parameters.Count); i++)
					{
						Parameters[i].Value = readOnlyCollection[i].Value;
					}
				}
				NotifyPropertyChanged(() => ErrorCode);
				NotifyPropertyChanged(() => Parameters);
			}
		}

		public IValidationRule ValidationRule => m_ValidationRule;

		public ReadOnlyCollection<ValidationRuleParameter> Parameters
		{
			get
			{
				if (m_Parameters == null)
				{
					// The parameter count equals the number of '^' separators: a template that
					// splits into 3 pieces gives 2 parameters. The template is read outside the
					// lock, and the null check is repeated inside it so that only one thread
					// builds the list.
					string[] array = Template.Split('^');
					using (Lock())
					{
						if (m_Parameters == null)
						{
							List<ValidationRuleParameter> list = new List<ValidationRuleParameter>();
							for (int i = 0; i < array.Length; i++)
							{
								if (i > 0)
								{
									ValidationRuleParameter validationRuleParameter = new ValidationRuleParameter();
									list.Add(validationRuleParameter);
								}
							}
							m_Parameters = list.AsReadOnly();
						}
					}
				}
				return m_Parameters;
			}
		}

		internal string SerializedParameters
		{
			get
			{
				StringBuilder stringBuilder = new StringBuilder();
				ReadOnlyCollection<ValidationRuleParameter> parameters = Parameters;
				// Values are joined with '^', so "a", "" and "c" become "a^^c".
				for (int i = 0; i < parameters.Count; i++)
				{
					if (i > 0)
					{
						stringBuilder.Append('^');
					}
					stringBuilder.Append(parameters[i].Value);
				}
				return stringBuilder.ToString();
			}
		}

		public string ErrorMessage
		{
			get
			{
				ITypicalErrorManager typicalErrorManager = REnvironment.Current.SystemPreferences.TypicalErrorManager;
				return typicalErrorManager.GetText(ErrorCode, SerializedParameters);
			}
		}

		protected override XmlNode VirtAppendToXML(XmlNode parent)
		{
			XmlDocument ownerDocument = parent.OwnerDocument;
			XmlElement xmlElement = ownerDocument.CreateElement(GetType().Name);
			parent.AppendChild(xmlElement);
			XmlAttribute xmlAttribute = ownerDocument.CreateAttribute("id");
			xmlAttribute.Value = Convert.ToInt64(ID).ToString();
			xmlElement.Attributes.Append(xmlAttribute);
			xmlAttribute = ownerDocument.CreateAttribute("level");
			xmlAttribute.Value = ErrorLevel.ToString();
			xmlElement.Attributes.Append(xmlAttribute);
			// Because ErrorCode falls back to "TEXT", this attribute is always written.
			if (!string.IsNullOrWhiteSpace(ErrorCode))
			{
				xmlAttribute = ownerDocument.CreateAttribute("errorCode");
				xmlAttribute.Value = ErrorCode;
				xmlElement.Attributes.Append(xmlAttribute);
			}
			if (Parameters.Count > 0)
			{
				XmlElement xmlElement2 = ownerDocument.CreateElement("Parameters");
				xmlElement.AppendChild(xmlElement2);
				foreach (ValidationRuleParameter parameter in Parameters)
				{
					XmlElement xmlElement3 = ownerDocument.CreateElement("Parameter");
					IAttribute attribute = parameter as IAttribute;
					if (attribute != null)
					{
						xmlAttribute = ownerDocument.CreateAttribute("attribute");
						xmlAttribute.Value = ((!string.IsNullOrWhiteSpace(attribute.ShortName)) ? attribute.ShortName : attribute.Name);
						xmlElement3.Attributes.Append(xmlAttribute);
					}
					else
					{
						// An empty value produces an empty Parameter element, which keeps the
						// element positions aligned for loading.
						string text = parameter.Value.ToString();
						if (!string.IsNullOrWhiteSpace(text))
						{
							XmlCDataSection newChild = ownerDocument.CreateCDataSection(text);
							xmlElement3.AppendChild(newChild);
						}
					}
					xmlElement2.AppendChild(xmlElement3);
				}
			}
			return xmlElement;
		}

		protected override void VirtLoadFromXML(XmlNode parentNode)
		{
			// Each attribute is optional, and a missing one leaves the current value. The level is
			// parsed case-insensitively.
			XmlAttribute xmlAttribute = parentNode.Attributes["id"];
			if (xmlAttribute != null)
			{
				ID = Convert.ToDecimal(xmlAttribute.Value);
			}
			xmlAttribute = parentNode.Attributes["level"];
			if (xmlAttribute != null)
			{
				ErrorLevel = (ErrorLevel)Enum.Parse(typeof(ErrorLevel), xmlAttribute.Value, true);
			}
			xmlAttribute = parentNode.Attributes["errorCode"];
			if (xmlAttribute != null)
			{
				// ErrorCode is set before Parameters is read, so the list filled below follows the
				// loaded code's template.
				ErrorCode = xmlAttribute.Value;
			}
			XmlNode xmlNode = parentNode.SelectSingleNode("Parameters");
			if (xmlNode != null)
			{
				XmlNodeList xmlNodeList = xmlNode.SelectNodes("Parameter");
				if (xmlNodeList.Count > 0)
				{
					// Elements are matched by position; an element with no text leaves that
					// parameter empty. Elements beyond the template's parameters are ignored.
					int parameterIndex = 0;
					foreach (XmlNode item in xmlNodeList)
					{
						if (parameterIndex >= Parameters.Count)
						{
							break;
						}
						xmlAttribute = item.Attributes["attribute"];
						if (xmlAttribute == null)
						{
							XmlNode firstChild = item.FirstChild;
							if (firstChild != null)
							{
								Parameters[parameterIndex].Value = firstChild.Value;
							}
						}
						parameterIndex++;
					}
				}
			}
		}
	}
}
