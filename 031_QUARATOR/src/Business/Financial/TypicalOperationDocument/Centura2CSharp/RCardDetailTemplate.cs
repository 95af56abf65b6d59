/*
 * Holds one card-statement template of a financial accounting scheme: the statement source, up to
 * four sum references, how the statement content is found and how the P003 code is found. Each sum
 * reference lives in an object field that holds either a name string, as loaded from a row, or an
 * RFinSummOld found lazily by that name in the scheme's SummCollection. The name properties read
 * either form. VirtLoad fills the object from a data row, VirtSave sends it to the insert or
 * update service and VirtDelete to the delete service, all keyed by the scheme's BalanceBaseID and
 * the template number. The content method and content text travel to storage packed into one
 * "method:text" string.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

using Common = QUARATOR.Common;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
	/// <summary>
	/// Шаблона формирования реквизитов карточки
	/// </summary>
	internal class RCardDetailTemplate : RFinancialAccountingSxemaChildObject
	{
		#region Конструктор

		public RCardDetailTemplate(RFinancialAccountingSxema baseDocument)
			: base(baseDocument)
		{
			_IsLoad = true;
		}

		#endregion //Конструктор

		#region Поля

		/// <summary>
		/// Backing field of TemplateNumber; SimpleEquals also compares templates directly on this
		/// value.
		/// </summary>
		private int m_ID;

		private RCardDetailSource m_CardDetailSource;
		/// <summary>
		/// Each of the four sum fields holds a name string (after a name setter or VirtLoad), an
		/// RFinSummOld (after the object setter or a lookup), or null, so every reader tests the
		/// type first.
		/// </summary>
		private object m_TransactionSumma;
		private object m_CardSumma;
		private object m_TransactionTaxSumma;
		private object m_ConvertationTaxSumma;

		private RCardDetailContentEvaluationMethod m_CardDetailContentEvaluationMethod;
		private string m_CardDetailContent;

		private RCardP003CodeEvaluationMethod m_CardP003CodeEvaluationMethod;
		private string m_CardP003CodeEvaluationExpression;
		/// <summary>
		/// Kept whatever the method is, but CardP003Code reports -1 instead of it unless the method
		/// is ExactCode.
		/// </summary>
		private int m_CardP003Code;

		#endregion //Поля

		#region Свойства
	
		/// <summary>
		/// Номер шаблона выписки по карте
		/// Используется при формировании порядка выполнения проводок
		/// </summary>
		[RSavedProperty("T68UNUM")]
		public Int32 TemplateNumber
		{
			get { return m_ID; }
			set
			{
				m_ID = value;
				RaisePropertyChanged(() => TemplateNumber);
			}
		}

		/// <summary>
		/// Тип выписки
		/// </summary>
		[RSavedProperty("T68OTYP")]
		public RCardDetailSource CardDetailSource
		{
			get { return m_CardDetailSource; }
			set
			{
				m_CardDetailSource = value;
				RaisePropertyChanged(() => CardDetailSource);
			}
		}

		/// <remarks>
		/// Задается вычисляемой константой
		/// m_TransactionSumma - значение поля.
		/// </remarks>
		public RFinSummOld TransactionSumma
		{
			get
			{
				// Resolves a stored name once: the string in the field is replaced by the lookup
				// result, so later reads skip the lookup. If FindByName yields null, the field
				// becomes null and TransactionSummaName then returns null as well.
				if (!(m_TransactionSumma is RFinSummOld))
				{
					string transactionSummaName = m_TransactionSumma as string;
					if (!string.IsNullOrEmpty(transactionSummaName))
					{
						RFinSummOld summa = this.FinancialAccountingSxema.SummCollection.FindByName(transactionSummaName);
						m_TransactionSumma = summa;
					}
				}

				// A null or empty name falls through to here and yields null.
				return m_TransactionSumma as RFinSummOld;
			}
			set
			{
				m_TransactionSumma = value;
				NotifyPropertyChanged(() => TransactionSumma);
				// The name is derived from the same field, so bindings to both properties are told
				// of the change.
				NotifyPropertyChanged(() => TransactionSummaName);
			}
		}

		/// <summary>
		/// Сумма операци
		/// </summary>
		[RSavedProperty("T68SATR")]
		public string TransactionSummaName
		{
			get
			{
                // Reads the raw field without triggering the lookup, so saving and validation see
                // a loaded name even if it was never resolved. A resolved sum contributes its Name
                // instead.
                RFinSummOld transactionSumma = m_TransactionSumma as RFinSummOld;
                String transactionSummaName = m_TransactionSumma as string;

                return (transactionSumma == null ? transactionSummaName : transactionSumma.Name);
				
			}
			// Stores the string as is and raises no change notification; VirtLoad fills the field
			// through this setter.
			set { m_TransactionSumma = value; }
		}

		/// <remarks>
		/// Задается вычисляемой константой
		/// m_CardSumma - значение поля.
		/// </remarks>
		public RFinSummOld CardSumma
		{
			get
			{
				// Same lazy name-to-object resolution as TransactionSumma, against the scheme's
				// SummCollection.
				if (!(m_CardSumma is RFinSummOld))
				{
					string cardSummaName = m_CardSumma as string;
					if (!string.IsNullOrEmpty(cardSummaName))
					{
						RFinSummOld summa = this.FinancialAccountingSxema.SummCollection.FindByName(cardSummaName);
						m_CardSumma = summa;
					}
				}
				return m_CardSumma as RFinSummOld;
			}
			set
			{
				m_CardSumma = value;
				NotifyPropertyChanged(() => CardSumma);
				NotifyPropertyChanged(() => CardSummaName);
			}
		}

		/// <summary>
		/// Сумма по карте
		/// </summary>
		[RSavedProperty("T68SACD")]
		public string CardSummaName
		{
			get
			{
				RFinSummOld cardSumma = m_CardSumma as RFinSummOld;
				String cardSummaName = m_CardSumma as string;

				return (cardSumma == null ? cardSummaName : cardSumma.Name);
			}
			set { m_CardSumma = value; }
		}

		/// <remarks>
		/// Задается вычисляемой константой
		/// m_TransactionTaxSumma - значение поля.
		/// </remarks>
		public RFinSummOld TransactionTaxSumma
		{
			get
			{
				if (!(m_TransactionTaxSumma is RFinSummOld))
				{
					string transactionTaxSummaName = m_TransactionTaxSumma as string;
					if (!string.IsNullOrEmpty(transactionTaxSummaName))
					{
						RFinSummOld summa = this.FinancialAccountingSxema.SummCollection.FindByName(transactionTaxSummaName);
						m_TransactionTaxSumma = summa;
					}
				}

				return m_TransactionTaxSumma as RFinSummOld;
			}
			set
			{
				m_TransactionTaxSumma = value;
				NotifyPropertyChanged(() => TransactionTaxSumma);
				NotifyPropertyChanged(() => TransactionTaxSummaName);
			}
		}

		/// <summary>
		/// Сумма комиссионного сбора за проведение операции
		/// </summary>
		[RSavedProperty("T68SCM1")]
		public string TransactionTaxSummaName
		{
			get
			{
				RFinSummOld transactionTaxSumma = m_TransactionTaxSumma as RFinSummOld;
				String transactionTaxSummaName = m_TransactionTaxSumma as string;

				return (transactionTaxSumma == null ? transactionTaxSummaName : transactionTaxSumma.Name);
			}
			// Notifies only the name; bindings to TransactionTaxSumma are not re-notified by this
			// setter.
			set { m_TransactionTaxSumma = value; NotifyPropertyChanged(() => TransactionTaxSummaName); }
		}

		/// <remarks>
		/// Задается вычисляемой константой
		/// m_ConvertationTaxSumma - значение поля.
		/// </remarks>
		public RFinSummOld ConvertationTaxSumma
		{
			get
			{
				if (!(m_ConvertationTaxSumma is RFinSummOld))
				{
					string convertationTaxSummaName = m_ConvertationTaxSumma as string;
					if (!string.IsNullOrEmpty(convertationTaxSummaName))
					{
						RFinSummOld summa = this.FinancialAccountingSxema.SummCollection.FindByName(convertationTaxSummaName);
						m_ConvertationTaxSumma = summa;
					}
				}

				return m_ConvertationTaxSumma as RFinSummOld;
			}
			set
			{
				m_ConvertationTaxSumma = value;
				NotifyPropertyChanged(() => ConvertationTaxSumma);
				NotifyPropertyChanged(() => ConvertationTaxSummaName);
			}
		}

		/// <summary>
		/// Сумма комиссионного сбора за конвертацию
		/// </summary>
		[RSavedProperty("T68SCM2")]
		public string ConvertationTaxSummaName
		{
			get
			{
				RFinSummOld convertationTaxSumma = m_ConvertationTaxSumma as RFinSummOld;
				String convertationTaxSummaName = m_ConvertationTaxSumma as string;

				return (convertationTaxSumma == null ? convertationTaxSummaName : convertationTaxSumma.Name);
			}
			set { m_ConvertationTaxSumma = value; NotifyPropertyChanged(() => ConvertationTaxSummaName); }
		}

		/// <summary>
		/// Способ определения содержания выписки по карте
		/// </summary>
		[RValidateProperty]
		public RCardDetailContentEvaluationMethod CardDetailContentEvaluationMethod
		{
			get { return m_CardDetailContentEvaluationMethod; }
			set
			{
				// The content text and both content flags derive from the method, so each
				// dependent property is re-notified.
				m_CardDetailContentEvaluationMethod = value;

				NotifyPropertyChanged(() => CardDetailContentEvaluationMethod);
				NotifyPropertyChanged(() => IsCardDetailContentEmpty);

				NotifyPropertyChanged(() => CardDetailContent);

				NotifyPropertyChanged(() => IsCardDetailContentConstant);
				NotifyPropertyChanged(() => IsCardDetailContentSignValue);
			}
		}

		/// <summary>
		/// True for any method value other than Constant and AnalitycalSignValue, for example one
		/// not named in the switch below.
		/// </summary>
		public Boolean IsCardDetailContentEmpty
		{
			get
			{
				Boolean retVal = true;
				switch (CardDetailContentEvaluationMethod)
				{
					case RCardDetailContentEvaluationMethod.Constant:
						retVal = false;
						break;
					case RCardDetailContentEvaluationMethod.AnalitycalSignValue:
						retVal = false;
						break;
				}

				return retVal;
			}
		}

		public Boolean IsCardDetailContentConstant
		{
			get { return CardDetailContentEvaluationMethod == RCardDetailContentEvaluationMethod.Constant; }
		}

		public Boolean IsCardDetailContentSignValue
		{
			get { return CardDetailContentEvaluationMethod == RCardDetailContentEvaluationMethod.AnalitycalSignValue; }
		}

		[RValidateProperty]
		public String CardDetailContent
		{
			get
			{
				// For a method without content, reads give an empty string while the field keeps
				// its text, so switching back to a content method brings the old text back.
				String retVal = String.Empty;
				if (!IsCardDetailContentEmpty)
				{
					retVal = m_CardDetailContent;
				}

				return retVal;
			}
			set
			{
				m_CardDetailContent = value;
				NotifyPropertyChanged(() => CardDetailContent);
			}
		}

		/// <summary>
		/// Содержание выписки по карте - комплексное свойство, хранящее операцию и результат
		/// </summary>
		[RSavedProperty("T68CONT")]
		private String CardDetailContentExpr
		{
			// Packs the method's integer value and the visible content. For example, a method
			// whose value is 2 with content "ABC" gives "2:ABC", and a method without content
			// gives only the number and a colon.
			get
			{
				StringBuilder result = new StringBuilder();

				result.Append(((int)CardDetailContentEvaluationMethod).ToString());
				result.Append(':');
				result.Append(CardDetailContent);

				return result.ToString();
			}
			set
			{
				// Starts from Constant, so a null or blank stored value leaves the method at
				// Constant and the content unchanged.
				CardDetailContentEvaluationMethod = RCardDetailContentEvaluationMethod.Constant;
				if (!String.IsNullOrWhiteSpace(value))
				{
					// Splits at the first colon only, so content containing colons stays whole:
					// "2:a:b" gives "2" and "a:b". Int32.Parse throws if the part before the colon
					// is not a number.
					string[] delim = value.Split(new[] { ':' }, 2);

					CardDetailContentEvaluationMethod =
						(RCardDetailContentEvaluationMethod)(Int32.Parse(delim[0]));

					if (CardDetailContentEvaluationMethod == RCardDetailContentEvaluationMethod.AnalitycalSignValue)
					{
						// For this method the stored value must contain a colon, because the part
						// after it is read without a length check.
						CardDetailContent = delim[1];
						return;
					}

					// For Constant with no colon, and for any other method, only the method is set
					// and the previous content stays.
					if (CardDetailContentEvaluationMethod == RCardDetailContentEvaluationMethod.Constant
						&& delim.Length > 1)
					{
						// Нет необходимости хранить константу как "Константа:Значение", достаточно Значение
						CardDetailContent = delim[1];
					}
				}
			}
		}

		public RCardP003CodeEvaluationMethod CardP003CodeEvaluationMethod
		{
			get { return m_CardP003CodeEvaluationMethod; }
			set
			{
				// Both P003 getters filter on this method, so they and the expression flag are
				// re-notified.
				m_CardP003CodeEvaluationMethod = value;
				NotifyPropertyChanged(() => CardP003CodeEvaluationMethod);

				NotifyPropertyChanged(() => CardP003CodeEvaluationExpression);
				NotifyPropertyChanged(() => CardP003Code);
                NotifyPropertyChanged(() => IsCardP003CodeEvaluationMethodExpression);
            }
		}
        
        public bool IsCardP003CodeEvaluationMethodExpression
        {
            get { return CardP003CodeEvaluationMethod == RCardP003CodeEvaluationMethod.Expression; }
        }

		[RSavedProperty("T68CRIT")]
		public string CardP003CodeEvaluationExpression
		{
			get
			{
				if (CardP003CodeEvaluationMethod == RCardP003CodeEvaluationMethod.Expression)
				{
					return m_CardP003CodeEvaluationExpression;
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				m_CardP003CodeEvaluationExpression = value;
				NotifyPropertyChanged(() => CardP003CodeEvaluationExpression);
			}
		}

		[RSavedProperty("T68P003")]
		public int CardP003Code
		{
			get
			{
				// -1 stands for "no exact code"; VirtLoad also sets it as the default before it
				// reads the row.
				if (CardP003CodeEvaluationMethod == RCardP003CodeEvaluationMethod.ExactCode)
				{
					return m_CardP003Code;
				}
				else
				{
					return -1;
				}
			}
			set
			{
				m_CardP003Code = value;
				NotifyPropertyChanged(() => CardP003Code);
			}
		}
		#endregion //Свойства

		#region Вызов сервиса
		
		/// <summary>
		/// Удаление
		/// </summary>
		protected override void VirtDelete(IRSaveProvider provider)
		{
			// The stored row is identified by the scheme's BalanceBaseID together with the current
			// TemplateNumber.
			RCardDetailTemplateDeleteService service = new RCardDetailTemplateDeleteService();
			service.TypicalDocumentID = this.FinancialAccountingSxema.BalanceBaseID;
			service.TemplateNumber = this.TemplateNumber;
			service.Execute(provider);
		}

		/// <summary>
		/// Сохранение
		/// </summary>
		protected override void VirtSave(IRSaveProvider provider)
		{
			// An unchanged loaded template is skipped. A template imported from XML always goes
			// through insert, never update, just like a new one.
			if (this.New || this.Changed || this.IsLoadedFromXml)
			{
				RCardDetailTemplateInsertService service = null;

				if (this.New || this.IsLoadedFromXml)
				{
					service = new RCardDetailTemplateInsertService();
				}
				else
				{
					// The update service inherits every insert parameter, so the assignments below
					// fill either service through the base type.
					service = new RCardDetailTemplateUpdateService();
				}

				service.TypicalDocumentID = this.FinancialAccountingSxema.BalanceBaseID;
				service.TemplateNumber = this.TemplateNumber;
				service.CardDetailSource = (int)this.CardDetailSource;
				// The name properties read the raw fields, so a sum name that was never resolved
				// to an object is still saved.
				service.TransactionSummaName = this.TransactionSummaName;
				service.CardSummaName = this.CardSummaName;
				service.TransactionTaxSummaName = this.TransactionTaxSummaName;
				service.ConvertationTaxSummaName = this.ConvertationTaxSummaName;
				service.CardDetailContentExpr = this.CardDetailContentExpr;

				// Only one of the two P003 parameters is filled; the other keeps its null default.
				if (this.CardP003CodeEvaluationMethod == RCardP003CodeEvaluationMethod.Expression)
				{
					service.P003Expression = this.CardP003CodeEvaluationExpression;
				}
				else
				{
					service.P003Code = this.CardP003Code;
				}

				service.Execute(provider);
			}
		}

		/// <summary>
		/// Загрузка
		/// </summary>
		protected override void VirtLoad(IDataRecord row)
		{
			// Goes through the public setters, so notifications run. Sum names are stored as
			// strings and are resolved to sums only when the object property is first read.
			this.TemplateNumber = Convert.ToInt32(row["T68UNUM"]);
			this.CardDetailSource = (RCardDetailSource)Convert.ToInt32(row["T68OTYP"]);
			this.TransactionSummaName = Convert.ToString(row["T68SATR"]);
			this.CardSummaName = Convert.ToString(row["T68SACD"]);
			this.TransactionTaxSummaName = Convert.ToString(row["T68SCM1"]);
			this.ConvertationTaxSummaName = Convert.ToString(row["T68SCM2"]);
			// Unpacks the "method:text" string into the content method and the content text.
			this.CardDetailContentExpr = Convert.ToString(row["T68CONT"]);

			// Reset first, so a row with neither a criteria expression nor a non-null code leaves
			// the code at -1.
			this.CardP003Code = -1;
			string xpoP003CodeEvaluationExpr = Convert.ToString(row["T68CRIT"]);
			// A non-empty criteria column wins over the code column. The code column is read only
			// otherwise, and a DBNull code keeps -1.
			if (!string.IsNullOrEmpty(xpoP003CodeEvaluationExpr))
			{
				this.CardP003CodeEvaluationMethod = RCardP003CodeEvaluationMethod.Expression;
				this.CardP003CodeEvaluationExpression = xpoP003CodeEvaluationExpr;
			}
			else
			{
				this.CardP003CodeEvaluationMethod = RCardP003CodeEvaluationMethod.ExactCode;
				object o = row["T68P003"];
				if (o != DBNull.Value)
				{
					this.CardP003Code = Convert.ToInt32(o);
				}
			}

			if (this.IsEditMode)
			{
				this.SavedPropColl.SetDinProp(this);
			}
		}
		#endregion //Вызов сервиса

		#region Проверка
		/// <summary>
		/// Проверка заполненных параметров при сохранении
		/// </summary>
		/// <param name="pConnection">
		/// Соединение
		/// </param>
		/// <returns>
		/// Коллекция ошибок
		/// </returns>
		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
		{
			IErrorCollection errorColl = base.VirtValidateBeforeSaving(pConnection);

			// Adds at most one error. The all-empty case takes precedence; otherwise only a
			// missing transaction sum is an error, and the card and tax sums are optional once it
			// is set.
			if (String.IsNullOrWhiteSpace(TransactionSummaName) &&
				String.IsNullOrWhiteSpace(CardSummaName) &&
				String.IsNullOrWhiteSpace(TransactionTaxSummaName) &&
				String.IsNullOrWhiteSpace(ConvertationTaxSummaName))
			{
				errorColl.Add(new RError("TEXT", string.Format("Выписка по карте\nКод шаблона {0}: Не задана ни одна сумма", this.TemplateNumber)));
			}
			else if (String.IsNullOrWhiteSpace(TransactionSummaName))
			{
				errorColl.Add(new RError("TEXT", string.Format("Выписка по карте\nКод шаблона {0}: Не задана сумма операции", this.TemplateNumber)));
			}

			return errorColl;
		}

		/// <summary>
		/// Проверка заполняемости свойства
		/// </summary>
		/// <param name="propName">
		/// Имя свойства
		/// </param>
		/// <param name="propValue">
		/// Значение свойства
		/// </param>
		/// <returns>
		/// Коллекция ошибок
		/// </returns>
		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errorColl = base.VirtCheckValue(propName, propValue);

			// Property names are compared case-insensitively against names taken from expressions.
			if (String.Compare(propName, GetPropertyName(() => CardDetailContentEvaluationMethod), true) == 0)
			{
				// A zero value counts as no method chosen.
				if (propValue == null || Convert.ToInt32(propValue) == 0)
				{
					errorColl.Add(new RError("TEXT", string.Format("Выписка по карте\nКод шаблона {0}: Не задан cпособ определения содержания", this.TemplateNumber)));
				}
			}
			if (String.Compare(propName, GetPropertyName(() => CardDetailContent), true) == 0)
			{
				// Content is required only for the two methods that carry it. The test uses the
				// object's current method, not the value being checked.
				if (IsCardDetailContentConstant || IsCardDetailContentSignValue)
				{
					if (propValue == null || String.IsNullOrWhiteSpace(propValue.ToString()))
					{
						errorColl.Add(new RError("TEXT", string.Format("Выписка по карте\nКод шаблона {0}: Не задано выражение для определения содержания", this.TemplateNumber)));
					}
				}
			}
			return errorColl;
		}
		#endregion //Проверка

		#region Импорт/экспорт
		protected override void VirtLoadFromXML(System.Xml.XmlNode node)
		{
			base.VirtLoadFromXML(node);

			// The code is read from the node by element name. The expression is taken from the
			// field as it stands after the base import, and a non-empty one selects the Expression
			// method.
			string xpoP003Code = XMLHelper.GetValueSafety(node, "CardP003Code");
			string xpoP003CodeEvaluationExpr = m_CardP003CodeEvaluationExpression;
			if (!string.IsNullOrEmpty(xpoP003CodeEvaluationExpr))
			{
				this.CardP003CodeEvaluationMethod = RCardP003CodeEvaluationMethod.Expression;
				this.CardP003CodeEvaluationExpression = xpoP003CodeEvaluationExpr;
			}
			else
			{
				this.CardP003CodeEvaluationMethod = RCardP003CodeEvaluationMethod.ExactCode;
				if (xpoP003Code != null)
				{
					// Only a non-null value from the node replaces the current code;
					// Convert.ToInt32 throws on non-numeric text.
					this.CardP003Code = Convert.ToInt32(xpoP003Code);
				}
			}
		}

		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			// The method is set before the base merge and again after it, so it ends equal to the
			// source's method. The code is then copied through the source's getter, which gives -1
			// unless the source's method is ExactCode.
			RCardDetailTemplate typedSource = source as RCardDetailTemplate;
			this.CardP003CodeEvaluationMethod = typedSource.CardP003CodeEvaluationMethod;

			base.VirtMerge(source, mode);

			this.CardP003CodeEvaluationMethod = typedSource.CardP003CodeEvaluationMethod;
			this.CardP003Code = typedSource.CardP003Code;
		}
		#endregion

		#region Простое сравнение

		/// <summary>
		/// Same runtime type and same template number means equal; otherwise base.Equals decides.
		/// </summary>
		public override bool SimpleEquals(object obj)
		{
			bool result = false;
			if (obj != null && this.GetType() == obj.GetType())
			{
				RCardDetailTemplate other = obj as RCardDetailTemplate;
				if (this.m_ID == other.m_ID)
				{
					result = true;
				}
				else
				{
					result = base.Equals(obj);
				}
			}

			return result;
		}
		#endregion
	}
}
