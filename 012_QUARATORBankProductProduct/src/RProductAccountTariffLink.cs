/*
 * Models one binding of a tariff to an account type and currency inside a bank product. Each
 * persisted value lives in a private field behind a property that calls CheckLoad. A public
 * companion property resolves that stored ID into an object, either from the business object
 * factory or from a standard or user collection, and caches it until the ID changes. Object
 * setters write the ID back and raise change notifications, and several of them cascade, clearing
 * dependent settings when the repayment schedule type, the repayment unit type or the tariff flags
 * change. GetAvailableSchemas loads the interest schemas that fit this binding through its own
 * save provider, and VirtCheckValue requires the period fields only when the schedule type or
 * repayment unit type calls for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common.Entity;
using QUARATOR.TypeManager.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Agree;
using QUARATOR.Security;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Algorithm;
using QUARATOR.BankProduct.Product.Service;
using QUARATOR.Common.Service;
using QUARATOR.Db.Oracle;
using System.Linq.Expressions;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;

namespace QUARATOR.BankProduct.Product
{
	/// <summary>
	/// Привязка тарифов к счетам банковского продукта
	/// </summary>
	[RContextParameterAttribute(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
	[RContextParameterAttribute(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
	[RContextParameterAttribute(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
	[RSavedProcedure("PRODUCT.AccountTariff_Save", ThisOnly = true, AutoAddErrorParam = true)]
	[RDeleteProcedure("PRODUCT.AccountTariff_Delete", ThisOnly = true, AutoAddErrorParam = true)]
	[RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
	[RSavedClassProperty("", "p_bNew", "New")]
	[RLoadProcedure("PRODUCT.DUMMY", AutoAddErrorParam = false)]
	public class RProductAccountTariffLink : RBaseObject
	{
		#region Конструкторы

		public RProductAccountTariffLink()
			: base()
		{ }
		/// <summary>
		/// p_bNew is handed straight to the base constructor; the class-level attribute maps the
		/// base New property to the p_bNew parameter of the save procedure.
		/// </summary>
		public RProductAccountTariffLink(bool p_bNew)
			: base(p_bNew)
		{ }

		#endregion Конструкторы

		#region Свойства

		#region Ссылка на банковский продукт

		/// <summary>
		/// Backing ID of the owning product. It is written by ProductID, by the Product setter and
		/// by Product_PropertyChanged, so the stored ID follows the product object.
		/// </summary>
		private decimal nProductID;
		[RSavedProperty("T44AGRC", "p_nAGRC", DeleteName = "p_nAGRC")]
		private decimal ProductID
		{
			get
			{
				CheckLoad();
				return this.nProductID;
			}
			set
			{
				// Dropping the cached product makes the next Product read fetch the object for the
				// new ID.
				this.nProductID = value;
				this.objProduct = null;
				NotifyPropertyChanged<RProductBase>(() => Product);
			}
		}

		private RProductBase objProduct;
		public RProductBase Product
		{
			get
			{
				// The product is fetched only for a positive ID, so an ID of 0 leaves Product
				// null. On fetch the link subscribes to the product's PropertyChanged so it can
				// mirror ID and New changes.
				if (this.objProduct == null && this.ProductID > 0)
				{
					this.objProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>(this.ProductID);
					this.objProduct.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Product_PropertyChanged);
				}
				return this.objProduct;
			}
			set
			{
				// Null is rejected. The handler is removed from the old product before the new one
				// is attached, so the link reacts only to the product it currently holds.
				if (value != null)
				{
					if (this.objProduct != null)
					{
						this.objProduct.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Product_PropertyChanged);
					}
					this.objProduct = value;
					if (this.objProduct != null)
					{
						this.objProduct.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Product_PropertyChanged);
					}
					// The ID is copied at once so the saved value matches the object even before
					// any later ID change is reported.
					this.nProductID = this.objProduct.ID;
				}
				else
				{
					throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса 'Привязка тарифов к счетам банковского продукта'");
				}
				NotifyPropertyChanged<RProductBase>(() => Product);
			}
		}

		/// <summary>
		/// Mirrors product changes: when the product reports a new ID, the stored product ID is
		/// refreshed. When the product reports New and is new, the link is also marked new. A
		/// product becoming not new does not reset the link.
		/// </summary>
		void Product_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ID")
			{
				this.nProductID = this.Product.ID;
			}
			else if (e.PropertyName == "New" && this.Product.New)
			{
				this.New = true;
			}
		}

		#endregion Ссылка на банковский продукт
		#region Тип счета
		
		/// <summary>
		/// Backing ID of the account type, saved and also passed on delete.
		/// </summary>
		private decimal nAccountTypeID;
		[RSavedProperty("T44ACGN", "p_nACGN", DeleteName = "p_nACGN")]
		private decimal AccountTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nAccountTypeID;
			}
			set
			{
				// Notification is raised only when the value really differs.
				if (nAccountTypeID != value)
				{
					this.nAccountTypeID = value;
					NotifyPropertyChanged<IAccountType>(() => AccountType);
				}
			}
		}
		private IAccountType objAccountType;
		public IAccountType AccountType
		{
			get
			{
				// Lazy lookup by ID through the factory. An ID of 0 or below gives null.
				if (this.objAccountType == null && this.AccountTypeID > 0)
				{
					this.objAccountType = RBusinessObjectFactory.Current.GetObject<IAccountType>(this.AccountTypeID);
				}
				return this.objAccountType;
			}
			set
			{
                // Null is refused with ArgumentNullException. Otherwise the ID is taken from the
                // assigned object.
                if (value == null)
                {
                    throw new ArgumentNullException("Не допустимое значение для свойства AccountType объекта класса 'Привязка тарифов к счетам банковского продукта'");
                }
				this.objAccountType = value;
                this.nAccountTypeID = objAccountType.ID;
				NotifyPropertyChanged<IAccountType>(() => AccountType);
			}
		}

		#endregion Тип счета
		#region Валюта

		/// <summary>
		/// Currency ID is public and also a delete parameter. It takes part in Equals and in the
		/// schema search.
		/// </summary>
		private decimal nCurrencyID;
		[RSavedProperty("T44ACRC", "p_nACRC", DeleteName = "p_nACRC")]
		public decimal CurrencyID
		{
			get
			{
				this.CheckLoad();
				return this.nCurrencyID;
			}
			set
			{
				// A real change clears the cached currency and notifies both the ID and the object
				// property.
				if (nCurrencyID != value)
				{
					this.nCurrencyID = value;
					this.objCurrency = null;
					NotifyPropertyChanged<decimal>(() => CurrencyID);
					NotifyPropertyChanged<ICurrency>(() => Currency);
				}
			}
		}
		private ICurrency objCurrency;
		public ICurrency Currency
		{
			get
			{
				// Loaded through the factory only for a positive ID.
				if (this.objCurrency == null && this.CurrencyID > 0)
				{
					this.objCurrency = RBusinessObjectFactory.Current.GetObject<ICurrency>(this.CurrencyID);
				}
				return this.objCurrency;
			}
			set
			{
                // Unlike the account type, null is accepted here. It stores ID 0, which makes the
                // getter return null again.
                this.objCurrency = value;
                if (this.objCurrency == null)
                {
                    this.nCurrencyID = 0;
                }
                else
                {
                    this.nCurrencyID = this.objCurrency.ID;
                }
				NotifyPropertyChanged<ICurrency>(() => Currency);
				NotifyPropertyChanged<decimal>(() => CurrencyID);
			}
		}
		#endregion Валюта

		#region Тарифный тип
		
		/// <summary>
		/// Backing ID of the tariff type. It is one of the four values compared by Equals.
		/// </summary>
		private decimal nTariffTypeID;
		[RSavedProperty("t44tspc", "p_nTSPC", DeleteName = "p_nTSPC")]
		private decimal TariffTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nTariffTypeID;
			}
			set
			{
				this.nTariffTypeID = value;
				this.objTariffType = null;
				NotifyPropertyChanged<IStandardCollectionItem>(() => TariffType);
			}
		}
		private IStandardCollectionItem objTariffType;
		public IStandardCollectionItem TariffType
		{
			get
			{
				// The threshold is greater than 1, not 0, so stored IDs 0 and 1 both give null.
				// For example, ID 5 is first searched in the standard Tarifftype collection and
				// then in the user one. The decimal is cast to int for the lookup.
				if (this.objTariffType == null && this.TariffTypeID > 1)
				{
                    // сначала идет обращение к общему стандартному класификатору
                    objTariffType = RStandardCollectionPull
                        .GetStandardCollection(RStandardCollectionTypes.Tarifftype)
                        .FindByID((int)TariffTypeID);
                    // если его там нет, то обращаемся к пользовательскому
                    if (objTariffType == null)
                    {
                        objTariffType = RUserCollectionPull
                        .GetUserCollection(RUserCollectionTypes.Tarifftype)
                        .FindByID((int)TariffTypeID);
                    }
				}
				return this.objTariffType;
			}
			set
			{
				// Null is rejected. The object's ID becomes the stored value.
				if (value == null)
				{
					throw new ArgumentNullException("Не допустимое значение для свойства TariffType объекта класса 'Привязка тарифов к счетам банковского продукта'");
				}
                this.objTariffType = value;
                this.nTariffTypeID = objTariffType.ID;
                NotifyPropertyChanged<IStandardCollectionItem>(() => TariffType);
			}
		}

		#endregion Тарифный тип
		#region Схема процентов

		/// <summary>
		/// Nullable ID of the interest schema. Null means no schema.
		/// </summary>
		private decimal? nInterestSchemaID;
		[RSavedProperty("T44INSC", "p_nINSC")]
		private decimal? InterestSchemaID
		{
			get
			{
				this.CheckLoad();
				return this.nInterestSchemaID;
			}
			set
			{
				this.nInterestSchemaID = value;
				this.objInterestSchema = null;
				NotifyPropertyChanged<IShema>(() => InterestSchema);
			}
		}

		private IShema objInterestSchema;
		public IShema InterestSchema
		{
			get
			{
				// The lifted comparison is false for null, so both null and non-positive IDs yield
				// no schema.
				if (this.objInterestSchema == null && this.InterestSchemaID > 0)
				{
					this.objInterestSchema = RBusinessObjectFactory.Current.GetObject<IShema>(this.InterestSchemaID.Value);
				}
				return this.objInterestSchema;
			}
			set
			{
				// Assigning null clears only the ID. Assigning a schema also clears
				// TreeForAvailableSchemas, and that setter clears the schema in turn when given a
				// tree. Each side clears the other only with a non-null value, so the pair cannot
				// loop.
				this.objInterestSchema = value;
				if (this.objInterestSchema == null)
				{
					this.nInterestSchemaID = null;
				}
				else
				{
					this.nInterestSchemaID = this.objInterestSchema.ID;
					this.TreeForAvailableSchemas = null;
				}
				NotifyPropertyChanged<IShema>(() => InterestSchema);
			}
		}

		#endregion Схема процентов
		#region Период начисления по тарифу
		
		/// <summary>
		/// Accrual period count. VirtCheckValue requires 1 to 999 when the schedule type ID is 1 or
		/// 2.
		/// </summary>
		private decimal? nAccrualTariffTimeUnit;
		[RSavedProperty("t44tpun", "p_nTPUN")]
		[RValidateProperty]
		public decimal? AccrualTariffTimeUnit
		{
			get
			{
				this.CheckLoad();
				return this.nAccrualTariffTimeUnit;
			}
			set
			{
				this.nAccrualTariffTimeUnit = value;
				NotifyPropertyChanged<decimal?>(() => AccrualTariffTimeUnit);
			}
		}

		/// <summary>
		/// String key of the accrual time unit, looked up in the TimeUnitConstant standard
		/// collection.
		/// </summary>
		private string sAccrualTariffTimeUnitTypeID;
		[RSavedProperty("t44tpuv", "p_sTPUV")]
		private string AccrualTariffTimeUnitTypeID
		{
			get
			{
				this.CheckLoad();
				return this.sAccrualTariffTimeUnitTypeID;
			}
			set
			{
				this.sAccrualTariffTimeUnitTypeID = value;
				this.objAccrualTariffTimeUnitType = null;
				NotifyPropertyChanged<RStandardCollectionItem>(() => AccrualTariffTimeUnitType);
			}
		}

		private RStandardCollectionItem objAccrualTariffTimeUnitType;
		[RValidateProperty]
		public RStandardCollectionItem AccrualTariffTimeUnitType
		{
			get
			{
				// Both null and empty keys leave the unit type unresolved.
				if (this.objAccrualTariffTimeUnitType == null && !String.IsNullOrEmpty(this.AccrualTariffTimeUnitTypeID))
				{
					this.objAccrualTariffTimeUnitType = RStandardCollectionPull
						.GetStandardCollection(RStandardCollectionTypes.TimeUnitConstant)
						.FindByID(this.AccrualTariffTimeUnitTypeID);
				}
				return this.objAccrualTariffTimeUnitType;
			}
			set
			{
				// Null is stored as an empty string, which the getter's IsNullOrEmpty test treats
				// the same as null.
				if (value != null)
				{
					this.sAccrualTariffTimeUnitTypeID = value.StringID;
				}
				else
				{
					this.sAccrualTariffTimeUnitTypeID = String.Empty;
				}
				this.objAccrualTariffTimeUnitType = value;
				NotifyPropertyChanged<RStandardCollectionItem>(() => AccrualTariffTimeUnitType);
			}
		}

		#endregion Период начисления по тарифу
		#region Период фиксации тарифа

		/// <summary>
		/// Начало отсчета периода начисления
		/// </summary>
		private decimal? nFixingTariffPeriodStartTypeID;
		/// <summary>
		/// Encodes the fixing period start as null, 0 or 1.
		/// </summary>
		[RSavedProperty("t44tpsd", "p_nTPSD")]
		private decimal? FixingTariffPeriodStartTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nFixingTariffPeriodStartTypeID;
			}
			set
			{
				this.nFixingTariffPeriodStartTypeID = value;
				NotifyPropertyChanged<RAccrualStartTypes>(() => FixingTariffPeriodStartType);
			}
		}
		[RValidateProperty]
		public RAccrualStartTypes FixingTariffPeriodStartType
		{
			// Decoding: null gives None, 0 gives FirstDayOfPeriod, and any other number, such as 1
			// or 7, gives LastDayOfPeriod.
			get
			{
				if (this.FixingTariffPeriodStartTypeID == null)
				{
					return RAccrualStartTypes.None;
				}
				else if (this.FixingTariffPeriodStartTypeID == 0)
				{
					return RAccrualStartTypes.FirstDayOfPeriod;
				}
				else
				{
					return RAccrualStartTypes.LastDayOfPeriod;
				}
			}
			// Reverse mapping to null, 0 or 1. Enum values outside these three raise
			// ArgumentNullException.
			set
			{
				if (value == RAccrualStartTypes.None)
				{
					this.nFixingTariffPeriodStartTypeID = null;
				}
				else if (value == RAccrualStartTypes.FirstDayOfPeriod)
				{
					this.nFixingTariffPeriodStartTypeID = 0;
				}
				else if (value == RAccrualStartTypes.LastDayOfPeriod)
				{
					this.nFixingTariffPeriodStartTypeID = 1;
				}
				else
				{
					throw new ArgumentNullException("Не допустимое значение для свойства FixingTariffPeriodStartType объекта класса 'Привязка тарифов к счетам банковского продукта'");
				}
				RaisePropertyChanged<RAccrualStartTypes>(() => FixingTariffPeriodStartType);
			}
		}

		/// <summary>
		/// Флаг фиксации тарифной ставки в момент открытия счета
		/// </summary>
		private bool bIsTariffRateFixed;
		/// <summary>
		/// Stored as a bool but saved through a numeric-named parameter, p_nTRCF.
		/// </summary>
		[RSavedProperty("t44trcf", "p_nTRCF")]
		public bool IsTariffRateFixed
		{
			get
			{
				this.CheckLoad();
				return this.bIsTariffRateFixed;
			}
			set
			{
				this.bIsTariffRateFixed = value;
                NotifyPropertyChanged<bool>(() => IsTariffRateFixed);
			}
		}
		/// <summary>
		/// Начало отсчета периода начисления: смещение в днях
		/// </summary>
		private decimal? nFixingTariffPeriodStartTypeOffset;
		/// <summary>
		/// Offset in days. VirtCheckValue flags values outside -999..999 only for schedule types 1
		/// and 2.
		/// </summary>
		[RSavedProperty("t44tsdd", "p_nTSDD")]
		[RValidateProperty]
		public decimal? FixingTariffPeriodStartTypeOffset
		{
			get
			{
				this.CheckLoad();
				return this.nFixingTariffPeriodStartTypeOffset;
			}
			set
			{
				this.nFixingTariffPeriodStartTypeOffset = value;
				NotifyPropertyChanged<decimal?>(() => FixingTariffPeriodStartTypeOffset);
			}
		}
		/// <summary>
		/// Метод коррекции конечного дня периода фиксации ставки в случае попадания
		/// конечного дня периода на нерабочий день
		/// </summary>
		private decimal nTariffDateCorrectionMethodID;
		/// <summary>
		/// Stored code for the correction method. It is decoded by TariffDateCorrectionMethod.
		/// </summary>
		[RSavedProperty("t44tdcm", "p_nTDCM")]
		private decimal TariffDateCorrectionMethodID
		{
			get
			{
				this.CheckLoad();
				return this.nTariffDateCorrectionMethodID;
			}
			set
			{
				this.nTariffDateCorrectionMethodID = value;
				NotifyPropertyChanged<RDateCorrectionMethods>(() => TariffDateCorrectionMethod);
			}
		}
		public RDateCorrectionMethods TariffDateCorrectionMethod
		{
			// Codes 0, 1 and 2 map to WithoutCorrection, LastWorkDay and NextWorkDay. Any other
			// stored code reads as None.
			get
			{
				if (this.TariffDateCorrectionMethodID == 0)
				{
					return RDateCorrectionMethods.WithoutCorrection;
				}
				else if (TariffDateCorrectionMethodID == 1)
				{
					return RDateCorrectionMethods.LastWorkDay;
				}
				else if (TariffDateCorrectionMethodID == 2)
				{
					return RDateCorrectionMethods.NextWorkDay;
				}
				else
				{
					return RDateCorrectionMethods.None;
				}
			}
			// None and any unlisted value are written as 0. So assigning None, as the
			// schedule-type cascade does, reads back as WithoutCorrection.
			set
			{
				if (value == RDateCorrectionMethods.WithoutCorrection)
				{
					this.nTariffDateCorrectionMethodID = 0;
				}
				else if (value == RDateCorrectionMethods.LastWorkDay)
				{
					this.nTariffDateCorrectionMethodID = 1;
				}
				else if (value == RDateCorrectionMethods.NextWorkDay)
				{
					this.nTariffDateCorrectionMethodID = 2;
				}
				else
				{
					this.nTariffDateCorrectionMethodID = 0;
				}
				NotifyPropertyChanged<RDateCorrectionMethods>(() => TariffDateCorrectionMethod);
			}
		}
		#endregion Период фиксации тарифа
		#region Период погашения тарифа
		
		/// <summary>
		/// тип графика погашения по тарифу
		/// </summary>
		private decimal? nTariffRepaymentScheduleTypeID;
		/// <summary>
		/// Nullable ID of the repayment schedule type. Its value decides which period fields are
		/// required.
		/// </summary>
		[RSavedProperty("t44ttrs", "p_nTTRS")]
		private decimal? TariffRepaymentScheduleTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nTariffRepaymentScheduleTypeID;
			}
			set
			{
				this.nTariffRepaymentScheduleTypeID = value;
				this.objTariffRepaymentScheduleType = null;
				NotifyPropertyChanged<IStandardCollectionItem>(() => TariffRepaymentScheduleType);
			}
		}
		private IStandardCollectionItem objTariffRepaymentScheduleType;
		public IStandardCollectionItem TariffRepaymentScheduleType
		{
			get
			{
				// Looked up in the Tariffrepaymentscheduletype standard collection only for a
				// positive ID, cast to int.
				if (this.objTariffRepaymentScheduleType == null && this.TariffRepaymentScheduleTypeID > 0)
				{
					this.objTariffRepaymentScheduleType = RStandardCollectionPull
						.GetStandardCollection(RStandardCollectionTypes.Tariffrepaymentscheduletype)
						.FindByID((int)this.TariffRepaymentScheduleTypeID.Value);
				}
				return this.objTariffRepaymentScheduleType;
			}
			set
			{
				// The schedule type drives the accrual settings. Null, or an ID above 2, resets
				// the fixing-period algorithm and the correction method, offset, start type, unit
				// type and unit count. IDs 1 and 2 keep them and only re-raise their notifications
				// so listeners re-read them. This matches VirtCheckValue, which requires these
				// fields only for IDs 1 and 2. For example, switching from 2 to 3 clears
				// AccrualTariffTimeUnit.
				this.objTariffRepaymentScheduleType = value;
				if (this.objTariffRepaymentScheduleType == null)
				{
					this.nTariffRepaymentScheduleTypeID = null;
					// Reading FixingTariffPeriodStartMethod here builds the algorithm object if it
					// has not been built yet.
					if (this.FixingTariffPeriodStartMethod != null)
					{
						this.FixingTariffPeriodStartMethod.EventType = null;
						this.FixingTariffPeriodStartMethod.PeriodType = null;
						this.FixingTariffPeriodStartMethod.PeriodStartType = RAccrualAccountInterestPeriodStartType.None;
					}
					// None is stored as code 0 by that setter.
					TariffDateCorrectionMethod = RDateCorrectionMethods.None;
					FixingTariffPeriodStartTypeOffset = null;
					FixingTariffPeriodStartType = RAccrualStartTypes.None;
					AccrualTariffTimeUnitType = null;
					AccrualTariffTimeUnit = null;
				}
				else
				{
					// For ID 3 and above the same reset as the null case is applied.
					this.nTariffRepaymentScheduleTypeID = (decimal)this.objTariffRepaymentScheduleType.ID;

					if (this.objTariffRepaymentScheduleType.ID > 2)
					{
						if (this.FixingTariffPeriodStartMethod != null)
						{
							this.FixingTariffPeriodStartMethod.EventType = null;
							this.FixingTariffPeriodStartMethod.PeriodType = null;
							this.FixingTariffPeriodStartMethod.PeriodStartType = RAccrualAccountInterestPeriodStartType.None;
						}
						TariffDateCorrectionMethod = RDateCorrectionMethods.None;
						FixingTariffPeriodStartTypeOffset = null;
						FixingTariffPeriodStartType = RAccrualStartTypes.None;
						AccrualTariffTimeUnitType = null;
						AccrualTariffTimeUnit = null;
					}
					else
					{
						NotifyPropertyChanged<RDateCorrectionMethods>(() => TariffDateCorrectionMethod);
						NotifyPropertyChanged<decimal?>(() => FixingTariffPeriodStartTypeOffset);
						NotifyPropertyChanged<RAccrualStartTypes>(() => FixingTariffPeriodStartType);
						NotifyPropertyChanged<RStandardCollectionItem>(() => AccrualTariffTimeUnitType);
						NotifyPropertyChanged<decimal?>(() => AccrualTariffTimeUnit);
					}
				}
				NotifyPropertyChanged<IStandardCollectionItem>(() => TariffRepaymentScheduleType);
			}
		}
		/// <summary>
		/// Период погашения по тарифу.
		/// Количество дней
		/// </summary>
		private decimal nTariffRepaimentTimeUnit;
		/// <summary>
		/// Repayment period count. It is non-nullable, so 0 stands for not set. It must be positive
		/// whenever a repayment unit type is chosen.
		/// </summary>
		[RSavedProperty("t44trun", "p_nTRUN")]
		[RValidateProperty]
		public decimal TariffRepaimentTimeUnit
		{
			get
			{
				this.CheckLoad();
				return this.nTariffRepaimentTimeUnit;
			}
			set
			{
				this.nTariffRepaimentTimeUnit = value;
				NotifyPropertyChanged<decimal>(() => TariffRepaimentTimeUnit);
			}
		}

		/// <summary>
		/// String key of the repayment time unit in TimeUnitConstant.
		/// </summary>
		private string sTariffRepaimentTimeUnitTypeID;
		[RSavedProperty("t44truv", "p_sTRUV")]
		private string TariffRepaimentTimeUnitTypeID
		{
			get
			{
				this.CheckLoad();
				return this.sTariffRepaimentTimeUnitTypeID;
			}
			set
			{
				this.sTariffRepaimentTimeUnitTypeID = value;
				this.objTariffRepaimentTimeUnitType = null;
				NotifyPropertyChanged<RStandardCollectionItem>(() => TariffRepaimentTimeUnitType);
			}
		}

		private RStandardCollectionItem objTariffRepaimentTimeUnitType;
		[RValidateProperty]
		public RStandardCollectionItem TariffRepaimentTimeUnitType
		{
			get
			{
				// Resolved lazily. A null or empty key yields null.
				if (this.objTariffRepaimentTimeUnitType == null && !String.IsNullOrEmpty(this.TariffRepaimentTimeUnitTypeID))
				{
					this.objTariffRepaimentTimeUnitType = RStandardCollectionPull
						.GetStandardCollection(RStandardCollectionTypes.TimeUnitConstant)
						.FindByID(this.TariffRepaimentTimeUnitTypeID);
				}
				return this.objTariffRepaimentTimeUnitType;
			}
			set
			{
				// Clearing the unit type also resets the rest of the repayment period: count 0, no
				// end offset, start type None and no date correction. This keeps the checks in
				// VirtCheckValue, which depend on TariffRepaimentTimeUnitType, from reporting
				// those fields.
				if (value != null)
				{
					this.sTariffRepaimentTimeUnitTypeID = value.StringID;
				}
				else
				{
					this.sTariffRepaimentTimeUnitTypeID = String.Empty;
					this.TariffRepaimentTimeUnit = 0m;
					this.TariffRepaimentEndDateOffset = null;
					this.TariffRepaymentStartDateType = RRepaymentTariffPeriodStartType.None;
					this.RepaySchedDateCorrectionMethod = RDateCorrectionMethods.WithoutCorrection;
				}
				this.objTariffRepaimentTimeUnitType = value;
				NotifyPropertyChanged<RStandardCollectionItem>(() => TariffRepaimentTimeUnitType);
			}
		}
		/// <summary>
		/// Смещение конечной даты периода погашения по тарифу в днях
		/// </summary>
		private decimal? nTariffRepaimentEndDateOffset;
		/// <summary>
		/// End-date offset in days. It is checked against -999..999 only while a repayment unit
		/// type is set.
		/// </summary>
		[RSavedProperty("t44prtd", "p_nPRTD")]
		[RValidateProperty]
		public decimal? TariffRepaimentEndDateOffset
		{
			get
			{
				this.CheckLoad();
				return this.nTariffRepaimentEndDateOffset;
			}
			set
			{
				this.nTariffRepaimentEndDateOffset = value;
				NotifyPropertyChanged<decimal?>(() => TariffRepaimentEndDateOffset);
			}
		}
		/// <summary>
		/// Начало отсчета периода погашения
		/// </summary>
		private decimal? nTariffRepaimentStartDateTypeID;
		/// <summary>
		/// Encodes the repayment start as null, 0 or 1.
		/// </summary>
		[RSavedProperty("t44trpb", "p_nTRPB")]
		private decimal? TariffRepaimentStartDateTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nTariffRepaimentStartDateTypeID;
			}
			set
			{
				this.nTariffRepaimentStartDateTypeID = value;
				NotifyPropertyChanged<RRepaymentTariffPeriodStartType>(() => TariffRepaymentStartDateType);
			}
		}
		[RValidateProperty]
		public RRepaymentTariffPeriodStartType TariffRepaymentStartDateType
		{
			// 0 gives FirstDayOfFixingPeriod and 1 gives LastDayOfFixingPeriod. Unlike the fixing
			// start type, null and any other number read as None.
			get
			{
				if (this.TariffRepaimentStartDateTypeID == 0)
				{
					return RRepaymentTariffPeriodStartType.FirstDayOfFixingPeriod;
				}
				else if (this.TariffRepaimentStartDateTypeID == 1)
				{
					return RRepaymentTariffPeriodStartType.LastDayOfFixingPeriod;
				}
				else
				{
					return RRepaymentTariffPeriodStartType.None;
				}
			}
			// Any value other than the two named ones is stored as null, so no value throws here.
			set
			{
				if (value == RRepaymentTariffPeriodStartType.LastDayOfFixingPeriod)
				{
					this.nTariffRepaimentStartDateTypeID = 1;
				}
				else if (value == RRepaymentTariffPeriodStartType.FirstDayOfFixingPeriod)
				{
					this.nTariffRepaimentStartDateTypeID = 0;
				}
				else
				{
					this.nTariffRepaimentStartDateTypeID = null;
				}
				RaisePropertyChanged<RRepaymentTariffPeriodStartType>(() => TariffRepaymentStartDateType);
			}
		}
		/// <summary>
		/// Метод коррекции конечного дня периода погашения в случае попадания
		/// конечного дня периода на нерабочий день
		/// </summary>
		private decimal nRepaySchedDateCorrectionMethodID;
		/// <summary>
		/// Stored correction method for the repayment schedule end day.
		/// </summary>
		[RSavedProperty("t44trdc", "p_nTRDC")]
		private decimal RepaySchedDateCorrectionMethodID
		{
			get
			{
				this.CheckLoad();
				return this.nRepaySchedDateCorrectionMethodID;
			}
			set
			{
				this.nRepaySchedDateCorrectionMethodID = value;
				NotifyPropertyChanged<RDateCorrectionMethods>(() => RepaySchedDateCorrectionMethod);
			}
		}
		public RDateCorrectionMethods RepaySchedDateCorrectionMethod
		{
			get
			{
				// Unlike TariffDateCorrectionMethod, this is a plain cast, so the stored number is
				// the enum's underlying integer, whatever that is.
				return (RDateCorrectionMethods)this.RepaySchedDateCorrectionMethodID;
			}
			set
			{
				this.nRepaySchedDateCorrectionMethodID = (decimal)value;
				RaisePropertyChanged<RDateCorrectionMethods>(() => RepaySchedDateCorrectionMethod);
			}
		}
		#endregion Период погашения тарифа
		#region Способ отображения
		
		/// <summary>
		/// Nullable ID of the amount particularization item.
		/// </summary>
		private decimal? nFundsFlowID;
		[RSavedProperty("t44tpmd", "p_nTPMD")]
		private decimal? FundsFlowID
		{
			get
			{
				this.CheckLoad();
				return this.nFundsFlowID;
			}
			set
			{
				this.nFundsFlowID = value;
				this.objFundsFlow = null;
				NotifyPropertyChanged<IStandardCollectionItem>(() => FundsFlow);
			}
		}
		private IStandardCollectionItem objFundsFlow;
		public IStandardCollectionItem FundsFlow
		{
			get
			{
				if (this.objFundsFlow == null)
				{
					// For a positive ID, the standard AmountParticularization collection is tried
					// first and then the user collection of the same kind.
					if (this.FundsFlowID > 0 && this.FundsFlowID != null)
					{
						this.objFundsFlow = RStandardCollectionPull
							.GetStandardCollection(RStandardCollectionTypes.AmountParticularization)
							.FindByID(Convert.ToInt32(FundsFlowID));

                        if (objFundsFlow == null)
                        {
                            objFundsFlow = RUserCollectionPull
                            .GetUserCollection(RUserCollectionTypes.AmountParticularization)
                            .FindByID(Convert.ToInt32(FundsFlowID));
                        }
					}
				}
				return this.objFundsFlow;
			}
			set
			{
				// Null clears the ID. Otherwise the item's ID is stored as decimal.
				this.objFundsFlow = value;
				if (this.objFundsFlow == null)
				{
					this.nFundsFlowID = null;
				}
				else
				{
					this.nFundsFlowID = (decimal)this.objFundsFlow.ID;
				}
				NotifyPropertyChanged<IStandardCollectionItem>(() => FundsFlow);
			}
		}

		#endregion Способ отображения
		#region Архив

		/// <summary>
		/// Private saved value. This class only stores it and raises its notification.
		/// </summary>
		private decimal nArchiveID;
		[RSavedProperty("t44_arh", "p_nARH")]
		private decimal ArchiveID
		{
			get
			{
				this.CheckLoad();
				return this.nArchiveID;
			}
			set
			{
				this.nArchiveID = value;
				NotifyPropertyChanged<decimal>(() => ArchiveID);
			}
		}

		#endregion Архив

		#region Метод определения периода фиксации тарифа
		
		/// <summary>
		/// String form of the algorithm that fixes the tariff period start. It is saved as p_sTPBM.
		/// </summary>
		private string sFixingTariffPeriodStartMethod;
		[RSavedProperty("t44tpbm", "p_sTPBM")]
		private string FixingTariffPeriodStartMethodID
		{
			get
			{
				this.CheckLoad();
				return this.sFixingTariffPeriodStartMethod;
			}
			set
			{
				// Clearing the cached algorithm object makes the next read rebuild it from the new
				// string.
				this.sFixingTariffPeriodStartMethod = value;
				this.objFixingTariffPeriodStartMethod = null;
				NotifyPropertyChanged<RAlgoritmBeginDayWork>(() => FixingTariffPeriodStartMethod);
			}
		}
		private RAlgoritmBeginDayWork objFixingTariffPeriodStartMethod;
		public RAlgoritmBeginDayWork FixingTariffPeriodStartMethod
		{
			get
			{
				// Built on first read from the stored string, with a caption assembled from the
				// account type and currency names. Building the caption reads AccountType and
				// Currency, which may load them. The link subscribes so edits inside the algorithm
				// reach the saved string.
				if (this.objFixingTariffPeriodStartMethod == null)
				{
					objFixingTariffPeriodStartMethod = new RAlgoritmBeginDayWork(FixingTariffPeriodStartMethodID, 
						"Период фиксации тарифа " + (AccountType == null ? string.Empty : AccountType.Name) +
						" по счету с групповым именем " + (AccountType == null ? "<null>" : AccountType.Name) +
						" в валюте " + (Currency == null ? "<null>" : Currency.Name));
					objFixingTariffPeriodStartMethod.PropertyChanged += FixingTariffPeriodStartMethod_PropertyChanged;
				}
				return this.objFixingTariffPeriodStartMethod;
			}
			set
			{
				// The old object is unsubscribed before replacement. Null stores an empty string.
				// A new object supplies its Algoritm string and gets subscribed.
				if (this.objFixingTariffPeriodStartMethod != null)
				{
					this.objFixingTariffPeriodStartMethod.PropertyChanged -= FixingTariffPeriodStartMethod_PropertyChanged;
				}
				objFixingTariffPeriodStartMethod = value;
				if (this.objFixingTariffPeriodStartMethod == null)
				{
					this.sFixingTariffPeriodStartMethod = String.Empty;
				}
				else
				{
					this.sFixingTariffPeriodStartMethod = objFixingTariffPeriodStartMethod.Algoritm;
					this.objFixingTariffPeriodStartMethod.PropertyChanged += FixingTariffPeriodStartMethod_PropertyChanged;
				}
				NotifyPropertyChanged<RAlgoritmBeginDayWork>(() => FixingTariffPeriodStartMethod);
			}
		}
		/// <summary>
		/// Copies the edited algorithm into the field directly rather than through
		/// FixingTariffPeriodStartMethodID. That setter would drop the very object that raised the
		/// event.
		/// </summary>
		void FixingTariffPeriodStartMethod_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Algoritm")
			{
				sFixingTariffPeriodStartMethod = FixingTariffPeriodStartMethod.Algoritm;
			}
		}

		#endregion Метод определения периода фиксации тарифа
		#region Классификатор схем процантов, из которого было выбранна схема процента.
		
		/// <summary>
		/// Nullable ID of the classifier tree the interest schema was chosen from.
		/// </summary>
		private decimal? nTreeIDForAvailableSchemas;
		[RSavedProperty("T44TSCT", "p_nTSCT")]
		private decimal? TreeIDForAvailableSchemas
		{
			get
			{
				this.CheckLoad();
				return this.nTreeIDForAvailableSchemas;
			}
			set
			{
				this.nTreeIDForAvailableSchemas = value;
				this.objTreeForAvailableSchemas = null;
				NotifyPropertyChanged<RNamedListOfChoice>(() => TreeForAvailableSchemas);
			}
		}
		private RNamedListOfChoice objTreeForAvailableSchemas;
		public RNamedListOfChoice TreeForAvailableSchemas
		{
			get
			{
				if (this.objTreeForAvailableSchemas == null)
				{
					// Loaded through the factory only for a positive ID; null fails the lifted
					// comparison.
					if (this.TreeIDForAvailableSchemas > 0)
					{
						this.objTreeForAvailableSchemas = RBusinessObjectFactory.Current.GetObject<RNamedListOfChoice>(this.TreeIDForAvailableSchemas.Value);
					}
				}
				return this.objTreeForAvailableSchemas;
			}
			set
			{
				// Choosing a tree clears the current interest schema, since the schema must come
				// from that tree. Assigning null keeps the schema.
				this.objTreeForAvailableSchemas = value;
				if (this.objTreeForAvailableSchemas == null)
				{
					this.nTreeIDForAvailableSchemas = null;
				}
				else
				{
					this.nTreeIDForAvailableSchemas = this.objTreeForAvailableSchemas.ID;
					this.InterestSchema = null;
				}
				NotifyPropertyChanged<RNamedListOfChoice>(() => TreeForAvailableSchemas);
			}
		}

		#endregion Классификатор схем процантов
		#region Количество дней...

        /// <summary>
        /// Количество дней за которые будет начислятся процент по тарифу
        /// </summary>
        private decimal? nTariffRepaymentPeriodSchemeId;
        /// <summary>
        /// Private saved value. Its notification uses its own name rather than a public property.
        /// </summary>
        [RSavedProperty("t44tpsi", "p_nTPSI")]
        private decimal? TariffRepaymentPeriodSchemeId
        {
            get
            {
                this.CheckLoad();
                return this.nTariffRepaymentPeriodSchemeId;
            }
            set
            {
                this.nTariffRepaymentPeriodSchemeId = value;
                NotifyPropertyChanged<decimal?>(() => TariffRepaymentPeriodSchemeId);
            }
        }
		#endregion Количество дней...
		#region Стандартная операция

		/// <summary>
		/// Nullable ID of the typical operation used by operational tariffs.
		/// </summary>
		private decimal? nTypicalOperationID;
		[RSavedProperty("t44optp", "p_nOPTP")]
		private decimal? TypicalOperationID
		{
			get
			{
				this.CheckLoad();
				return this.nTypicalOperationID;
			}
			set
			{
				this.nTypicalOperationID = value;
				this.objTypicalOperation = null;
				NotifyPropertyChanged<ITypicalOperation>(() => TypicalOperation);
			}
		}
		private ITypicalOperation objTypicalOperation;
		public ITypicalOperation TypicalOperation
		{
			get
			{
				if (this.objTypicalOperation == null)
				{
					// Fetched through the factory only for a positive ID.
					if (this.TypicalOperationID > 0)
					{
						this.objTypicalOperation = RBusinessObjectFactory.Current.GetObject<ITypicalOperation>(this.TypicalOperationID.Value);
					}
				}
				return this.objTypicalOperation;
			}
			set
			{
				// Any assignment, including null, also clears TariffSumID, because the sum
				// reference belongs to the chosen operation.
				this.objTypicalOperation = value;
				if (this.objTypicalOperation == null)
				{
					this.nTypicalOperationID = null;
				}
				else
				{
					this.nTypicalOperationID = this.objTypicalOperation.ID;
				}
				this.TariffSumID = null;
				NotifyPropertyChanged<ITypicalOperation>(() => TypicalOperation);
			}
		}

		#endregion Стандартная операция
		#region Ссылка на таблицу перевода суммы тарифа 

		/// <summary>
		/// Public string reference to the tariff sum translation table. It is reset when the
		/// operation changes or the tariff stops being operational.
		/// </summary>
		private string sTariffSumID;
		[RSavedProperty("t44smtp", "p_sSMTP")]
		public string TariffSumID
		{
			get
			{
				this.CheckLoad();
				return this.sTariffSumID;
			}
			set
			{
				this.sTariffSumID = value;
				NotifyPropertyChanged<string>(() => TariffSumID);
			}
		}

		#endregion Ссылка на таблицу перевода суммы тарифа 
		#region Флаги
		
		/// <summary>
		/// Bit field packing the five tariff flags into one saved decimal.
		/// </summary>
		private decimal nTariffPropertiesFlag;
		[RSavedProperty("t44tflg", "p_nTFLG")]
		private decimal TariffPropertiesFlag
		{
			get
			{
				this.CheckLoad();
				return this.nTariffPropertiesFlag;
			}
			set
			{
				// Every flag property reads from this one number, so all five are notified on any
				// change.
				this.nTariffPropertiesFlag = value;
				NotifyPropertyChanged<bool>(() => IsUsedOfScheduleRepayment);
				NotifyPropertyChanged<bool>(() => IsNotUsedBindingToAccount);
				NotifyPropertyChanged<bool>(() => IsUsedEPS);
				NotifyPropertyChanged<bool>(() => IsUsedForProfits);
				NotifyPropertyChanged<bool>(() => IsOperationalTariff);
			}
		}
		/// <summary>
		/// Enum view of the bit field. Its setter writes the field without notifying; each flag
		/// property raises its own notification.
		/// </summary>
		private RTarifFlag FlagsEnumeration
		{
			get
			{
				return (RTarifFlag)this.TariffPropertiesFlag;
			}
			set
			{
				this.nTariffPropertiesFlag = (decimal)value;
			}
		}
        /// <summary>
        /// Используется для графика погашения - выбираются суммы, у которых атрибут1 - основного долга,
        /// атрибут 2 - процентов (необходимо для графика погашения)
        /// </summary>
		public bool IsUsedOfScheduleRepayment
		{
			get
			{
				return this.FlagsEnumeration.BitGet(RTarifFlag.IsUsedOfScheduleRepayment);
			}
			set
			{
				// Reads the packed value, changes only this flag and writes the whole value back.
				this.FlagsEnumeration = this.FlagsEnumeration.SetFlag(
					RTarifFlag.IsUsedOfScheduleRepayment, value);
				NotifyPropertyChanged<bool>(() => IsUsedOfScheduleRepayment);
			}
		}
        /// <summary>
        /// Не используется привязка тарифа к счету (или привязка к другим счетам - если это составной тариф)
        /// для того чтобы продукт начинал выдавать суммы ему надо вручную указать привязку к счету
        /// id 3 - не использовать привязку к счетам
        /// </summary>
		public bool IsNotUsedBindingToAccount
		{
			get
			{
				return this.FlagsEnumeration.BitGet(RTarifFlag.IsNotUsedBindingToAccount);
			}
			set
			{
				// Clearing this flag also clears IsOperationalTariff, since an operational tariff
				// requires it.
				this.FlagsEnumeration = this.FlagsEnumeration.SetFlag(
					RTarifFlag.IsNotUsedBindingToAccount, value);
                if (value == false)
                {
                    this.IsOperationalTariff = false;
                }
				NotifyPropertyChanged<bool>(() => IsNotUsedBindingToAccount);
			}
		}
        /// <summary>
        /// 0. Не используется в продуктах (тарифы/суммы для подсчета ЭПС кредитного продукта 
        /// или маржинальной доходности продукта на активы (id 4 - используется в продуктах))
        /// </summary>
		public bool IsUsedEPS
		{
			get
			{
				return this.FlagsEnumeration.BitGet(RTarifFlag.IsUsedEPS);
			}
			set
			{
				// Like the binding flag, clearing this one cancels IsOperationalTariff.
				this.FlagsEnumeration = this.FlagsEnumeration.SetFlag(
					RTarifFlag.IsUsedEPS, value);
                if (value == false)
                {
                    this.IsOperationalTariff = false;
                }
				NotifyPropertyChanged<bool>(() => IsUsedEPS);
			}
		}
        /// <summary>
        /// Тариф с учетом этого флага используется для подсчета доходов/расходов продукта
        /// (используется для расчетов маржинальной доходности счетов банковского продукта)
        /// </summary>
		public bool IsUsedForProfits
		{
			get
			{
				// This property is backed by the MaterialBenefit bit, not a bit of its own name.
				return this.FlagsEnumeration.BitGet(RTarifFlag.MaterialBenefit);
			}
			set
			{
				this.FlagsEnumeration = this.FlagsEnumeration.SetFlag(
					RTarifFlag.MaterialBenefit, value);
				NotifyPropertyChanged<bool>(() => IsUsedForProfits);
			}
		}
        /// <summary>
        /// Тариф является операционным
        /// </summary>
		public bool IsOperationalTariff
		{
			get
			{
				return this.FlagsEnumeration.BitGet(RTarifFlag.OperationalTariff);
			}
			// Setting true forces the two flags an operational tariff needs and drops the interest
			// schema and its tree. Setting false drops the operation and its sum reference. The
			// cycle stops after one step: the forced flags only call back into this setter when
			// they are set to false. The tree is cleared explicitly because assigning a null
			// schema leaves it in place.
			set
			{
				this.FlagsEnumeration = this.FlagsEnumeration.SetFlag(
					RTarifFlag.OperationalTariff, value);
                if (value == true)
                {
                    this.IsNotUsedBindingToAccount = true;
                    this.IsUsedEPS = true;
                    this.InterestSchema = null;
                    this.TreeForAvailableSchemas = null;
                }
                else
                {
                    this.TypicalOperation = null;
                    this.TariffSumID = null;
                }
				NotifyPropertyChanged<bool>(() => IsOperationalTariff);
			}
		}
		#endregion Флаги

		#region Ссылка на метрику
		
		/// <summary>
		/// Private metric reference, saved and passed on delete. Its setter raises no notification.
		/// </summary>
		private string sMetricValue;
		[RSavedProperty("t44ahcd", "p_sAHCD", DeleteName = "p_sAHCD")]
		private string MetricValue
		{
			get
			{
				CheckLoad();
				return this.sMetricValue;
			}
			set
			{
				sMetricValue = value;
			}
		}

		#endregion Ссылка на метрику
		#endregion Свойства

		#region Методы

		/// <summary>
		/// Lists the tree and the schema this link depends on, tree first. Both are lazily loaded
		/// on read. With neither set, the list is empty.
		/// </summary>
		public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
		{
			List<IBDObjectReference> lstRetVal = new List<IBDObjectReference>();
			if (this.TreeForAvailableSchemas != null)
			{
				lstRetVal.Add(this.TreeForAvailableSchemas);
			}
			if (this.InterestSchema != null)
			{
				lstRetVal.Add(this.InterestSchema);
			}
			return lstRetVal;
		}
		/// <summary>
		/// получение доступных схем процентов
		/// </summary>
		public RInterestSchemaCollection GetAvailableSchemas()
		{
			// Stays null when TariffType does not resolve, for example when the stored ID is 0 or
			// 1.
			RInterestSchemaCollection res = null;
			if (TariffType != null)
			{
				// в конкретном дне выполнение задач может проходить не синхронно, возможно столкновение
				// в коллекции подключений - поэтому получаем отдельное подключение для этого случая
				using (IRSaveProvider conn = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					// The lock is taken on the pooled connection object itself. The using block
					// returns the connection after loading.
					lock (conn)
					{
						decimal? decClassID = null;
						if (TreeForAvailableSchemas != null)
						{
							decClassID = TreeForAvailableSchemas.ID;
						}
						// Fallbacks are passed for missing values: 0 for the account type, -1 for
						// the currency, 0 for the agreement category, and null as the classifier
						// ID when no tree is chosen.
						RInterestSchema_GetAvailListService service = new RInterestSchema_GetAvailListService(Product.ID,
							AccountType == null ? 0m : AccountType.ID,
							Currency == null ? -1m: Currency.ID,
							Product.TypicalAgreeCategory == null ? 0m : (decimal)Product.TypicalAgreeCategory.Value,
							TariffType.ID, decClassID);
						// The collection is bound to the product. The service is its adapter, and
						// Load runs the query on the dedicated connection.
						res = new RInterestSchemaCollection(Product);
						res.Adapter = service;
						res.Load(conn);
					}
				}
			}
			return res;
		}

		#region Проверки

		/// <summary>
		/// Two links are equal when they share tariff type, account type, product and currency IDs.
		/// All other settings are ignored.
		/// </summary>
		public override bool Equals(object p_objAccountTariff)
		{
			if (p_objAccountTariff == null)
			{
				return false;
			}
			RProductAccountTariffLink targetTariffLink = p_objAccountTariff as RProductAccountTariffLink;
			if (targetTariffLink == null)
			{
				return false;
			}
			if (ReferenceEquals(this, targetTariffLink))
			{
				return true;
			}
			// Auto-load is switched off on both objects while the stored IDs are read, and the
			// previous settings are restored on both return paths.
			bool bLoad = this.DisableAutoLoad;
			bool bProdLoad = targetTariffLink.DisableAutoLoad;
			this.DisableAutoLoad = true;
			targetTariffLink.DisableAutoLoad = true;
			if (TariffTypeID == targetTariffLink.TariffTypeID &&
				AccountTypeID == targetTariffLink.AccountTypeID &&
				this.ProductID == targetTariffLink.ProductID &&
				this.CurrencyID == targetTariffLink.CurrencyID)
			{
				this.DisableAutoLoad = bLoad;
				targetTariffLink.DisableAutoLoad = bProdLoad;
				return true;
			}
			this.DisableAutoLoad = bLoad;
			targetTariffLink.DisableAutoLoad = bProdLoad;
			return false;
		}

		/// <summary>
		/// Base validation runs first. The algorithm is checked only if the base found no errors
		/// and the algorithm object was already built. The field is read, not the property, so
		/// nothing is created here. Replacing the empty list loses nothing.
		/// </summary>
		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
		{
			var eRetVal = base.VirtValidateBeforeSaving(pConnection);
			if (eRetVal.Count() == 0 && objFixingTariffPeriodStartMethod != null)
			{
				eRetVal = objFixingTariffPeriodStartMethod.Validate(pConnection);
			}
			return eRetVal;
		}

		/// <summary>
		/// Property names are matched case-insensitively. The accrual fields are required only for
		/// schedule type IDs 1 and 2, and the repayment fields only while a repayment unit type is
		/// set.
		/// </summary>
		protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			var eRetVal = base.VirtCheckValue(propName, propValue);
			if (string.Compare(propName, "AccrualTariffTimeUnit", true) == 0)
			{
				// A null or out-of-range value fails. For example, 0, 1000 and null all report an
				// error under schedule type 1, while 1 and 999 pass.
				decimal? source = propValue as decimal?;
				if (!(source >= 1 && source <= 999))
				{
					if (TariffRepaymentScheduleType != null && TariffRepaymentScheduleType.ID > 0 && TariffRepaymentScheduleType.ID < 3)
					{
						eRetVal.Add(new RError(
							"TEXT",
							"Для тарифа '" + (TariffType == null ? "<null>" : TariffType.Name) + 
							"' счета '" + (AccountType == null ? "<null>" : AccountType.Name) +
							"' не задано количество едениц начисления"));
					}

				}
			}
			else if (string.Compare(propName, "AccrualTariffTimeUnitType", true) == 0)
			{
				var source = propValue as IStandardCollectionItem;
				if (source == null && TariffRepaymentScheduleType != null && TariffRepaymentScheduleType.ID > 0 &&
					TariffRepaymentScheduleType.ID < 3)
				{
					eRetVal.Add(new RError(
							"TEXT",
							"Для тарифа '" + (TariffType == null ? "<null>" : TariffType.Name) +
							"' счета '" + (AccountType == null ? "<null>" : AccountType.Name) +
							"' не задано тип едениц периода начисления"));
				}
			}
			else if (string.Compare(propName, "FixingTariffPeriodStartType", true) == 0)
			{
				// The value is unboxed directly, so it must arrive as this enum type.
				RAccrualStartTypes source = (RAccrualStartTypes)propValue;
				if (source == RAccrualStartTypes.None && TariffRepaymentScheduleType != null && TariffRepaymentScheduleType.ID > 0 &&
					TariffRepaymentScheduleType.ID < 3)
				{
					eRetVal.Add(new RError(
							"TEXT",
							"Для тарифа '" + (TariffType == null ? "<null>" : TariffType.Name) +
							"' счета '" + (AccountType == null ? "<null>" : AccountType.Name) +
							"' не задана тип начала отсчета периода начисления"));
				}
			}
			else if (string.Compare(propName, "FixingTariffPeriodStartTypeOffset", true) == 0)
			{
				decimal? source = propValue as decimal?;
				// Null passes here because both lifted comparisons are false. For example, -1000
				// fails and -999 passes.
				if (source < -999 || source > 999)
				{
					if (TariffRepaymentScheduleType != null && TariffRepaymentScheduleType.ID > 0 &&
						TariffRepaymentScheduleType.ID < 3)
					{
						eRetVal.Add(new RError(
							"TEXT",
							"Для тарифа '" + (TariffType == null ? "<null>" : TariffType.Name) +
							"' счета '" + (AccountType == null ? "<null>" : AccountType.Name) +
							"' задано не корректное значение числа дней смещения периода начисления"));
					}
				}
			}
			else if (string.Compare(propName, "TariffRepaimentTimeUnit", true) == 0)
			{
				// Unboxed directly as decimal. A count of 0 or less fails only when a repayment
				// unit type is chosen.
				decimal source = (decimal)propValue;
				if (source <= 0m && TariffRepaimentTimeUnitType != null)
				{
					eRetVal.Add(new RError(
							"TEXT",
							"Для тарифа '" + (TariffType == null ? "<null>" : TariffType.Name) +
							"' счета '" + (AccountType == null ? "<null>" : AccountType.Name) +
							"' не задано число дней периода погашения"));
				}
			}
			else if (string.Compare(propName, "TariffRepaimentTimeUnitType", true) == 0)
			{
				var source = propValue as IStandardCollectionItem;
				// The check uses the current count on the object. A missing unit type is reported
				// only when a positive count has been entered.
				if (source == null && this.TariffRepaimentTimeUnit > 0)
				{
					eRetVal.Add(new RError(
							"TEXT",
							"Для тарифа '" + (TariffType == null ? "<null>" : TariffType.Name) +
							"' счета '" + (AccountType == null ? "<null>" : AccountType.Name) +
							"' не задан период погашения тарифа " + (TariffType == null ? "<null>" : TariffType.Name) +
							" счета " + (AccountType == null ? "<null>" : AccountType.Name)));
				}
			}
			else if (string.Compare(propName, "TariffRepaimentEndDateOffset", true) == 0)
			{
				decimal? source = propValue as decimal?;
				// As with the fixing offset, null passes and only values beyond ±999 are reported.
				if (source < -999 || source > 999)
				{
					if (TariffRepaimentTimeUnitType != null)
					{
						eRetVal.Add(new RError(
							"TEXT",
							"Для тарифа '" + (TariffType == null ? "<null>" : TariffType.Name) +
							"' счета '" + (AccountType == null ? "<null>" : AccountType.Name) +
							"' задано не корректное смещение в днях для периода погашения"));
					}
				}
			}
			else if (string.Compare(propName, "TariffRepaymentStartDateType", true) == 0)
			{
				RRepaymentTariffPeriodStartType source = (RRepaymentTariffPeriodStartType)propValue;
				// None is an error only while a repayment unit type is set. Clearing the unit type
				// resets this field to None too.
				if (source == RRepaymentTariffPeriodStartType.None && TariffRepaimentTimeUnitType != null)
				{
					eRetVal.Add(new RError(
							"TEXT",
							"Для тарифа '" + (TariffType == null ? "<null>" : TariffType.Name) +
							"' счета '" + (AccountType == null ? "<null>" : AccountType.Name) +
							"' не задано начало отсчета периода начисления процентов"));
				}
			}
			// Errors from the base check and from every matching branch are returned together.
			return eRetVal;
		}

		#endregion Проверки

		#endregion Методы
	}
}
