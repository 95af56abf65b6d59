/*
 * Records a refusal to perform an operation: the refused operation's identifier, date, amounts,
 * basis and reason, stored in the row fields shared with RRejectEventInfo. The class attributes
 * bind loading to OES.RejectOperationInfo_Get, passing the object's ID as p_nOEID. A private
 * integer flag, bound to p_nRFOP, says whether parameters are taken from the source operation.
 * Sums are read-once caches: the first read builds an ISum from SUMM and CURR, or from SUME in the
 * resident currency, and the setters write the amount back.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>Сведения об отказе от выполнения операции.</summary>
	[RLoadProcedure("OES.RejectOperationInfo_Get", ThisOnly = true)]
	[RSavedClassProperty("p_nOEID", "p_nOEID", "ID", LoadOraType = DbParameterType.Int, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Int, SavedDirection = System.Data.ParameterDirection.Input)]
	public class RRejectPerformOperationInfo : RRejectEventInfo, IRejectPerformOperationInfo
	{
		#region Constructor
		/// <summary>Конструктор по умолчанию.</summary>
		public RRejectPerformOperationInfo()
			: base()
		{
		}

		/// <summary>Конструктор с инициализацией у объекта состояния новости.</summary>
		public RRejectPerformOperationInfo(ROesBase oes)
			: base(oes)
		{
		}

		/// <summary>Конструктор с инициализацией у объекта состояния новости.</summary>
		/// <param name="oes">объект состояния новости;</param>
		/// <param name="bLoadParamsFromSourceOperation">подгружать ли параметры из операции-основания;</param>
		public RRejectPerformOperationInfo(ROesBase oes, bool bLoadParamsFromSourceOperation)
			: base(oes)
		{
			// Stored as 1 or 0 because the saved property is an integer parameter.
			LoadParamsFromSourceOperation = bLoadParamsFromSourceOperation ? 1 : 0;
		}
		#endregion

		#region членuy класса
		private int m_nLoadParametersFromOperation;
		private ISum m_OperationSum;
		private ISum m_OperationSumInRubEquivalent;
		#endregion

		#region свойства - члены класса

		/// <summary>подгружать ли параметры (связанные с операцией по совершению операции) </summary>
		[RSavedProperty("p_nRFOP", "", LoadOraType = DbParameterType.Int, LoadDirection = System.Data.ParameterDirection.InputOutput), ]			
		private int LoadParamsFromSourceOperation
		{
			get
			{
				// CheckLoad runs on every read before the field is returned; the setter skips it.
				CheckLoad();
				return m_nLoadParametersFromOperation;
			}
			set { m_nLoadParametersFromOperation = value; }
		}
		#endregion

		#region свойство Implementation of IRejectEventInfo

		/// <summary>Идентификатор операции, по совершению которой получен отказ.</summary>
		public string OperationalDocumentID
		{
			get { return this.SEID; }
			set { this.SEID = value; }
		}

		/// <summary>Дата операции.</summary>
		public DateTime OperationDate
		{
			// OPDT.Value throws when OPDT is empty, and nothing here assigns a default.
			get { return this.OPDT.Value; }
			set { this.OPDT = value; }
		}

		/// <summary>Сумма.</summary>
		public ISum OperationSum
		{
			get
			{
				if (m_OperationSum == null)
				{
					m_OperationSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					m_OperationSum.AmountInMinimalUnit = SUMM;
					// With no CURR the sum keeps the factory's default currency.
					if( this.CURR != null )
						m_OperationSum.Currency = m_CurrencyManager.CurrencyCollection.Find((decimal)this.CURR.Value);
				}

				return m_OperationSum;
			}
			set
			{
				m_OperationSum = value;
				// A null value only clears the cache; SUMM and CURR keep their values, so the next
				// read rebuilds the sum from them.
				if (value != null)
				{
					this.SUMM = value.AmountInMinimalUnit;
					this.CURR = (int)value.Currency.ID;
				}
			}
		}

		/// <summary>Сумма в российских рублях.</summary>
		public ISum OperationSumInRubEquivalent
		{
			get
			{
				if (m_OperationSumInRubEquivalent == null)
				{
					m_OperationSumInRubEquivalent = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					m_OperationSumInRubEquivalent.AmountInMinimalUnit = this.SUME;
					// The rouble equivalent always uses the resident currency, with SUME as the
					// amount.
					m_OperationSumInRubEquivalent.Currency = m_CurrencyManager.ResidentCurrency;
				}

				return m_OperationSumInRubEquivalent;
			}
			set
			{
				m_OperationSumInRubEquivalent = value;
				if (value != null)
				{
					this.SUME = value.AmountInMinimalUnit;
				}
			}
		}

		/// <summary>основание, получение которого является основанием для отказа от выполнения операции</summary>
		public string Assignment
		{
			get { return this.PRIM; }
			set { this.PRIM = value; }
		}

		/// <summary>Причина отказа.</summary>
		public RejectPerformOperationReason Reason
		{
			// PART must hold integer text; for example "1" reads as
			// (RejectPerformOperationReason)1.
			get { return (RejectPerformOperationReason)int.Parse(this.PART); }
			set { this.PART = ((int)value).ToString(); }
		}
		#endregion
	}
}
