/*
 * Holds one rule that links a group of course rates to a criteria expression within a financial
 * accounting scheme. The group lives in one object field that holds either a numeric ID, as
 * loaded, or an RExchangeRate built lazily from that ID, and CourseRateGroupID reads either form.
 * OldCourseRateGroupID recovers the ID as first loaded. Saving a changed rule deletes the stored
 * row by that original ID and then inserts a fresh row, so the group can change without an update
 * service.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
	/// <summary>
	/// Определение критериев выбора курса в операциях конвертации
	/// </summary>
	internal class RCourseRateCriteriaDefinition : RFinancialAccountingSxemaChildObject
	{
		#region Конструктор

		public RCourseRateCriteriaDefinition(RFinancialAccountingSxema baseDocument)
			:base(baseDocument)
		{
			_IsLoad = true;
		}

		#endregion //Конструктор

		#region Поля
		/// <summary>
		/// Holds a boxed decimal ID, an RExchangeRate, or null.
		/// </summary>
		private object m_CourseRateGroup;

		private string m_Condition;
		#endregion //Поля

		#region Свойства

		/// <summary>
		/// Код группы курсовых ставок
		/// </summary>
		[RSavedProperty("T63RTYP")]
		private decimal CourseRateGroupID
        {
            get
            {
                RExchangeRate exchangeRate = m_CourseRateGroup as RExchangeRate;

                // A null field gives 0, which ExchangeRate treats as "no group".
                decimal exchangeRateId = 0;

                if (exchangeRate == null && m_CourseRateGroup != null)
                    exchangeRateId = Convert.ToDecimal(m_CourseRateGroup);

                return ((exchangeRate == null) ? exchangeRateId : exchangeRate.ID);
            }
            set
            {
                m_CourseRateGroup = value;
                RaisePropertyChanged(()=>CourseRateGroupID);
            }
        }

		/// <summary>
		/// The group ID as first loaded, so a delete reaches the stored row even after the group
		/// was edited. A new object, or a missing loaded value, falls back to the current ID.
		/// </summary>
		protected Decimal OldCourseRateGroupID
		{
			get
			{
				Decimal value = this.CourseRateGroupID;
				if (!this.New)
				{
					Object originalValue = this.SavedPropColl.GetLoadValue(this, "CourseRateGroupID");
					if (originalValue != null)
					{
						value = Convert.ToDecimal(originalValue);
					}
				}

				return value;
			}
		}

		/// <summary>
		/// Группа курсовых ставок
		/// </summary>
		[RValidateProperty]
		public RExchangeRate ExchangeRate
		{
			get
			{
				// Builds the RExchangeRate from the ID once and caches it in the same field. With
				// ID 0 the field is left as it is and null is returned.
				if (!(m_CourseRateGroup is RExchangeRate)
					&& (CourseRateGroupID != 0))
				{
					RExchangeRate exchangeRate = new RExchangeRate(CourseRateGroupID);
					m_CourseRateGroup = exchangeRate;
				}

				return m_CourseRateGroup as RExchangeRate;
			}
			set
			{
				m_CourseRateGroup = value;
				// The ID is read from the same field, so both properties are notified.
				RaisePropertyChanged(() => CourseRateGroupID);
				RaisePropertyChanged(()=> ExchangeRate);
			}
		}

		/// <summary>
		/// Логическое выражение с указанием операции/условия или тип документа и программы (для технологических операций проводки и реализаций), условия выражаются в виде функций
		/// </summary>
		[RSavedProperty("T63CRIT")]
		[RValidateProperty]
		public string Condition
		{
			get
			{
				return m_Condition;
			}
			set
			{
				m_Condition = value;
				RaisePropertyChanged(()=>Condition);
			}
		}
		#endregion //Свойства

		#region Проверка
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

			// Property names are compared exactly, case included.
			if (propName == "Condition")
			{
				string value = String.Empty;
				if (propValue != null)
				{
					value = propValue.ToString();
				}
				if (String.IsNullOrWhiteSpace(value))
				{
					errorColl.Add(new RError("TEXT", "Не задан критерий"));
				}
			}
			else if (propName == "ExchangeRate")
			{
				if (propValue == null)
				{
					errorColl.Add(new RError("TEXT", "Не задана группа курсовых ставок"));
				}
			}

			return errorColl;
		}
		#endregion //Проверка

		#region Вызов сервиса

		/// <summary>
		/// Загрузка
		/// </summary>
		protected override void VirtLoad(IDataRecord row)
		{
			// Goes through the ID setter, so the field holds a decimal until ExchangeRate is first
			// read.
			CourseRateGroupID = Convert.ToDecimal(row["T63RTYP"]);
			Condition = Convert.ToString(row["T63CRIT"]);
			// OldCourseRateGroupID later reads original values back from this same SavedPropColl.
			if (this.IsEditMode)
			{
				this.SavedPropColl.SetDinProp(this);
			}
		}

		/// <summary>
		/// Удаление
		/// </summary>
		/// <param name="provider"></param>
		protected override void VirtDelete(IRSaveProvider provider)
		{
			RCourseRateCriteriaDefinitionDeleteService service = new RCourseRateCriteriaDefinitionDeleteService();
			service.TypicalDocumentID = this.FinancialAccountingSxema.BalanceBaseID;
			// Uses the original group ID, so the row as stored is removed even if the group was
			// changed.
			service.CourseRateGroupID = OldCourseRateGroupID;

			service.Execute(provider);
		}

		/// <summary>
		/// Сохранение
		/// </summary>
		protected override void VirtSave(IRSaveProvider provider)
		{
			if (this.New || this.Changed || this.IsLoadedFromXml)
			{
				// A changed rule is replaced: the old row is removed first, then the current
				// values are inserted. A rule that is not Changed only inserts.
				if (this.Changed)
				{
					this.VirtDelete(provider);
				}

				RCourseRateCriteriaDefinitionInsertService service = new RCourseRateCriteriaDefinitionInsertService();
				service.TypicalDocumentID = this.FinancialAccountingSxema.BalanceBaseID;
				service.CourseRateGroupID = CourseRateGroupID;
				service.Criteria = Condition;
				service.Execute(provider);
			}
		}
		#endregion //Вызов сервиса

		#region Простое сравнение

		public override bool SimpleEquals(object obj)
		{
			bool result = false;
			if (obj != null && this.GetType() == obj.GetType())
			{
				RCourseRateCriteriaDefinition other = obj as RCourseRateCriteriaDefinition;
				// Two rules of the same type match when their Condition strings are equal, with
				// null equal to null; otherwise base.Equals decides.
				if (this.Condition == other.Condition)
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
		#endregion //Простое сравнение
	}
}
