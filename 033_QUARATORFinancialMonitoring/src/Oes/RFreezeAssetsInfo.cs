/*
 * Maps a frozen-assets record onto the stored fields inherited from RH09Table and converts between
 * those raw fields and typed values. Enum properties keep their value as integer text in PART and
 * VIDM, and the freeze date lives in DATS. Each money amount is an ISum built on first read from a
 * minimal-unit amount and a currency, then cached in a private field. Setting a sum replaces the
 * cache and writes its amount back to the stored field, and for AssetsSum its currency ID as well.
 * A record built for a new state object gets the current time as its freeze date.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;

namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>Сведения о замораживании (блокировании) операции.</summary>
	public class RFreezeAssetsInfo : RH09Table
	{
		#region Constructor
		/// <summary>Конструктор по умолчанию.</summary>
		public RFreezeAssetsInfo()
			: base()
		{
		}

		/// <summary>Конструктор с инициализацией у объекта состояния новости.</summary>
		public RFreezeAssetsInfo(ROesBase oes)
			: base(oes)
		{
			// Only a new state object triggers OnCreate, so a loaded record keeps the date it was
			// stored with.
			if (oes.New)
			{
				this.OnCreate();
			}
		}
		#endregion

		#region Member
		private ISum m_AssetsSum;
		private ISum m_AssetsSumInRubEquivalent;
		private ISum m_TotalNominalStockCost;
		private ISum m_TotalMarketStockCost;
		#endregion

		#region свойство
		/// <summary>Причина замораживания активов.</summary>
		public FreezeAssetsReason Reason
		{
			// PART must hold integer text; for example "3" reads as (FreezeAssetsReason)3, and the
			// setter stores the enum's integer the same way.
			get { return (FreezeAssetsReason)int.Parse(this.PART); }
			set { this.PART = ((int)value).ToString(); }
		}

		/// <summary>Идентификационны номер лица, которое осуществляло сделку (для валюты).</summary>
		public string IdCode
		{
			get { return this.IDCD; }
			set { this.IDCD = value; }
		}

		/// <summary>Дата замораживания.</summary>
		public DateTime FreezeDate
		{
			// DATS.Value throws when DATS is empty; a record built for a new state object has it
			// set by OnCreate.
			get { return this.DATS.Value; }
			set { this.DATS = value; }
		}

		/// <summary>Тип моераживаемых активов.</summary>
		public FrozenAssetsType AssetsType
		{
			get { return (FrozenAssetsType)int.Parse(this.VIDM); }
			set { this.VIDM = ((int)value).ToString(); }
		}

		/// <summary>Номер счета клиента.</summary>
		public string AccountNumber
		{
			get { return this.FACC; }
			set { this.FACC = value; }
		}

		/// <summary>Сумма активов.</summary>
		public ISum AssetsSum
		{
			get 
			{
				if (m_AssetsSum == null)
				{
					// Built only once, so later reads return this same instance even if SUMM or
					// CURR change afterwards.
					m_AssetsSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					m_AssetsSum.AmountInMinimalUnit = this.SUMM;
					// With no CURR the sum keeps whatever currency the factory gave it.
					if( this.CURR != null )
					{
						m_AssetsSum.Currency = m_CurrencyManager.CurrencyCollection.Find((decimal)this.CURR.Value);
					}
				}

				return m_AssetsSum;
			}
			set
			{
				m_AssetsSum = value;
				// Assigning null also nulls SUMM and CURR, and because the cache becomes null, the
				// next read builds a fresh sum from those emptied fields.
				if (value != null)
				{
					this.SUMM = value.AmountInMinimalUnit;
					this.CURR = (int)value.Currency.ID;
				}
				else
				{
					this.SUMM = null;
					this.CURR = null;
				}
			}
		}

		/// <summary>Сумма активов в рублевом эквиваленте.</summary>
		public ISum AssetsSumInRubEquivalent
		{
			get
			{
				if (m_AssetsSumInRubEquivalent == null)
				{
					m_AssetsSumInRubEquivalent = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					m_AssetsSumInRubEquivalent.AmountInMinimalUnit = this.SUME;
					// Only the amount comes from the row; the currency is always the resident one.
					m_AssetsSumInRubEquivalent.Currency = m_CurrencyManager.ResidentCurrency;
				}

				return m_AssetsSumInRubEquivalent;
			}
			set
			{
				// A null value drops the cache but leaves SUME unchanged, so the next read
				// rebuilds the sum from the stored amount.
				m_AssetsSumInRubEquivalent = value;
				if (value != null)
				{
					this.SUME = value.AmountInMinimalUnit;
				}
			}
		}

		/// <summary>
		/// Тип ценной бумаги.
		/// </summary>
		public FrozenStocksType StocksType
		{
			// An empty FORM reads as NotSet, while the setter always stores an integer, NotSet's
			// included.
			get { if( this.FORM != null )
					return (FrozenStocksType)this.FORM.Value;
				else
					return FrozenStocksType.NotSet; }
			set { this.FORM = (int)value; }
		}

		/// <summary>Суммарная номинальная стоимость ценных бумаг.</summary>
		public ISum TotalNominalStockCost
		{
			get
			{
				if (m_TotalNominalStockCost == null)
				{
					// Nominal and market totals follow the rouble-equivalent pattern: SM41 or SM42
					// supplies the amount, and the currency is always the resident one.
					m_TotalNominalStockCost = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					m_TotalNominalStockCost.AmountInMinimalUnit = this.SM41;
					m_TotalNominalStockCost.Currency = m_CurrencyManager.ResidentCurrency;
				}

				return m_TotalNominalStockCost;
			}
			set
			{
				m_TotalNominalStockCost = value;
				if (value != null)
				{
					this.SM41 = value.AmountInMinimalUnit;
				}
			}
		}

		/// <summary>Суммарная рыночная стоимость ценных бумаг.</summary>
		public ISum TotalMarketStockCost
		{
			get
			{
				if (m_TotalMarketStockCost == null)
				{
					m_TotalMarketStockCost = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					m_TotalMarketStockCost.AmountInMinimalUnit = this.SM42;
					m_TotalMarketStockCost.Currency = m_CurrencyManager.ResidentCurrency;
				}

				return m_TotalMarketStockCost;
			}
			set
			{
				m_TotalMarketStockCost = value;
				if (value != null)
				{
					this.SM42 = value.AmountInMinimalUnit;
				}
			}
		}

		/// <summary>Дополнительная информация к отчету по отказу.</summary>
		public string AdditionalInformation
		{
			get { return this.DSCR; }
			set { this.DSCR = value; }
		}
		#endregion

		#region запись
		/// <summary>Обработка создания нового объекта.</summary>
		private void OnCreate()
		{
			// Uses the current date and time, not midnight.
			this.FreezeDate = DateTime.Now;
		}
		#endregion
	}
}
