/*
 * Holds the credit part of a bank product. This covers amount limits, term and period units,
 * fixation and repayment rules, schedule types, date correction rules and a packed word of option
 * bits, all loaded and saved through the database procedures named on the class. Stored values sit
 * in private properties that mostly call CheckLoad before reading their field. Public properties
 * turn those values into currency amounts, collection items, enums or single bits. The part
 * follows its owner product through PropertyChanged: it takes over the owner's ID, its option
 * string, a New flag turning on and credit status, and it recodes sums when the currency changes.
 * Setters for the credit method and the two schedule types reset dependent settings in cascades.
 * Three child collections are created and loaded on first read and saved after the part itself
 * when they have changed.
 */
namespace QUARATOR.BankProduct.Product
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Linq;
	using QUARATOR.Business;
	using QUARATOR.Business.Core;
	using QUARATOR.BusinessFactory;
	using QUARATOR.Collection;
	using QUARATOR.Common;
	using QUARATOR.Core;
	using QUARATOR.Core.Exceptions;
	using QUARATOR.Core.Metadata.Reflection;
	using QUARATOR.Money.Common;
	using QUARATOR.TypeManager.Common;


	/// <summary>
	/// Loading goes through the GetCRS procedure, with the object ID passed as p_nAGRC plus the
	/// OPID, PHID, EMID and SEID context values. Saving and deleting use their own procedures,
	/// which add an error parameter automatically; loading does not. The New flag has an empty load
	/// name, so it is sent only as p_bNew on save.
	/// </summary>
	[RLoadProcedure("PRODUCT.Credit_GetCRS", AutoAddErrorParam = false, ThisOnly = true)]
	[RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
	[RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
	[RSavedClassProperty("p_nAGRC", "p_nAGRC", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
	[RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
	[RSavedProcedure("PRODUCT.Credit_Save", AutoAddErrorParam = true, ThisOnly = true)]
	[RDeleteProcedure("PRODUCT.Credit_Delete", AutoAddErrorParam = true, ThisOnly = true)]
	public class RCreditProductPart : RObject
	{
		#region Поля
		/// <summary>
		/// The owner's Currency drives every sum conversion below, and the owner's PropertyChanged
		/// events are handled by Product_PropertyChanged. Replace it only through OwnerProduct, so
		/// the handler moves from the old owner to the new one.
		/// </summary>
		private RProductBase objOwnerProduct;
		/// <summary>
		/// Limit amounts are kept in minimal units. The public sum setters store them rounded to
		/// whole units, and the public getters convert them back to currency units on each read.
		/// </summary>
		private decimal? nCreditMaxSumInMinimalUnits;
		private decimal? nFixLoanPeriodOffset;
		private decimal? nMaxOverdraftSumInMinimalUnits;
		private string sCreditDurationUnitTypeID;
		/// <summary>
		/// Each obj… field next to an s…/n… ID field caches the item found for that ID. The private
		/// ID setters null it so the next read of the public property looks the item up again.
		/// </summary>
		private IStandardCollectionItem objCreditDurationUnitType;
		private decimal? nCreditDurationUnitCount;
		private decimal? nLoanQualityCategoryID;
		private IStandardCollectionItem objLoanQualityCategory;
		/// <summary>
		/// The archive ID is the one stored value whose property setter raises no change
		/// notification.
		/// </summary>
		private decimal nARH;
		private decimal? nMinPledgeSumInMinimalUnits;
		private string sRepayProhibPeriodUnitTypeID;
		private IStandardCollectionItem objRepayProhibPeriodUnitType;
		private decimal? nRepayProhibPeriodUnitCount;
		private string sLoanFixPeriodUnitTypeID;
		private IStandardCollectionItem objLoanFixPeriodUnitType;
		private decimal? nLoanFixPeriodUnitCount;
		private decimal? nInterestFixPeriodUnitCount;
		private decimal? nInterestFixPeriodStartTypeID;
		private string sInterestFixPeriodUnitTypeID;
		private IStandardCollectionItem objInterestFixPeriodUnitType;
		private string sInterestRepayPeriodUnitTypeID;
		private IStandardCollectionItem objInterestRepayPeriodUnitType;
		private decimal? nInterestRepayPeriodUnitCount;
		private decimal? nInterestFixPeriodOffset;
		private decimal? nCreditDurationAdditionDays;
		private decimal? nLoanFixPeriodStartTypeID;
		private decimal? nScheduleTypeOfLoanRepaymentID;
		private IStandardCollectionItem objScheduleTypeOfLoanRepayment;
		private decimal nRoundingValueID;
		/// <summary>
		/// A character-coded string. One position holds the allowed flag and another the order
		/// flag; from index 2 a prohibition count is padded to six characters, and any text beyond
		/// index 8 is kept as it is.
		/// </summary>
		private string sAdvancedRepaymentFlags;
		private decimal? nScheduleMaxRepayPeriods;
		private decimal? nScheduleTypeOfInterestRepaymentID;
		private IStandardCollectionItem objScheduleTypeOfInterestRepayment;
		private decimal? nScheduleLoanDateCorrectionMethodID;
		private decimal? nRepayInterestPeriodOffset;
		private decimal? nInterestRepayPeriodStartTypeID;
		private decimal? nScheduleInterestDateCorrectionMethodID;
		private decimal? nLoanRepayPeriodStartTypeID;
		private decimal? nLoanRepayPeriodMaxMinLength;
		private decimal? nInterestRepayPeriodMaxMinLength;
		private decimal? nInterestRepayPeriodProhibCount;
		private decimal? nCreditMinSumInMinimalUnits;
		private string sInterestFixPeriodStartMethodID;
		private RAlgoritmBeginDayWork objInterestFixPeriodStartMethod;
		private string sLoanFixPeriodStartMethodID;
		private RAlgoritmBeginDayWork objLoanFixPeriodStartMethod;
		private decimal? nLoanFixPeriodUnitNumber;
		/// <summary>
		/// The bit word behind every Is… flag and several enum properties. It is read and written
		/// bit by bit through PropertiesEnumeration with BitGet and SetFlag.
		/// </summary>
		private decimal nProperties;
		private decimal? nGracePeriodSchemaChoiceTreeID;
		private RNamedListOfChoice objGracePeriodSchemaChoiceTree;
		private decimal? nCompulsoryPaymentChoiceTreeID;
		private RNamedListOfChoice objCompulsoryPaymentChoiceTree;
		private decimal? nDebtRepaymentPeriodSchemeID;
		private INamedValue objDebtRepaymentPeriodScheme;
		private decimal? nInterestRepaymentPeriodSchemeID;
		private INamedValue objInterestRepaymentPeriodScheme;
		private string sXmlOptionString;

		/// <summary>
		/// These collections stay null until their public getters first run. VirtSave and
		/// NeedToSave look only at the non-null ones, so a collection that was never read is never
		/// saved.
		/// </summary>
		private RPeriodOfRepaymentCreditsCollection objPeriodOfRepaymentCreditList;
		private RConditionsForMOPCollection objConditionsForMOPCollection;
		private RSettignUpRepaymentOnCreditCollection objSettignUpRepaymentOnCreditCollection;
		#endregion

		#region Конструктор
		/// <summary>
		///  Конструктор объекта
		/// </summary>
		internal RCreditProductPart()
			: base()
		{ }

		/// <summary>
		///  Конструктор объекта
		/// </summary>
		/// <param name="p_objProduct">Банковский продукт-владелец</param>
		internal RCreditProductPart(RProductBase p_objProduct)
			: base(p_objProduct.ID)
		{
			// The product must not be null: its ID is read in the base call before the
			// OwnerProduct setter's own null check. The setter then copies New, Deleted and ID
			// again and subscribes to the owner's changes.
			this.OwnerProduct = p_objProduct;
		}
		#endregion

		#region Свойства
		/// <summary>
		///  Свойство, возвращающее или устанавливающее банковский продукт, к которому относится кредитно-ссудная часть
		/// </summary>
		/// <exception cref="ArgumentNullException">Передается null</exception>
		public RProductBase OwnerProduct
		{
			get { return this.objOwnerProduct; }
			set
			{
				// A null owner throws ArgumentNullException, so once set, the owner can be
				// replaced but never removed.
				if (value != null)
				{
					// Unsubscribing first keeps a previous owner's events from still reaching this
					// part after the switch.
					if (this.objOwnerProduct != null)
						this.objOwnerProduct.PropertyChanged -= Product_PropertyChanged;

					this.objOwnerProduct = value;

					if (this.objOwnerProduct != null)
					{
						// The part takes over the owner's New, Deleted and ID state, so a part
						// attached to a new product is saved as new and shares the product's key.
						this.New = this.objOwnerProduct.New;
						this.Deleted = this.objOwnerProduct.Deleted;
						this.ID = this.objOwnerProduct.ID;
						this.objOwnerProduct.PropertyChanged += Product_PropertyChanged;
					}
					else
						this.ID = 0;
				}
				else
					throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса Кредитный банковский продукт");

				// The notification is raised only after the state copy and the re-subscription, so
				// listeners see a consistent part.
				this.NotifyPropertyChanged(() => this.OwnerProduct);
			}
		}
		#endregion
		#region Обработка событий
		/// <summary>
		///  Обработчик события PropertyChanged владельца
		///  текущего объекта
		/// </summary>
		private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Keeps the part aligned with the owner by property name. New only propagates when the
			// owner becomes new; the part is never set back to not new here.
			if (e.PropertyName == "New")
			{
				if (this.OwnerProduct.New)
					this.New = true;
			}
			else if (e.PropertyName == "ID")
			{
				// The part's ID follows the owner's ID, because the load and save procedures key
				// the part by the product ID (p_nAGRC).
				this.ID = this.OwnerProduct.ID;
			}
			else if (e.PropertyName == "XMLOPtionString")
			{
				// Goes through the private setter, so a change notification for the option string
				// is raised as well.
				this.XMLOPtionString = this.OwnerProduct.XMLOPtionString;
			}
			else if (e.PropertyName == "IsCredit")
			{
				// The part's Deleted flag is the inverse of the owner's IsCredit. Turning credit
				// off on the product therefore makes the part deleted, and turning it back on
				// restores it.
				if (this.OwnerProduct.IsCredit)
					this.Deleted = false;
				else
					this.Deleted = true;
			}
			else if (e.PropertyName == "Currency")
			{
				// Each minimal-unit amount is recoded by the owner for the new currency, passing
				// through double? for the call and back to decimal?. Null amounts stay null, and
				// each private setter raises the notification for its public sum.
				this.CreditMinSumInMinimalUnits = (decimal?)this.OwnerProduct.EncodeAmountIntoNewCurrency((double?)this.CreditMinSumInMinimalUnits);
				this.CreditMaxSumInMinimalUnits = (decimal?)this.OwnerProduct.EncodeAmountIntoNewCurrency((double?)this.CreditMaxSumInMinimalUnits);
				this.MaxOverdraftSumInMinimalUnits = (decimal?)this.OwnerProduct.EncodeAmountIntoNewCurrency((double?)this.MaxOverdraftSumInMinimalUnits);
				this.MinPledgeSumInMinimalUnits = (decimal?)this.OwnerProduct.EncodeAmountIntoNewCurrency((double?)this.MinPledgeSumInMinimalUnits);
			}
			else if (e.PropertyName == "TypicalAgreeCategoryID")
			{
				// Only a notification is raised. SumRestriction validation in VirtCheckValue
				// depends on the owner's TypicalAgreeCategoryID, so views must re-read it.
				this.NotifyPropertyChanged(() => this.SumRestriction);
			}
		}
		#endregion

		#region Организация БД-хранения данных объекта
		#region Данные кредита
		/// <summary>
		///  Свойство, возвращающее или устанавливающее максимальную сумму кредита (договора), измеренную в минимальных расчетных единицах
		/// </summary>
		[RSavedProperty("T33CSUM", "p_nCSUM")]
		private decimal? CreditMaxSumInMinimalUnits
		{
			get
			{
				// Stored-value getters in this class mostly follow this pattern of CheckLoad, then
				// the field. Public properties built on them inherit the call.
				this.CheckLoad();
				return this.nCreditMaxSumInMinimalUnits;
			}
			set
			{
				this.nCreditMaxSumInMinimalUnits = value;
				// The raw setter notifies the public CreditMaxSum rather than itself, because only
				// the converted value is exposed to callers.
				this.NotifyPropertyChanged(() => this.CreditMaxSum);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее максимальную сумма кредита (договора), измеренную в единицах валюты
		/// </summary>
		public decimal? CreditMaxSum
		{
			// The getter multiplies the minimal units by Currency.CRCF and rounds to Currency.CRRM
			// decimals. For example, 150075 units with CRCF 0.01 and CRRM 2 read as 1500.75. Null
			// stays null, and OwnerProduct and its Currency must be set.
			get { return this.CreditMaxSumInMinimalUnits != null ? Math.Round(this.CreditMaxSumInMinimalUnits.Value * this.OwnerProduct.Currency.CRCF, this.OwnerProduct.Currency.CRRM) : (decimal?)null; }
			set
			{
				if (value != null)
				{
					// The reverse conversion divides by CRCF and rounds to a whole number with
					// Math.Round's default half-to-even rule. Setting 0.025 with CRCF 0.01 gives
					// 2.5, which is stored as 2. A CRCF of zero throws DivideByZeroException.
					this.nCreditMaxSumInMinimalUnits = Math.Round(value.Value / this.OwnerProduct.Currency.CRCF, 0);
				}
				else
					this.nCreditMaxSumInMinimalUnits = null;

				this.NotifyPropertyChanged(() => this.CreditMaxSum);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее количество дней, выводимых на экран при выполнении функции 274, для формирования значения Даты Дейсствия Фиксации, если поле "Действует до" не заполнено
		/// </summary>
		[RSavedProperty("T33DOFO", "p_nDOFO")]
		public decimal? FixLoanPeriodOffset
		{
			get
			{
				this.CheckLoad();
				return this.nFixLoanPeriodOffset;
			}
			set
			{
				this.nFixLoanPeriodOffset = value;
				this.NotifyPropertyChanged(() => this.FixLoanPeriodOffset);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее максимальную сумму овердрафта, установленную тех. специалистами
		/// </summary>
		[RSavedProperty("T33OVDR", "p_nOVDR")]
		private decimal? MaxOverdraftSumInMinimalUnits
		{
			get
			{
				this.CheckLoad();
				return this.nMaxOverdraftSumInMinimalUnits;
			}
			set
			{
				this.nMaxOverdraftSumInMinimalUnits = value;
				this.NotifyPropertyChanged(() => this.MaxOverdraftSum);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее максимальную сумму овердрафта, установленную тех. специалистами, в единицах валюты
		/// </summary>
		public decimal? MaxOverdraftSum
		{
			// The same minimal-unit conversion as CreditMaxSum, applied to the overdraft limit.
			// IsDebtLimitSet and IsCredit clear this value by setting it to null.
			get { return this.MaxOverdraftSumInMinimalUnits != null ? Math.Round(this.MaxOverdraftSumInMinimalUnits.Value * this.OwnerProduct.Currency.CRCF, this.OwnerProduct.Currency.CRRM) : (decimal?)null; }
			set
			{
				if (value != null)
				{
					this.nMaxOverdraftSumInMinimalUnits = Math.Round(value.Value / this.OwnerProduct.Currency.CRCF, 0);
				}
				else
					this.nMaxOverdraftSumInMinimalUnits = null;

				this.NotifyPropertyChanged(() => this.MaxOverdraftSum);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее строковый идентификатор типа срока на который заключается кредит
		/// </summary>
		[RSavedProperty("T33OTUM", "p_sOTUM")]
		private string CreditDurationUnitTypeID
		{
			get
			{
				this.CheckLoad();
				return this.sCreditDurationUnitTypeID;
			}
			set
			{
				this.sCreditDurationUnitTypeID = value;
				// Clearing the cache makes CreditDurationUnitType look the item up again for the
				// new ID on its next read.
				this.objCreditDurationUnitType = null;
				this.NotifyPropertyChanged(() => this.CreditDurationUnitType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающие тип срока, на который заключается кредит (тип единицы измерения)
		/// </summary>
		[RValidateProperty]
		public IStandardCollectionItem CreditDurationUnitType
		{
			get
			{
				// The item is looked up in the TimeUnits standard collection by its string ID only
				// when nothing is cached and the ID is not empty. If FindByID returns null, the
				// cache stays null and the lookup is repeated on every later read.
				if (this.objCreditDurationUnitType == null && !String.IsNullOrEmpty(this.CreditDurationUnitTypeID))
					this.objCreditDurationUnitType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TimeUnits).FindByID(this.CreditDurationUnitTypeID);

				return this.objCreditDurationUnitType;
			}
			set
			{
				// The setter writes the field directly instead of going through the private ID
				// setter, so the item just given becomes the cache without a lookup. Null is
				// stored as an empty string, not as null.
				if (value != null)
					this.sCreditDurationUnitTypeID = value.StringID;
				else
					this.sCreditDurationUnitTypeID = String.Empty;

				this.objCreditDurationUnitType = value;
				this.NotifyPropertyChanged(() => this.CreditDurationUnitType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее количество единиц, которое определяется типом срока, на который заключается кредит
		/// </summary>
		[RValidateProperty]
		[RSavedProperty("T33OVDT", "p_nOVDT")]
		public decimal? CreditDurationUnitCount
		{
			get
			{
				this.CheckLoad();
				return nCreditDurationUnitCount;
			}
			set
			{
				this.nCreditDurationUnitCount = value;
				this.NotifyPropertyChanged(() => this.CreditDurationUnitCount);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее идентификатор группы качества банковского сообщения
		/// </summary>
		[RSavedProperty("T33RGRC", "p_nRGRC")]
		private decimal? LoanQualityCategoryID
		{
			get
			{
				this.CheckLoad();
				return this.nLoanQualityCategoryID;
			}
			set
			{
				// Clearing the cached item forces a fresh lookup by numeric ID on the next read of
				// LoanQualityCategory.
				this.nLoanQualityCategoryID = value;
				this.objLoanQualityCategory = null;
				this.NotifyPropertyChanged(() => this.LoanQualityCategory);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее группу качества банковского сообщения, способ расчета которой указан в соответствующем справочнике ссудно-кредитного специалиста
		/// </summary>
		public IStandardCollectionItem LoanQualityCategory
		{
			get
			{
				// The lookup needs an ID above zero, so null and 0 both read as no category. The
				// decimal ID is cast to int, which drops any fraction: an ID of 3 looks up item 3.
				if (this.objLoanQualityCategory == null && this.LoanQualityCategoryID > 0 && this.LoanQualityCategoryID != null)
					this.objLoanQualityCategory = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.LoanQualityCategories).FindByID((int)this.LoanQualityCategoryID.Value);

				return this.objLoanQualityCategory;
			}
			set
			{
				// The numeric ID is taken from the item's ID and the item itself becomes the
				// cache, so no lookup follows.
				if (value != null)
					this.nLoanQualityCategoryID = value.ID;
				else
					this.nLoanQualityCategoryID = null;

				this.objLoanQualityCategory = value;
				this.NotifyPropertyChanged(() => this.LoanQualityCategory);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее идентификатор архива, с которым работает продукт/при сохранении идет синхронизация с главным
		/// </summary>
		[RSavedProperty("t33_arh", "p_nARH")]
		private decimal ArchiveID
		{
			get
			{
				this.CheckLoad();
				return this.nARH;
			}
			set
			{
				// No notification is raised here, so a change to the archive ID is not signalled
				// to listeners.
				this.nARH = value;
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее минимальный размер залога (договора) в минимальных расчетных единицах
		/// </summary>
		[RSavedProperty("T33MINP", "p_nMINP")]
		private decimal? MinPledgeSumInMinimalUnits
		{
			get
			{
				this.CheckLoad();
				return this.nMinPledgeSumInMinimalUnits;
			}
			set
			{
				this.nMinPledgeSumInMinimalUnits = value;
				this.NotifyPropertyChanged(() => this.MinPledgeSum);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее минимальный размер залога (договора) в единицах валюты
		/// </summary>
		public decimal? MinPledgeSum
		{
			// The same conversion pair as CreditMaxSum, using the owner's Currency.CRCF and CRRM.
			get { return this.MinPledgeSumInMinimalUnits != null ? Math.Round(this.MinPledgeSumInMinimalUnits.Value * this.OwnerProduct.Currency.CRCF, this.OwnerProduct.Currency.CRRM) : (decimal?)null; }
			set
			{
				if (value != null)
				{
					this.nMinPledgeSumInMinimalUnits = Math.Round(value.Value / this.OwnerProduct.Currency.CRCF, 0);
				}
				else
					this.nMinPledgeSumInMinimalUnits = null;

				this.NotifyPropertyChanged(() => this.MinPledgeSum);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее строковый идентификатор единицы измерения периода времени, в течение которого заемщик обязан соблюдать правила досрочного погашения
		/// </summary>
		[RSavedProperty("T33RPUV", "p_sRPUV")]
		private string RepayProhibPeriodUnitTypeID
		{
			get
			{
				this.CheckLoad();
				return this.sRepayProhibPeriodUnitTypeID;
			}
			set
			{
				this.sRepayProhibPeriodUnitTypeID = value;
				this.objRepayProhibPeriodUnitType = null;
				this.NotifyPropertyChanged(() => this.RepayProhibPeriodUnitType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее единицу измерения периода времени, в течение которого заемщик обязан соблюдать правила досрочного погашения
		/// </summary>
		[RValidateProperty]
		public IStandardCollectionItem RepayProhibPeriodUnitType
		{
			get
			{
				// The same lazy TimeUnits lookup as CreditDurationUnitType, for the unit of the
				// repayment prohibition period.
				if (this.objRepayProhibPeriodUnitType == null && !String.IsNullOrEmpty(this.RepayProhibPeriodUnitTypeID))
					this.objRepayProhibPeriodUnitType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TimeUnits).FindByID(this.RepayProhibPeriodUnitTypeID);

				return this.objRepayProhibPeriodUnitType;
			}
			set
			{
				if (value != null)
					this.sRepayProhibPeriodUnitTypeID = value.StringID;
				else
					this.sRepayProhibPeriodUnitTypeID = String.Empty;

				this.objRepayProhibPeriodUnitType = value;
				this.NotifyPropertyChanged(() => this.RepayProhibPeriodUnitType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее количество единиц измерения периода времени, в течение которого заемщик обязан соблюдать правила досрочного погашения
		/// </summary>
		[RSavedProperty("T33RPUN", "p_nRPUN")]
		[RValidateProperty]
		public decimal? RepayProhibPeriodUnitCount
		{
			get
			{
				this.CheckLoad();
				return this.nRepayProhibPeriodUnitCount;
			}
			set
			{
				this.nRepayProhibPeriodUnitCount = value;
				this.NotifyPropertyChanged(() => this.RepayProhibPeriodUnitCount);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее строковый идентификатор единицы измерения периода в течение которого фиксируется сумма ссудной задолженности
		/// </summary>
		[RSavedProperty("T33RSUV", "p_sRSUV")]
		private string LoanFixPeriodUnitTypeID
		{
			get
			{
				this.CheckLoad();
				return this.sLoanFixPeriodUnitTypeID;
			}
			set
			{
				this.sLoanFixPeriodUnitTypeID = value;
				this.objLoanFixPeriodUnitType = null;
				this.NotifyPropertyChanged(() => this.LoanFixPeriodUnitType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее единицу измерения периода в течение которого фиксируется сумма ссудной задолженности
		/// </summary>
		public IStandardCollectionItem LoanFixPeriodUnitType
		{
			get
			{
				if (this.objLoanFixPeriodUnitType == null && !String.IsNullOrEmpty(this.LoanFixPeriodUnitTypeID))
					this.objLoanFixPeriodUnitType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TimeUnits).FindByID(this.LoanFixPeriodUnitTypeID);

				return this.objLoanFixPeriodUnitType;
			}
			set
			{
				if (value != null)
					this.sLoanFixPeriodUnitTypeID = value.StringID;
				else
					this.sLoanFixPeriodUnitTypeID = String.Empty;

				this.objLoanFixPeriodUnitType = value;
				this.NotifyPropertyChanged(() => this.LoanFixPeriodUnitType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее количество единиц измерения периода в течение которого фиксируется сумма ссудной задолженности
		/// </summary>
		[RSavedProperty("T33RSUN", "p_nRSUN")]
		[RValidateProperty]
		public decimal? LoanFixPeriodUnitCount
		{
			get
			{
				this.CheckLoad();
				return this.nLoanFixPeriodUnitCount;
			}
			set
			{
				this.nLoanFixPeriodUnitCount = value;
				this.NotifyPropertyChanged(() => this.LoanFixPeriodUnitCount);
				// The unit number is also notified because its check in VirtCheckValue compares
				// the number against this count, so a changed count can make the number valid or
				// invalid.
				this.NotifyPropertyChanged(() => this.LoanFixPeriodUnitNumber);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее количество единиц измерения периодов в течение которых фиксируется сумма начисленных процентов
		/// </summary>
		[RValidateProperty]
		[RSavedProperty("T33POFP", "p_nPOFP")]
		public decimal? InterestFixPeriodUnitCount
		{
			get
			{
				this.CheckLoad();
				return this.nInterestFixPeriodUnitCount;
			}
			set
			{
				this.nInterestFixPeriodUnitCount = value;
				this.NotifyPropertyChanged(() => this.InterestFixPeriodUnitCount);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее идентификатор, определяющий с чего начинается отсчет периодов фиксации суммы начисленных процентов по ссуде
		/// </summary>
		[RSavedProperty("T33SDFP", "p_nSDFP")]
		private decimal? InterestFixPeriodStartTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nInterestFixPeriodStartTypeID;
			}
			set
			{
				this.nInterestFixPeriodStartTypeID = value;
				this.NotifyPropertyChanged(() => this.InterestFixPeriodStartType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее перечислитель, определяющий с чего начинается отсчет периодов фиксации суммы начисленных процентов по ссуде
		/// </summary>
		[RValidateProperty]
		public RAccrualStartTypes InterestFixPeriodStartType
		{
			get
			{
				// Mapping: null reads as None, 0 as FirstDayOfPeriod, and any other stored number
				// as LastDayOfPeriod. A stored 5 therefore reads as LastDayOfPeriod and becomes 1
				// if the value is set again.
				if (this.InterestFixPeriodStartTypeID == null)
					return RAccrualStartTypes.None;
				else if (this.InterestFixPeriodStartTypeID == 0)
					return RAccrualStartTypes.FirstDayOfPeriod;
				else
					return RAccrualStartTypes.LastDayOfPeriod;
			}
			set
			{
				// The inverse mapping writes null, 0 or 1 straight into the field, bypassing the
				// private ID setter.
				if (value == RAccrualStartTypes.None)
					this.nInterestFixPeriodStartTypeID = null;
				else if (value == RAccrualStartTypes.FirstDayOfPeriod)
					this.nInterestFixPeriodStartTypeID = 0;
				else
					this.nInterestFixPeriodStartTypeID = 1;

				this.NotifyPropertyChanged(() => this.InterestFixPeriodStartType);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее строковый идентификатор единицы измерения периода в течение которого фиксируется сумма начисленных процентов по ссуде
		/// </summary>
		[RSavedProperty("T33PFUT", "p_sPFUT")]
		private string InterestFixPeriodUnitTypeID
		{
			get
			{
				this.CheckLoad();
				return this.sInterestFixPeriodUnitTypeID;
			}
			set
			{
				this.sInterestFixPeriodUnitTypeID = value;
				this.objInterestFixPeriodUnitType = null;
				this.NotifyPropertyChanged(() => this.InterestFixPeriodUnitType);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее единицу измерения периода в течение которого фиксируется сумма начисленных процентов по ссуде
		/// </summary>
		[RValidateProperty]
		public IStandardCollectionItem InterestFixPeriodUnitType
		{
			get
			{
				if (this.objInterestFixPeriodUnitType == null && !String.IsNullOrEmpty(this.InterestFixPeriodUnitTypeID))
					this.objInterestFixPeriodUnitType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TimeUnits).FindByID(this.InterestFixPeriodUnitTypeID);

				return this.objInterestFixPeriodUnitType;
			}
			set
			{
				if (value != null)
					this.sInterestFixPeriodUnitTypeID = value.StringID;
				else
					this.sInterestFixPeriodUnitTypeID = String.Empty;

				this.objInterestFixPeriodUnitType = value;
				this.NotifyPropertyChanged(() => this.InterestFixPeriodUnitType);
				// Start type and count are re-notified because their checks in VirtCheckValue only
				// fire while a unit type is selected.
				this.NotifyPropertyChanged(() => this.InterestFixPeriodStartType);
				this.NotifyPropertyChanged(() => this.InterestFixPeriodUnitCount);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее строковый идентификатор единицы измерения периода в течение которого погашаются проценты по выданной ссуде
		/// </summary>
		[RSavedProperty("T33PRUV", "p_sPRUV")]
		private string InterestRepayPeriodUnitTypeID
		{
			get
			{
				this.CheckLoad();
				return this.sInterestRepayPeriodUnitTypeID;
			}
			set
			{
				this.sInterestRepayPeriodUnitTypeID = value;
				this.objInterestRepayPeriodUnitType = null;
				this.NotifyPropertyChanged(() => this.InterestRepayPeriodUnitType);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее единицу измерения периода в течение которого погашаются проценты по выданной ссуде
		/// </summary>
		[RValidateProperty]
		public IStandardCollectionItem InterestRepayPeriodUnitType
		{
			get
			{
				if (this.objInterestRepayPeriodUnitType == null && !String.IsNullOrEmpty(this.InterestRepayPeriodUnitTypeID))
					this.objInterestRepayPeriodUnitType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TimeUnits).FindByID(this.InterestRepayPeriodUnitTypeID);

				return this.objInterestRepayPeriodUnitType;
			}
			set
			{
				if (value != null)
					this.sInterestRepayPeriodUnitTypeID = value.StringID;
				else
					this.sInterestRepayPeriodUnitTypeID = String.Empty;

				this.objInterestRepayPeriodUnitType = value;
				this.NotifyPropertyChanged(() => this.InterestRepayPeriodUnitType);
				// The count is re-notified because its check in VirtCheckValue only applies while
				// an interest repayment unit type is selected.
				this.NotifyPropertyChanged(() => this.InterestRepayPeriodUnitCount);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее количество единиц измерения периодов в течение которых погашаются проценты по выданной ссуде
		/// </summary>
		[RSavedProperty("T33PRUN", "p_nPRUN")]
		[RValidateProperty]
		public decimal? InterestRepayPeriodUnitCount
		{
			get
			{
				this.CheckLoad();
				return this.nInterestRepayPeriodUnitCount;
			}
			set
			{
				this.nInterestRepayPeriodUnitCount = value;
				this.NotifyPropertyChanged(() => this.InterestRepayPeriodUnitCount);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее смещение даты фиксации начала фиксации процентов от начала действия кредитного договора
		/// </summary>
		[RSavedProperty("T33PFDD", "p_nPFDD")]
		public decimal? InterestFixPeriodOffset
		{
			get
			{
				this.CheckLoad();
				return this.nInterestFixPeriodOffset;
			}
			set
			{
				this.nInterestFixPeriodOffset = value;
				this.NotifyPropertyChanged(() => this.InterestFixPeriodOffset);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее дополнительное количество дней к сроку на который выдается ссуда
		/// </summary>
		[RValidateProperty]
		[RSavedProperty("T33OTSF", "p_nOTSF")]
		public decimal? CreditDurationAdditionDays
		{
			get
			{
				this.CheckLoad();
				return this.nCreditDurationAdditionDays;
			}
			set
			{
				this.nCreditDurationAdditionDays = value;
				this.NotifyPropertyChanged(() => this.CreditDurationAdditionDays);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее идентификатор, определяющий с чего начинается отсчет периодов фиксации суммы ссудной задолженности
		/// </summary>
		[RSavedProperty("T33SDRP", "p_nSDRP")]
		private decimal? LoanFixPeriodStartTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nLoanFixPeriodStartTypeID;
			}
			set
			{
				this.nLoanFixPeriodStartTypeID = value;
				this.NotifyPropertyChanged(() => this.LoanFixPeriodStartType);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее перечислитель, определяющий с чего начинается отсчет периодов фиксации суммы ссудной задолженности
		/// </summary>
		public RAccrualStartTypes LoanFixPeriodStartType
		{
			get
			{
				// The same null/0/other mapping as InterestFixPeriodStartType, for the loan
				// fixation period.
				if (this.LoanFixPeriodStartTypeID == null)
					return RAccrualStartTypes.None;
				else if (this.LoanFixPeriodStartTypeID == 0)
					return RAccrualStartTypes.FirstDayOfPeriod;
				else
					return RAccrualStartTypes.LastDayOfPeriod;
			}
			set
			{
				if (value == RAccrualStartTypes.None)
					this.nLoanFixPeriodStartTypeID = null;
				else if (value == RAccrualStartTypes.FirstDayOfPeriod)
					this.nLoanFixPeriodStartTypeID = 0;
				else
					this.nLoanFixPeriodStartTypeID = 1;

				this.NotifyPropertyChanged(() => this.LoanFixPeriodStartType);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее идентификатор перечислителя, определяющего вид графика погашения ссудной задолженности
		/// </summary>
		[RSavedProperty("T33TRSH", "p_nTRSH")]
		private decimal? ScheduleTypeOfLoanRepaymentID
		{
			get
			{
				this.CheckLoad();
				return this.nScheduleTypeOfLoanRepaymentID;
			}
			set
			{
				this.nScheduleTypeOfLoanRepaymentID = value;
				this.objScheduleTypeOfLoanRepayment = null;
				this.NotifyPropertyChanged(() => this.ScheduleTypeOfLoanRepayment);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее или устанавливающее перечислитель, определяющий вид графика погашения ссудной задолженности
		/// </summary>
		[RValidateProperty]
		public IStandardCollectionItem ScheduleTypeOfLoanRepayment
		{
			get
			{
				// The schedule item is looked up by its integer ID in the
				// TypeOfScheduleLoanRepayment collection. The lookup runs only for IDs above zero
				// and only while nothing is cached.
				if(this.objScheduleTypeOfLoanRepayment == null && this.ScheduleTypeOfLoanRepaymentID > 0 && this.ScheduleTypeOfLoanRepaymentID != null)
					this.objScheduleTypeOfLoanRepayment = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypeOfScheduleLoanRepayment).FindByID((int)this.ScheduleTypeOfLoanRepaymentID.Value);

				return this.objScheduleTypeOfLoanRepayment;
			}
			set
			{
				// The setter compares against the cached field, not the getter. Assigning an item
				// equal to the cached reference does nothing, while assigning before the first
				// read runs the full reset.
				if (value != this.objScheduleTypeOfLoanRepayment)
				{
					if (value != null)
					{
						this.nScheduleTypeOfLoanRepaymentID = value.ID;

						// For schedule ID 1, the period length limit, both choice trees and the
						// loan fixation method are cleared, and the threshold goes back to
						// TotalCurrentDebt.
						if (this.nScheduleTypeOfLoanRepaymentID == 1)
						{
							this.LoanRepayPeriodMaxMinLength = null;
							this.UsingThresholdSumRepayPeriod = RUsingTypesThresholdSumRepayPeriod.TotalCurrentDebt;
							this.GracePeriodSchemaChoiceTree = null;
							this.CompulsoryPaymentChoiceTree = null;
							this.LoanFixPeriodStartMethod = null;
						}
						else if (this.nScheduleTypeOfLoanRepaymentID == 4 || this.nScheduleTypeOfLoanRepaymentID == 6)
						{
							// For IDs 4 and 6, the same ID is copied into the interest schedule
							// through its private setter. That setter also clears the cached
							// interest item and InterestFixPeriodStartMethod without running the
							// public interest reset list.
							this.ScheduleTypeOfInterestRepaymentID = this.nScheduleTypeOfLoanRepaymentID;
							this.LoanFixPeriodStartMethod = new RAlgoritmBeginDayWork(String.Empty, "Период фиксации ссудной задолженности");
						}
						else
						{
							// For any other ID, the interest schedule is cleared through its
							// public setter, which resets every interest fixation and repayment
							// setting. A fresh loan fixation method with an empty algorithm is
							// then created.
							this.ScheduleTypeOfInterestRepayment = null;
							this.LoanFixPeriodStartMethod = new RAlgoritmBeginDayWork(String.Empty, "Период фиксации ссудной задолженности");
						}
					}
					else
					{
						// Clearing the schedule also clears the interest schedule, with its full
						// reset, and the loan fixation method.
						this.nScheduleTypeOfLoanRepaymentID = null;
						this.ScheduleTypeOfInterestRepayment = null;
						this.LoanFixPeriodStartMethod = null;
					}

					// The cache is assigned only after the branch, so the nested setters above
					// read the previous item. The resets below run for every accepted change,
					// whichever branch was taken.
					this.objScheduleTypeOfLoanRepayment = value;
					this.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment = false;
					this.IsUseAnnuityFormulaWithFirstNotAnnuityPayment = false;
					// Setting RoundingValue to None also clears the
					// IsSeparateRoundingSummInSchedule bit.
					this.RoundingValue = RScheduleSumRoundingTypes.None;
					this.LoanFixPeriodUnitCount = null;
					this.LoanFixPeriodUnitType = null;
					this.LoanFixPeriodStartType = RAccrualStartTypes.None;
					this.FixLoanPeriodOffset = null;
					this.LoanRepayPeriodStartType = RRepayStartTypes.None;
					this.TimeOfRepaymentDebt = RTimeOfRepaymentDebtTypes.BeginPeriod;
					this.DifferentialPaymentMethod = RDifferentialPaymentMethod.FromStartDebt;

					this.NotifyPropertyChanged(() => this.ScheduleTypeOfLoanRepayment);
				}
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее идентификатор правила округления всех сумм графика кредитования
		/// </summary>
		[RSavedProperty("T33RERR", "p_nRERR")]
		private decimal RoundingValueID
		{
			get
			{
				this.CheckLoad();
				return this.nRoundingValueID;
			}
			set
			{
				this.nRoundingValueID = value;
				this.NotifyPropertyChanged(() => this.RoundingValue);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее правило округлений,  определяющее, как будет производиться округление расчетов при формировании графика выдачи, погашения и графика кредитования
		/// </summary>
		public RScheduleSumRoundingTypes RoundingValue
		{
			// The stored decimal is cast directly to the enum, so an unloaded default of 0 reads
			// as whatever member has the value 0.
			get { return (RScheduleSumRoundingTypes)this.RoundingValueID; }
			set
			{
				this.nRoundingValueID = (int)value;
				// A None rounding rule also turns off separate rounding in the schedule, so that
				// bit can only stay set alongside a real rounding rule.
				if ((int)value == (int)RScheduleSumRoundingTypes.None)
					this.IsSeparateRoundingSummInSchedule = false;

				this.NotifyPropertyChanged(() => this.RoundingValue);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее строку флагов расчета суммы досрочного погашения очередного платежа графика
		/// </summary>
		[RSavedProperty("T33APPM", "p_sAPPM")]
		private string AdvancedRepaymentFlags
		{
			get
			{
				this.CheckLoad();
				// Null is turned into an empty string here, so the ByteGet, ByteSet and Substring
				// calls in the properties below never get a null string.
				if (this.sAdvancedRepaymentFlags == null)
					this.sAdvancedRepaymentFlags = String.Empty;

				return this.sAdvancedRepaymentFlags;
			}
			set
			{
				this.sAdvancedRepaymentFlags = value;
				// All three properties decoded from this string are notified, because replacing
				// the string can change any of them.
				this.NotifyPropertyChanged(() => this.IsAdvancedRepaymentAllowed);
				this.NotifyPropertyChanged(() => this.AdvancedRepaymentOrderType);
				this.NotifyPropertyChanged(() => this.AdvancedRepaymentProhibPeriodCount);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее признак возможности досрочного погашения основных сумм ссудной задолженности
		/// </summary>
		public bool IsAdvancedRepaymentAllowed
		{
			get
			{
				// A flag of "0", or an empty result from ByteGet, reads as not allowed. Any other
				// character, "-" included, reads as allowed.
				if (this.AdvancedRepaymentFlags.ByteGet(1) == "0" || String.IsNullOrEmpty(this.AdvancedRepaymentFlags.ByteGet(1)))
					return false;
				else
					return true;
			}
			set
			{
				if (value == true)
				{
					// Turning the flag on leaves the order and the count as they were, so a
					// previously chosen order comes back into effect.
					this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.ByteSet(1, "1");
					this.NotifyPropertyChanged(() => this.AdvancedRepaymentOrderType);
				}				
				else
				{
					// Turning it off also resets the order to None (a "-" in its position) and
					// blanks the count, so no stale settings remain behind a disabled flag.
					this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.ByteSet(1, "0");
					this.AdvancedRepaymentOrderType = RAdvancedRepaymentOrderTypes.None;
					this.AdvancedRepaymentProhibPeriodCount = null;
				}

				this.NotifyPropertyChanged(() => this.IsAdvancedRepaymentAllowed);
				this.NotifyPropertyChanged(() => this.AdvancedRepaymentOrderType);
				this.NotifyPropertyChanged(() => this.AdvancedRepaymentProhibPeriodCount);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее порядок досрочного погашения задолженности
		/// </summary>
		[RValidateProperty]
		public RAdvancedRepaymentOrderTypes AdvancedRepaymentOrderType
		{
			get
			{
				// "0" reads as Direct and "1" as Inverse. Anything else, including "-" or a
				// position past the end, reads as None.
				if (this.AdvancedRepaymentFlags.ByteGet(2) == "0")
					return RAdvancedRepaymentOrderTypes.Direct;
				else if (this.AdvancedRepaymentFlags.ByteGet(2) == "1")
					return RAdvancedRepaymentOrderTypes.Inverse;
				else
					return RAdvancedRepaymentOrderTypes.None;
			}
			set
			{
				// Each choice writes one character at the order position. None writes "-", which
				// the getter decodes back to None.
				if (value == RAdvancedRepaymentOrderTypes.Direct)
					this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.ByteSet(2, "0");
				else if (value == RAdvancedRepaymentOrderTypes.Inverse)
					this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.ByteSet(2, "1");
				else
					this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.ByteSet(2, "-");

				this.NotifyPropertyChanged(() => this.AdvancedRepaymentOrderType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее количество периодов действия действующего графика выдачи/погашения ссуды и действия правил, касающихся порядка погашения ссуды и графика ее выдачи (извещения) в момент очередного досрочного погашения
		/// </summary>
		[RValidateProperty]
		public decimal? AdvancedRepaymentProhibPeriodCount
		{
			get
			{
				decimal nLength = this.AdvancedRepaymentFlags.Length;
				string sProhibPeriodString;

				// Up to six characters are taken from index 2. For "1012    " (length 8) that is
				// "12    ", and for "10123" (length 5) it is "123". Strings of two characters or
				// fewer give an empty segment and so null.
				if (nLength > 2)
					sProhibPeriodString = this.AdvancedRepaymentFlags.Substring(2, (int)(nLength < 8 ? nLength - 2 : 6));
				else
					sProhibPeriodString = String.Empty;

				decimal nRetVal;
				// Decimal.TryParse ignores leading and trailing spaces, so "12    " parses to 12.
				// A blank segment or non-numeric text reads as null.
				if (sProhibPeriodString.Length > 0 && Decimal.TryParse(sProhibPeriodString, out nRetVal))
				{
					return nRetVal;
				}
				else
					return null;
			}
			set
			{
				// For strings longer than two characters, the first two are kept, the value is
				// padded to six characters, and any text from index 8 on is reattached. For
				// example, "10ABCDEFXY" set to 5 becomes "105     XY".
				if (this.AdvancedRepaymentFlags.Length > 2)
				{
					if (value.HasValue == true)
						this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.Substring(0, 2).PadRight(2, '-') + value.Value.ToString().PadRight(6, ' ') + (this.AdvancedRepaymentFlags.Length > 8 ? this.AdvancedRepaymentFlags.Substring(8) : String.Empty);
					else
						this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.Substring(0, 2).PadRight(2, '-') + "      " + (this.AdvancedRepaymentFlags.Length > 8 ? this.AdvancedRepaymentFlags.Substring(8) : String.Empty);
				}
				else
				{
					// Shorter strings are padded with "-" up to two characters first. "1" set to
					// 12 becomes "1-12    ", and an empty string becomes "--" followed by the
					// count.
					if (value.HasValue == true)
						this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.Substring(0).PadRight(2, '-') + value.Value.ToString().PadRight(6, ' ');
					else
						this.sAdvancedRepaymentFlags = this.AdvancedRepaymentFlags.Substring(0).PadRight(2, '-') + "      ";
				}

				this.NotifyPropertyChanged(() => this.AdvancedRepaymentProhibPeriodCount);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее максимальное количество периодов погашения ссудной задолженности
		/// </summary>
		[RSavedProperty("T33MNRP", "p_nMNRP")]
		public decimal? ScheduleMaxRepayPeriods
		{
			get
			{
				this.CheckLoad();
				return this.nScheduleMaxRepayPeriods;
			}
			set
			{
				this.nScheduleMaxRepayPeriods = value;
				this.NotifyPropertyChanged(() => this.ScheduleMaxRepayPeriods);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее идентификатор перечислителя, определяющий способ формирования оперативного графика погашения процентов по ссуде
		/// </summary>
		[RSavedProperty("T33TPRS", "p_nTPRS")]
		private decimal? ScheduleTypeOfInterestRepaymentID
		{
			get
			{
				this.CheckLoad();
				return this.nScheduleTypeOfInterestRepaymentID;
			}
			set
			{
				this.nScheduleTypeOfInterestRepaymentID = value;
				this.objScheduleTypeOfInterestRepayment = null;
				// Changing the interest schedule ID drops the interest fixation method through its
				// public setter, which empties the stored method ID as well.
				this.InterestFixPeriodStartMethod = null;
				this.NotifyPropertyChanged(() => this.ScheduleTypeOfInterestRepayment);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее или устанавливающее перечислитель, определяющий способ формирования оперативного графика погашения процентов по ссуде
		/// </summary>
		[RValidateProperty]
		public IStandardCollectionItem ScheduleTypeOfInterestRepayment
		{
			get
			{
				if (this.objScheduleTypeOfInterestRepayment == null && this.ScheduleTypeOfInterestRepaymentID > 0 && this.ScheduleTypeOfInterestRepaymentID != null)
					this.objScheduleTypeOfInterestRepayment = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypeOfScheduleInterestRepayment).FindByID((int)this.ScheduleTypeOfInterestRepaymentID.Value);

				return this.objScheduleTypeOfInterestRepayment;
			}
			set
			{
				// There is no equality check, so assigning even the same item runs every reset
				// below.
				this.objScheduleTypeOfInterestRepayment = value;
				if (this.objScheduleTypeOfInterestRepayment != null)
				{
					this.nScheduleTypeOfInterestRepaymentID = this.objScheduleTypeOfInterestRepayment.ID;

					// IDs 1, 4 and 6 have no interest fixation method. Every other schedule ID
					// gets a fresh method object with an empty algorithm.
					if (this.objScheduleTypeOfInterestRepayment.ID != 1 && this.objScheduleTypeOfInterestRepayment.ID != 4 && this.objScheduleTypeOfInterestRepayment.ID != 6)
						this.InterestFixPeriodStartMethod = new RAlgoritmBeginDayWork(String.Empty, "Период фиксации процентов по ссудной задолженности");
					else
						this.InterestFixPeriodStartMethod = null;
				}
				else
				{
					this.nScheduleTypeOfInterestRepaymentID = null;
					this.InterestFixPeriodStartMethod = null;
				}

				// These resets clear all interest fixation and repayment settings. Each one goes
				// through a public setter, so the dependent notifications and bit updates happen
				// as well.
				this.TimeOfRepaymentDebt = RTimeOfRepaymentDebtTypes.BeginPeriod;
				this.InterestFixPeriodUnitCount = null;
				this.InterestFixPeriodUnitType = null;
				this.InterestFixPeriodStartType = RAccrualStartTypes.None;
				this.InterestFixPeriodOffset = null;
				this.InterestRepayPeriodStartType = RRepayStartTypes.None;
				this.InterestRepayPeriodUnitCount = null;
				this.InterestRepayPeriodUnitType = null;
				this.RepayInterestPeriodOffset = null;
				this.ScheduleInterestDateCorrectionMethod = RDateCorrectionMethodsExtended.WithoutCorrection;
				this.InterestRepayPeriodMaxMinLength = null;

				this.NotifyPropertyChanged(() => this.ScheduleTypeOfInterestRepayment);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее правило корректировки дат фиксации и платежей по ссуде при наступлении выходных или праздничных дней
		/// </summary>
		[RSavedProperty("T33RDCM", "p_nRDCM")]
		private decimal? ScheduleLoanDateCorrectionMethodID
		{
			get
			{
				this.CheckLoad();
				return this.nScheduleLoanDateCorrectionMethodID;
			}
			set
			{
				this.nScheduleLoanDateCorrectionMethodID = value;
				this.NotifyPropertyChanged(() => this.ScheduleLoanDateCorrectionMethod);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее правило корректировки дат фиксации и платежей по ссуде при наступлении выходных или праздничных дней
		/// </summary>
		public RDateCorrectionMethodsExtended ScheduleLoanDateCorrectionMethod
		{
			get
			{
				// Stored 0 and null both read as WithoutCorrection, and 1 to 4 map to the four
				// named rules. Any other number reads as None, which the setter stores as null.
				if (this.ScheduleLoanDateCorrectionMethodID == 0 || this.ScheduleLoanDateCorrectionMethodID == null)
					return RDateCorrectionMethodsExtended.WithoutCorrection;
				else if(this.ScheduleLoanDateCorrectionMethodID == 1)
					return RDateCorrectionMethodsExtended.LastWorkDay;
				else if(this.ScheduleLoanDateCorrectionMethodID == 2)
					return RDateCorrectionMethodsExtended.NextWorkDay;
				else if(this.ScheduleLoanDateCorrectionMethodID == 3)
					return RDateCorrectionMethodsExtended.RepayDateLastWorkDay;
				else if(this.ScheduleLoanDateCorrectionMethodID == 4)
					return RDateCorrectionMethodsExtended.RepayDateNextWorkDay;
				else
					return RDateCorrectionMethodsExtended.None;
			}
			set
			{
				if (value == RDateCorrectionMethodsExtended.WithoutCorrection)
				{
					// Only the loan rule clears LoanRepayPeriodMaxMinLength when correction is
					// turned off; the interest counterpart leaves its length limit alone.
					this.nScheduleLoanDateCorrectionMethodID = 0;
					this.LoanRepayPeriodMaxMinLength = null;
				}				
				else if (value == RDateCorrectionMethodsExtended.LastWorkDay)
					this.nScheduleLoanDateCorrectionMethodID = 1;
				else if (value == RDateCorrectionMethodsExtended.NextWorkDay)
					this.nScheduleLoanDateCorrectionMethodID = 2;
				else if (value == RDateCorrectionMethodsExtended.RepayDateLastWorkDay)
					this.nScheduleLoanDateCorrectionMethodID = 3;
				else if (value == RDateCorrectionMethodsExtended.RepayDateNextWorkDay)
					this.nScheduleLoanDateCorrectionMethodID = 4;
				else
					this.nScheduleLoanDateCorrectionMethodID = null;

				this.NotifyPropertyChanged(() => this.ScheduleLoanDateCorrectionMethod);
			}			
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее смещение даты погашения процентов по выданной ссуде относительно даты окончания периода
		/// </summary>
		[RSavedProperty("T33PRPD", "p_nPRPD")]
		public decimal? RepayInterestPeriodOffset
		{
			get
			{
				this.CheckLoad();
				return this.nRepayInterestPeriodOffset;
			}
			set
			{
				this.nRepayInterestPeriodOffset = value;
				this.NotifyPropertyChanged(() => this.RepayInterestPeriodOffset);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее идентификатор, определяющий с чего начинается отсчет периодов в течение которых погашаются проценты по выданной ссуде
		/// </summary>
		[RSavedProperty("T33PRPB", "p_nPRPB")]
		private decimal? InterestRepayPeriodStartTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nInterestRepayPeriodStartTypeID;
			}
			set
			{
				this.nInterestRepayPeriodStartTypeID = value;
				this.NotifyPropertyChanged(() => this.InterestRepayPeriodStartType);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее перечислитель, определяющий с чего начинается отсчет периодов в течение которых погашаются проценты по выданной ссуде
		/// </summary>
		[RValidateProperty]
		public RRepayStartTypes InterestRepayPeriodStartType
		{
			get
			{
				// Null reads as None, 0 as FixDay, and any other stored number as LastDayOfPeriod.
				if (this.InterestRepayPeriodStartTypeID == null)
					return RRepayStartTypes.None;
				else if (this.InterestRepayPeriodStartTypeID == 0)
					return RRepayStartTypes.FixDay;
				else
					return RRepayStartTypes.LastDayOfPeriod;
			}
			set
			{
				if (value == RRepayStartTypes.None)
					this.nInterestRepayPeriodStartTypeID = null;
				else if (value == RRepayStartTypes.FixDay)
					this.nInterestRepayPeriodStartTypeID = 0;
				else
					this.nInterestRepayPeriodStartTypeID = 1;

				this.NotifyPropertyChanged(() => this.InterestRepayPeriodStartType);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее привило корректировки расчетных дат, связанных с правилами графика фиксации и погашения процентов ссудной задолженности
		/// </summary>
		[RSavedProperty("T33PRDC", "p_nPRDC")]
		private decimal? ScheduleInterestDateCorrectionMethodID
		{
			get
			{
				this.CheckLoad();
				return this.nScheduleInterestDateCorrectionMethodID;
			}
			set
			{
				this.nScheduleInterestDateCorrectionMethodID = value;
				this.NotifyPropertyChanged(() => this.ScheduleInterestDateCorrectionMethod);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее привило корректировки расчетных дат, связанных с правилами графика фиксации и погашения процентов ссудной задолженности
		/// </summary>
		public RDateCorrectionMethodsExtended ScheduleInterestDateCorrectionMethod
		{
			get
			{
				if (this.ScheduleInterestDateCorrectionMethodID == 0 || this.ScheduleInterestDateCorrectionMethodID == null)
					return RDateCorrectionMethodsExtended.WithoutCorrection;
				else if (this.ScheduleInterestDateCorrectionMethodID == 1)
					return RDateCorrectionMethodsExtended.LastWorkDay;
				else if (this.ScheduleInterestDateCorrectionMethodID == 2)
					return RDateCorrectionMethodsExtended.NextWorkDay;
				else if (this.ScheduleInterestDateCorrectionMethodID == 3)
					return RDateCorrectionMethodsExtended.RepayDateLastWorkDay;
				else if (this.ScheduleInterestDateCorrectionMethodID == 4)
					return RDateCorrectionMethodsExtended.RepayDateNextWorkDay;
				else
					return RDateCorrectionMethodsExtended.None;
			}
			set
			{
				if (value == RDateCorrectionMethodsExtended.WithoutCorrection)
					this.nScheduleInterestDateCorrectionMethodID =  0;
				else if (value == RDateCorrectionMethodsExtended.LastWorkDay)
					this.nScheduleInterestDateCorrectionMethodID = 1;
				else if (value == RDateCorrectionMethodsExtended.NextWorkDay)
					this.nScheduleInterestDateCorrectionMethodID = 2;
				else if (value == RDateCorrectionMethodsExtended.RepayDateLastWorkDay)
					this.nScheduleInterestDateCorrectionMethodID = 3;
				else if (value == RDateCorrectionMethodsExtended.RepayDateNextWorkDay)
					this.nScheduleInterestDateCorrectionMethodID = 4;
				else
					this.nScheduleInterestDateCorrectionMethodID = null;

				this.NotifyPropertyChanged(() => this.ScheduleInterestDateCorrectionMethod);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее идентификатор перечислителя RRepayStartTypes, определяющего правила вычисления дат фиксации и погашения ссудной задолженности
		/// </summary>
		[RSavedProperty("T33RPBM", "p_nRPBM")]
		private decimal? LoanRepayPeriodStartTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nLoanRepayPeriodStartTypeID;
			}
			set
			{
				this.nLoanRepayPeriodStartTypeID = value;
				this.NotifyPropertyChanged(() => this.LoanRepayPeriodStartType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее перечислитель RRepayStartTypes, определяющий правила вычисления дат фиксации и погашения ссудной задолженности
		/// </summary>
		public RRepayStartTypes LoanRepayPeriodStartType
		{
			get
			{
				// Unlike the interest counterpart, both null and 0 read as FixDay here. Only a
				// stored number other than 0 or 1 reads as None.
				if (this.LoanRepayPeriodStartTypeID == null || this.LoanRepayPeriodStartTypeID == 0)
					return RRepayStartTypes.FixDay;
				else if (this.LoanRepayPeriodStartTypeID == 1)
					return RRepayStartTypes.LastDayOfPeriod;
				else
					return RRepayStartTypes.None;
			}
			set
			{
				// None and FixDay are both written as 0, so setting None reads back as FixDay.
				// None cannot be kept through this setter.
				if (value == RRepayStartTypes.None || value == RRepayStartTypes.FixDay)
					this.nLoanRepayPeriodStartTypeID = 0;
				else
					this.nLoanRepayPeriodStartTypeID = 1;

				this.NotifyPropertyChanged(() => this.LoanRepayPeriodStartType);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее максимальная/минимальная длина периода погашения ссудной задолженности (в днях)
		/// </summary>
		[RValidateProperty]
		[RSavedProperty("T33RPMD", "p_nRPMD")]
		public decimal? LoanRepayPeriodMaxMinLength
		{
			get
			{
				this.CheckLoad();
				return this.nLoanRepayPeriodMaxMinLength;
			}
			set
			{
				this.nLoanRepayPeriodMaxMinLength = value;
				this.NotifyPropertyChanged(() => this.LoanRepayPeriodMaxMinLength);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее максимальная/минимальная длина периода погашения процентов ссудной задолженности (в днях)
		/// </summary>
		[RValidateProperty]
		[RSavedProperty("T33PPMD", "p_nPPMD")]
		public decimal? InterestRepayPeriodMaxMinLength
		{
			get
			{
				this.CheckLoad();
				return this.nInterestRepayPeriodMaxMinLength;
			}
			set
			{
				this.nInterestRepayPeriodMaxMinLength = value;
				this.NotifyPropertyChanged(() => this.InterestRepayPeriodMaxMinLength);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее количество смежных начальных периодов возврата, относящихся к данному графику, в течение которых заемщик не обязан выполнять платежи в погашение процентов ссудной задолженности
		/// </summary>
		[RValidateProperty]
		[RSavedProperty("T33PRPP", "p_nPRPP")]
		public decimal? InterestRepayPeriodProhibCount
		{
			get
			{
				this.CheckLoad();
				return this.nInterestRepayPeriodProhibCount;
			}
			set
			{
				this.nInterestRepayPeriodProhibCount = value;
				this.NotifyPropertyChanged(() => this.InterestRepayPeriodProhibCount);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее минимальную сумму кредита (договора), измеренную в минимальных расчетных единицах
		/// </summary>
		[RSavedProperty("T33CMIS", "p_nCMIS")]
		private decimal? CreditMinSumInMinimalUnits
		{
			get
			{
				this.CheckLoad();
				return this.nCreditMinSumInMinimalUnits;
			}
			set
			{
				this.nCreditMinSumInMinimalUnits = value;
				this.NotifyPropertyChanged(() => this.CreditMinSum);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее минимальную сумму кредита (договора), измеренную в единицах валюты
		/// </summary>
		public decimal? CreditMinSum
		{
			// The same minimal-unit conversion as CreditMaxSum. IsIssuingCreditLimitSet clears
			// this value when the limit is turned off.
			get { return this.CreditMinSumInMinimalUnits != null ? Math.Round(this.CreditMinSumInMinimalUnits.Value * this.OwnerProduct.Currency.CRCF, this.OwnerProduct.Currency.CRRM) : (decimal?)null; }
			set
			{
				if (value != null)
				{
					this.nCreditMinSumInMinimalUnits = Math.Round(value.Value / this.OwnerProduct.Currency.CRCF, 0);
				}
				else
					this.nCreditMinSumInMinimalUnits = null;

				this.NotifyPropertyChanged(() => this.CreditMinSum);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее идентификатор, для способа расчета алгоритма определения начала отсчета периода фиксации процентов
		///  по ссуде
		/// </summary>
		[RSavedProperty("T33POFB", "p_sPOFB")]
		private string InterestFixPeriodStartMethodID
		{
			get
			{
				this.CheckLoad();
				return this.sInterestFixPeriodStartMethodID;
			}
			set
			{
				this.sInterestFixPeriodStartMethodID = value;
				this.objInterestFixPeriodStartMethod = null;
				this.NotifyPropertyChanged(() => this.InterestFixPeriodStartMethod);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее способ расчета алгоритма определения начала отсчета периода фиксации процентов по ссуде
		/// </summary>
		public RAlgoritmBeginDayWork InterestFixPeriodStartMethod
		{
			get
			{
				// An algorithm object is built from the stored string only when nothing is cached
				// and the string is neither empty nor "-1". The handler is subscribed so that
				// edits inside the object flow back into the stored ID.
				if (this.objInterestFixPeriodStartMethod == null && !String.IsNullOrEmpty(this.InterestFixPeriodStartMethodID) && this.InterestFixPeriodStartMethodID != "-1")
				{
					this.objInterestFixPeriodStartMethod = new RAlgoritmBeginDayWork(this.InterestFixPeriodStartMethodID, "Период фиксации процентов по ссудной задолженности");
					this.objInterestFixPeriodStartMethod.PropertyChanged += InterestFixPeriodStartMethod_PropertyChanged;
				}

				return this.objInterestFixPeriodStartMethod;
			}
			set
			{
				// The old object is unsubscribed first, so a replaced method can no longer
				// overwrite the stored ID.
				if (this.objInterestFixPeriodStartMethod != null)
					this.objInterestFixPeriodStartMethod.PropertyChanged -= InterestFixPeriodStartMethod_PropertyChanged;

				this.objInterestFixPeriodStartMethod = value;
				if (this.objInterestFixPeriodStartMethod == null)
					this.sInterestFixPeriodStartMethodID = String.Empty;
				else
				{
					// The stored ID is written directly, bypassing the private setter. The object
					// just given therefore becomes the cache instead of being thrown away.
					this.sInterestFixPeriodStartMethodID = this.objInterestFixPeriodStartMethod.Algoritm;
					this.objInterestFixPeriodStartMethod.PropertyChanged += InterestFixPeriodStartMethod_PropertyChanged;
				}

				// The fixation unit type, count and start type are also notified, so listeners
				// re-read them after the method changes.
				this.NotifyPropertyChanged(() => this.InterestFixPeriodStartMethod);
				this.NotifyPropertyChanged(() => this.InterestFixPeriodUnitType);
				this.NotifyPropertyChanged(() => this.InterestFixPeriodUnitCount);
				this.NotifyPropertyChanged(() => this.InterestFixPeriodStartType);
			}
		}
		/// <summary>
		///  Событие, возникающее при изменении значением свойства объекта, хранящего информацию по способу расчета алгоритма
		///  определения начала отсчета периода фиксации процентов по ссуде
		/// </summary>
		private void InterestFixPeriodStartMethod_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// When the method object's Algoritm changes in place, the stored ID is kept in step.
			// The getter here returns the cached object that raised the event.
			if (e.PropertyName == "Algoritm")
			{
				this.sInterestFixPeriodStartMethodID = this.InterestFixPeriodStartMethod.Algoritm;
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее идентификатор способа расчета алгоритма
		///  (определения начала отсчета периода фиксации суммы ссудной задолженности)
		/// </summary>
		[RSavedProperty("T33PORB", "p_sPORB")]
		private string LoanFixPeriodStartMethodID
		{
			get
			{
				this.CheckLoad();
				return this.sLoanFixPeriodStartMethodID;
			}
			set
			{
				this.sLoanFixPeriodStartMethodID = value;
				this.objLoanFixPeriodStartMethod = null;
				this.NotifyPropertyChanged(() => this.LoanFixPeriodStartMethod);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее способ расчета алгоритма
		///  (определения начала отсчета периода фиксации суммы ссудной задолженности)
		/// </summary>
		public RAlgoritmBeginDayWork LoanFixPeriodStartMethod
		{
			get
			{
				// The same lazy build as InterestFixPeriodStartMethod, applied to the loan
				// fixation method, with "-1" also treated as no method.
				if (this.objLoanFixPeriodStartMethod == null && !String.IsNullOrEmpty(this.LoanFixPeriodStartMethodID) && this.LoanFixPeriodStartMethodID != "-1")
				{
					this.objLoanFixPeriodStartMethod = new RAlgoritmBeginDayWork(this.LoanFixPeriodStartMethodID, "Период фиксации ссудной задолженности");
					this.objLoanFixPeriodStartMethod.PropertyChanged += LoanFixPeriodStartMethod_PropertyChanged;
				}

				return this.objLoanFixPeriodStartMethod;
			}
			set
			{
				if (this.objLoanFixPeriodStartMethod != null)
					this.objLoanFixPeriodStartMethod.PropertyChanged -= LoanFixPeriodStartMethod_PropertyChanged;

				this.objLoanFixPeriodStartMethod = value;
				if (this.objLoanFixPeriodStartMethod == null)
					this.sLoanFixPeriodStartMethodID = String.Empty;
				else
				{
					this.sLoanFixPeriodStartMethodID = this.objLoanFixPeriodStartMethod.Algoritm;
					this.objLoanFixPeriodStartMethod.PropertyChanged += LoanFixPeriodStartMethod_PropertyChanged;
				}

				this.NotifyPropertyChanged(() => this.LoanFixPeriodStartMethod);
				this.NotifyPropertyChanged(() => this.LoanFixPeriodUnitType);
				this.NotifyPropertyChanged(() => this.LoanFixPeriodUnitCount);
				this.NotifyPropertyChanged(() => this.LoanFixPeriodStartType);
			}
		}
		/// <summary>
		///  Событие, возникающее при изменении значением свойства объекта, хранящего информацию по способу расчета алгоритма
		///  определения начала отсчета периода фиксации суммы ссудной задолженности
		/// </summary>
		private void LoanFixPeriodStartMethod_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Algoritm")
			{
				this.sLoanFixPeriodStartMethodID = this.LoanFixPeriodStartMethod.Algoritm;
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее номер периода возврата суммы ссудной задолженности (относящийся выстроенному графику), в котором заемщик обязан уплатить минимальную сумму
		/// </summary>
		[RSavedProperty("T33SUMT", "p_nSUMT")]
		[RValidateProperty]
		public decimal? LoanFixPeriodUnitNumber
		{
			get
			{
				this.CheckLoad();
				return this.nLoanFixPeriodUnitNumber;
			}
			set
			{
				this.nLoanFixPeriodUnitNumber = value;
				this.NotifyPropertyChanged(() => this.LoanFixPeriodUnitNumber);
				// The count is re-notified because the number's check compares against it, and the
				// count's own state may depend on the number.
				this.NotifyPropertyChanged(() => this.LoanFixPeriodUnitCount);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее значения параметров кредитно-ссудной части продукта, используемых ссудно-кредитным специалистом
		/// </summary>
		[RSavedProperty("T33ROFL", "p_nROFL")]
		private decimal Properties
		{
			get
			{
				this.CheckLoad();
				return this.nProperties;
			}
			set
			{
				// Every property that decodes a bit of this word is notified, because a new word
				// from storage can change any of them.
				this.nProperties = value;
				this.NotifyPropertyChanged(() => this.IsOverdraft);
				this.NotifyPropertyChanged(() => this.IsCredit);
				this.NotifyPropertyChanged(() => this.IsCreditLine);
				this.NotifyPropertyChanged(() => this.UsingThresholdSumRepayPeriod);
				this.NotifyPropertyChanged(() => this.TimeOfRepaymentDebt);
				this.NotifyPropertyChanged(() => this.CreditSumForNewlyAgree);
				this.NotifyPropertyChanged(() => this.IsIncludeComissionInSchedule);
				this.NotifyPropertyChanged(() => this.IsIncludeInterestInMinRequiredPayment);
				this.NotifyPropertyChanged(() => this.IsIncludeComissionInMinRequiredPayment);
				this.NotifyPropertyChanged(() => this.IsUseAnnuityFormulaWithFirstNotAnnuityPayment);
				this.NotifyPropertyChanged(() => this.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment);
				this.NotifyPropertyChanged(() => this.IsGracePeriodExists);
				this.NotifyPropertyChanged(() => this.IsNotRequaredLoanFullRepaymentAtOverdraftEndDate);
				this.NotifyPropertyChanged(() => this.IsAlignCreditDatesByMonth);
				this.NotifyPropertyChanged(() => this.IsAlignInterestPeriodByOverdraftEndDate);
				this.NotifyPropertyChanged(() => this.IsLoanIssuanceByPartsAllowed);
				this.NotifyPropertyChanged(() => this.IsAlignPaymentEvenLayerAfterDelayRepayment);
				this.NotifyPropertyChanged(() => this.IsSeparateRoundingSummInSchedule);
			}
		}
		/// <summary>
		///  Cвойство, возвращающее/устанавливающее значения параметров кредитно-ссудной части продукта,
		///  для доступа к значениям
		/// </summary>
		private RCreditProductRuleOperFlags PropertiesEnumeration
		{
			// The stored decimal is converted to uint and then to the flag enum. The setter
			// converts back and writes the field directly, without any notification; each flag
			// property raises its own.
			get { return (RCreditProductRuleOperFlags)(uint)this.Properties; }
			set { this.nProperties = (int)(uint)value; }
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее значение, указывающее допустимость возникновения овердрафта по операциям, которые отражаются на ло., относящийся к кредиту
		/// </summary>
		public bool IsOverdraft
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Overdraft); }
			set
			{
				// The setter acts only on a real change, so setting the current value repeats none
				// of the resets below.
				if (value != this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Overdraft))
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Overdraft, value);

					// Turning overdraft on clears the part-wise issuance flag, the loan schedule
					// type (running its reset list), the period length limit, the
					// commission-in-schedule flag and the whole advanced-repayment string. Turning
					// it off only clears the bit.
					if (value)
					{
						this.IsLoanIssuanceByPartsAllowed = false;
						this.ScheduleTypeOfLoanRepayment = null;
						this.LoanRepayPeriodMaxMinLength = null;
						this.IsIncludeComissionInSchedule = false;
						this.AdvancedRepaymentFlags = String.Empty;

						// Reading the list may itself load it and add a default period if the
						// product is not a credit line, so the count here can already be 1.
						var objPrivateList = this.PeriodOfRepaymentCreditList.Where(entry => !entry.Deleted).ToList();

						if (objPrivateList.Count() == 0)
						{
							// When no live period is left, one default period is added: zero debt
							// amount, no day offset, and a count of 1 of the time unit with ID
							// "D".
							var objDefaultNewPeriodCredits = new RPeriodOfRepaymentCredits(this.OwnerProduct, true);
							objDefaultNewPeriodCredits.DebtAmount = 0;
							objDefaultNewPeriodCredits.DebtRepaymentPeriodDayOffset = null;
							objDefaultNewPeriodCredits.DebtRepaymentPeriodUnitCount = 1;
							objDefaultNewPeriodCredits.DebtRepaymentPeriodUnitType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TimeUnits).FindByID("D");

							this.PeriodOfRepaymentCreditList.Add(objDefaultNewPeriodCredits);

							this.TimeOfRepaymentDebt = RTimeOfRepaymentDebtTypes.BeginPeriod;
						}

						// Every MOP condition is marked deleted rather than removed, so the
						// deletions reach storage when the collection is saved.
						foreach (var entry in this.ConditionsForMOPCollection)
						{
							entry.Deleted = true;
						}
					}

					this.NotifyPropertyChanged(() => this.IsOverdraft);
				}
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее значение, указывающее, что кредит выдается однократно
		/// </summary>
		public bool IsCredit
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.OnceCredit); }
			set
			{
				if (value != this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.OnceCredit))
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.OnceCredit, value);

					// Turning single credit on selects the issuing limit and drops the debt limit,
					// which clears the overdraft maximum. Overdraft-related alignment flags, the
					// loan schedule type, the threshold and both choice trees are reset, and a
					// default repayment period is ensured. Turning it off resets the rounding rule
					// to None.
					if (value)
					{
						// This setter raises no notification of its own. MethodOfCredit may
						// override it right afterwards through SumRestriction.
						this.IsIssuingCreditLimitSet = true;
						this.IsDebtLimitSet = false;
						this.MaxOverdraftSum = null;
						this.IsNotRequaredLoanFullRepaymentAtOverdraftEndDate = false;
						this.IsAlignCreditDatesByMonth = false;
						this.IsAlignInterestPeriodByOverdraftEndDate = false;
						this.ScheduleTypeOfLoanRepayment = null;
						this.UsingThresholdSumRepayPeriod = RUsingTypesThresholdSumRepayPeriod.TotalCurrentDebt;
						this.GracePeriodSchemaChoiceTree = null;
						this.CompulsoryPaymentChoiceTree = null;

						var objPrivateList = this.PeriodOfRepaymentCreditList.Where(entry => !entry.Deleted).ToList();

						// The same default-period rule as in IsOverdraft: a period is added only
						// when no non-deleted period exists.
						if (objPrivateList.Count() == 0)
						{
							RPeriodOfRepaymentCredits objDefaultNewPeriodCredits = new RPeriodOfRepaymentCredits(this.OwnerProduct, true);
							objDefaultNewPeriodCredits.DebtAmount = 0;
							objDefaultNewPeriodCredits.DebtRepaymentPeriodDayOffset = null;
							objDefaultNewPeriodCredits.DebtRepaymentPeriodUnitCount = 1;
							objDefaultNewPeriodCredits.DebtRepaymentPeriodUnitType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TimeUnits).FindByID("D");

							this.PeriodOfRepaymentCreditList.Add(objDefaultNewPeriodCredits);
						}
					}
					else
						this.RoundingValue = RScheduleSumRoundingTypes.None;

					this.NotifyPropertyChanged(() => this.IsCredit);
				}
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее значение, указывающее делать ли ссудной части кредитную линию
		/// </summary>
		public bool IsCreditLine
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.LineOfCredit); }
			set
			{
				if (value != this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.LineOfCredit))
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.LineOfCredit, value);

					// Turning the credit line on clears nearly all loan and interest schedule
					// settings. It also marks every repayment period and every MOP condition
					// deleted, because a credit line uses neither.
					if (value)
					{
						this.IsLoanIssuanceByPartsAllowed = false;
						this.IsNotRequaredLoanFullRepaymentAtOverdraftEndDate = false;
						this.IsAlignCreditDatesByMonth = false;
						this.IsAlignInterestPeriodByOverdraftEndDate = false;
						this.ScheduleTypeOfLoanRepayment = null;
						this.ScheduleTypeOfInterestRepayment = null;
						this.LoanRepayPeriodMaxMinLength = null;
						this.IsIncludeComissionInSchedule = false;
						this.AdvancedRepaymentFlags = String.Empty;
						this.LoanFixPeriodUnitCount = null;
						this.LoanFixPeriodUnitType = null;
						this.LoanFixPeriodStartType = RAccrualStartTypes.None;
						this.FixLoanPeriodOffset = null;
						this.UsingThresholdSumRepayPeriod = RUsingTypesThresholdSumRepayPeriod.TotalCurrentDebt;
						this.GracePeriodSchemaChoiceTree = null;
						this.CompulsoryPaymentChoiceTree = null;

						// All entries are marked deleted, including any default period just added
						// by the list getter.
						foreach (var entry in this.PeriodOfRepaymentCreditList)
						{
							entry.Deleted = true;
						}

						foreach (var entry in this.ConditionsForMOPCollection)
						{
							entry.Deleted = true;
						}

						// The repayment timing goes back to BeginPeriod, the same value the
						// schedule setters reset it to.
						this.TimeOfRepaymentDebt = RTimeOfRepaymentDebtTypes.BeginPeriod;
					}

					this.NotifyPropertyChanged(() => this.IsCreditLine);
				}
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее метод кредитования
		/// </summary>
		[RValidateProperty]
		public RMethodOfCreditTypes MethodOfCredit
		{
			get
			{
				// Priority decides when several bits are set: Credit wins over CreditLine, which
				// wins over Overdraft. Bits for Credit and Overdraft together read as Credit.
				if (this.IsCredit)
					return RMethodOfCreditTypes.Credit;
				else if (this.IsCreditLine)
					return RMethodOfCreditTypes.CreditLine;
				else if (this.IsOverdraft)
					return RMethodOfCreditTypes.Overdraft;
				else
					return RMethodOfCreditTypes.None;
			}
			set
			{
				// The chosen flag is set first and the other two are cleared afterwards. The flag
				// setters act only on changes, so clearing an already clear flag triggers no
				// resets.
				if (value == RMethodOfCreditTypes.Credit)
				{
					this.IsCredit = true;
					this.IsCreditLine = false;
					this.IsOverdraft = false;
					// IsCredit has just set the issuing limit on, but None then clears both limit
					// bits. That also nulls the credit min and max sums and resets the
					// newly-agreed sum rule. After choosing Credit, both limit flags end up false.
					this.SumRestriction = RCreditRestrictionsTypes.None;
				}
				else if (value == RMethodOfCreditTypes.CreditLine)
				{
					this.IsCredit = false;
					this.IsCreditLine = true;
					this.IsOverdraft = false;
					this.NotifyPropertyChanged(() => this.SumRestriction);
				}
				else if (value == RMethodOfCreditTypes.Overdraft)
				{
					this.IsCredit = false;
					this.IsCreditLine = false;
					this.IsOverdraft = true;
					this.NotifyPropertyChanged(() => this.SumRestriction);
				}

				// These notifications are raised for every value, including None, which changes no
				// bits. The loan schedule is re-notified because the method changes its validity
				// rule.
				this.NotifyPropertyChanged(() => this.MethodOfCredit);
				this.NotifyPropertyChanged(() => this.ScheduleTypeOfLoanRepayment);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение RUsingTypesThresholdSumRepayPeriod, определяющее вид пороговой суммы,
		///  в отношении которой будет определяться факт принадлежности ссуды к минимальным платежам, используемые на постоянной основе
		/// </summary>
		public RUsingTypesThresholdSumRepayPeriod UsingThresholdSumRepayPeriod
		{
			get
			{
				// One bit holds the choice: set reads as NewlyEstablishedDebt, clear as
				// TotalCurrentDebt.
				if (this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag3))
					return RUsingTypesThresholdSumRepayPeriod.NewlyEstablishedDebt;
				else
					return RUsingTypesThresholdSumRepayPeriod.TotalCurrentDebt;
			}
			set
			{
				// Any value other than TotalCurrentDebt sets the bit, so the setter has no third
				// state.
				if ((int)value == (int)RUsingTypesThresholdSumRepayPeriod.TotalCurrentDebt)
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag3, false);
				else
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag3, true);

				this.NotifyPropertyChanged(() => this.UsingThresholdSumRepayPeriod);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение RRepayStartTypes, определяющее начало отсчета 
		///  периода для вычисления обязательных платежей процентам по ссуде
		/// </summary>
		public RTimeOfRepaymentDebtTypes TimeOfRepaymentDebt
		{
			get
			{
				// One bit holds the timing: set reads as EndPeriod, clear as BeginPeriod. Any
				// value other than BeginPeriod sets the bit.
				if (this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag4))
					return RTimeOfRepaymentDebtTypes.EndPeriod;
				else
					return RTimeOfRepaymentDebtTypes.BeginPeriod;
			}
			set
			{
				if ((int)value == (int)RTimeOfRepaymentDebtTypes.BeginPeriod)
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag4, false);
				else
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag4, true);

				this.NotifyPropertyChanged(() => this.TimeOfRepaymentDebt);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение RCreditSumForNewlyAgreePeriod, определяющее сумму кредита 
		///  на указанных кредитных условиях, рассчитанную на вновь согласованный период
		/// </summary>
		public RCreditSumForNewlyAgreePeriod CreditSumForNewlyAgree
		{
			get
			{
				// Two bits encode three choices, and the NotAssign bit wins. If both are set, the
				// value reads as NotAssign. If only the MinCreditSum bit is set, it reads as
				// MinCreditSum. If neither is set, it reads as MaxCreditSum.
				if (this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag18))
					return RCreditSumForNewlyAgreePeriod.NotAssign;
				else if (this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag5))
					return RCreditSumForNewlyAgreePeriod.MinCreditSum;
				else
					return RCreditSumForNewlyAgreePeriod.MaxCreditSum;
			}
			set
			{
				// Each branch writes both bits, so at most one of them is set after any assignment
				// through this property.
				if (value == RCreditSumForNewlyAgreePeriod.MinCreditSum)
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag5, true);
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag18, false);
				}
				else if (value == RCreditSumForNewlyAgreePeriod.MaxCreditSum)
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag5, false);
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag18, false);
				}
				else
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag5, false);
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag18, true);
				}

				this.NotifyPropertyChanged(() => this.CreditSumForNewlyAgree);
			}
		}
		/// <summary>
		///  Свойство, возвращающее/устанавливающее значение, указывающее необходимость учитывать при формировании графика платежей по возврату ссуды (по ссудной задолженности и по процентам) комиссии по ссуде
		/// </summary>
		public bool IsIncludeComissionInSchedule
		{
			// This flag and the ones following through IsSeparateRoundingSummInSchedule each map
			// to a single bit. Their setters write the bit unconditionally and raise a
			// notification, whether or not the value changed.
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag6); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag6, value);
				this.NotifyPropertyChanged(() => this.IsIncludeComissionInSchedule);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, указывающее необходимость учитывать в сумме минимального обязательного платежа сумму начисленных процентов по ссуде
		/// </summary>
		public bool IsIncludeInterestInMinRequiredPayment
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag7); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag7, value);
				this.NotifyPropertyChanged(() => this.IsIncludeInterestInMinRequiredPayment);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, указывающее необходимость учитывать в сумме минимального обязательного платежа сумму комиссии
		/// </summary>
		public bool IsIncludeComissionInMinRequiredPayment
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag8); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag8, value);
				this.NotifyPropertyChanged(() => this.IsIncludeComissionInMinRequiredPayment);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее формула вычисления аннуитета используется для расчета неаннуитетного платежа по формуле аннуитетного (в первом периоде погашения ссудной задолженности)
		/// </summary>
		public bool IsUseAnnuityFormulaWithFirstNotAnnuityPayment
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag9); }
			set
			{
				// Turning either annuity variant on clears the repayment prohibition count.
				// Turning it off leaves that count as it is.
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag9, value);
				if (value)
					this.RepayProhibPeriodUnitCount = null;

				this.NotifyPropertyChanged(() => this.IsUseAnnuityFormulaWithFirstNotAnnuityPayment);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее формула вычисления аннуитета используется для расчета неаннуитетного платежа по формуле аннуитетного (в первом и последнем периоде погашения ссудной задолженности)
		/// </summary>
		public bool IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag10); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag10, value);
				if (value)
					this.RepayProhibPeriodUnitCount = null;

				this.NotifyPropertyChanged(() => this.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, определяющее необходимость расчета для ссуды "льготного периода"
		/// </summary>
		public bool IsGracePeriodExists
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag11); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag11, value);
				this.NotifyPropertyChanged(() => this.IsGracePeriodExists);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, указывающее на то, что при переходе на Дату Действует до = Дате Окончания Действия Договора будет рассчитывается график погашения основной суммы долга, а данный флаг в этом случае сбрасывается
		/// </summary>
		public bool IsNotRequaredLoanFullRepaymentAtOverdraftEndDate
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag12); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag12, value);
				this.NotifyPropertyChanged(() => this.IsNotRequaredLoanFullRepaymentAtOverdraftEndDate);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, указывающее на то, что первая и последняя дата погашения ссудной задолженности в договорах по открытию возобновляемой кредитной линии (овердрафта) с кредитными картами совпадает с датой открытия кредитной линии и датой окончания кредитной линии
		/// </summary>
		public bool IsAlignCreditDatesByMonth
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag13); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag13, value);
				this.NotifyPropertyChanged(() => this.IsAlignCreditDatesByMonth);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, определяющее по завершении формирования первого оперативного графика погашения ссудной задолженности добавлять ли к периоду фиксации процентов по ссуде период с начала отсчета его действия (дата фиксации первого периода в ОГПС ссудной задолженности) до окончания действия продукта (дата фиксации первого периода в ОГПС процентов)
		/// </summary>
		public bool IsAlignInterestPeriodByOverdraftEndDate
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag14); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag14, value);
				this.NotifyPropertyChanged(() => this.IsAlignInterestPeriodByOverdraftEndDate);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, определяющее придерживаться ли схемы выдачи/погашения ссуды только в пределах одного банковского сообщения
		/// </summary>
		public bool IsLoanIssuanceByPartsAllowed
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag15); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag15, value);
				this.NotifyPropertyChanged(() => this.IsLoanIssuanceByPartsAllowed);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, определяющее применять ли к задержанным платежам алгоритм корректировки платежей в случаях переполнения слоя
		/// </summary>
		public bool IsAlignPaymentEvenLayerAfterDelayRepayment
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag16); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag16, value);
				this.NotifyPropertyChanged(() => this.IsAlignPaymentEvenLayerAfterDelayRepayment);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, определяющее добавлять ли строку с суммой выдачи в график погашения
		/// </summary>
		public bool IsSeparateRoundingSummInSchedule
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag17); }
			set
			{
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag17, value);
				this.NotifyPropertyChanged(() => this.IsSeparateRoundingSummInSchedule);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, определяющее выбрано ли ограничение на суммы выдачи/кредита
		/// </summary>
		public bool IsIssuingCreditLimitSet
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag19); }
			set
			{
				// This setter raises no notification; SumRestriction notifies on behalf of both
				// limit flags.
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag19, value);

				// Dropping the issuing limit clears both credit sums and resets the newly-agreed
				// sum rule to MaxCreditSum, clearing both of its bits.
				if (!value)
				{
					this.CreditMaxSum = null;
					this.CreditMinSum = null;
					this.CreditSumForNewlyAgree = RCreditSumForNewlyAgreePeriod.MaxCreditSum;
				}
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее значение, определяющее выбрано ли ограничение на ссудную задолженность
		/// </summary>
		public bool IsDebtLimitSet
		{
			get { return this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag20); }
			set
			{
				// Dropping the debt limit clears the overdraft maximum, the only value tied to
				// that limit.
				this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag20, value);

				if (!value)
					this.MaxOverdraftSum = null;
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее строку флагов, определяющих формулу для расчета дифференцированного платежа
		/// </summary>
		[RValidateProperty]
		public RDifferentialPaymentMethod DifferentialPaymentMethod
		{
			get
			{
				// Two bits encode four states. The FromSecond bit alone reads as
				// FromSecondDebtPeriod, the FromThird bit alone as FromThirdDebtPeriod, neither as
				// FromStartDebt, and both as None.
				if (this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag21) && !this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag22))
					return RDifferentialPaymentMethod.FromSecondDebtPeriod;
				else if (!this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag21) && this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag22))
					return RDifferentialPaymentMethod.FromThirdDebtPeriod;
				else if (!this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag21) && !this.PropertiesEnumeration.BitGet(RCreditProductRuleOperFlags.Flag22))
					return RDifferentialPaymentMethod.FromStartDebt;
				else
					return RDifferentialPaymentMethod.None;
			}
			set
			{
				// The setter writes both bits for each choice. None sets both, which the getter
				// reads back as None and VirtCheckValue reports as an error.
				if (value == RDifferentialPaymentMethod.FromSecondDebtPeriod)
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag21, true);
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag22, false);
				}
				else if (value == RDifferentialPaymentMethod.FromThirdDebtPeriod)
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag21, false);
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag22, true);
				}
				else if (value == RDifferentialPaymentMethod.FromStartDebt)
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag21, false);
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag22, false);
				}
				else
				{
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag21, true);
					this.PropertiesEnumeration = this.PropertiesEnumeration.SetFlag(RCreditProductRuleOperFlags.Flag22, true);
				}

				this.NotifyPropertyChanged(() => this.DifferentialPaymentMethod);
			}
		}
		/// <summary>
		///  Свойство, возвращающее выбранные ограничения на сумму кредита
		/// </summary>
		[RValidateProperty]
		public RCreditRestrictionsTypes SumRestriction
		{
			get
			{
				// The two limit bits combine into four restriction values. For example, issuing
				// limit off with debt limit on reads as DebtLimit.
				if (this.IsIssuingCreditLimitSet && this.IsDebtLimitSet)
					return RCreditRestrictionsTypes.DebtAndIssuingLimit;
				else if (!this.IsIssuingCreditLimitSet && this.IsDebtLimitSet)
					return RCreditRestrictionsTypes.DebtLimit;
				else if (this.IsIssuingCreditLimitSet && !this.IsDebtLimitSet)
					return RCreditRestrictionsTypes.IssuingCreditLimit;
				else
					return RCreditRestrictionsTypes.None;
			}
			set
			{
				// Both flags are set through their public setters, so clearing one also clears the
				// sums tied to it.
				if (value == RCreditRestrictionsTypes.DebtAndIssuingLimit)
				{
					this.IsIssuingCreditLimitSet = true;
					this.IsDebtLimitSet = true;
				}
				else if (value == RCreditRestrictionsTypes.DebtLimit)
				{
					this.IsIssuingCreditLimitSet = false;
					this.IsDebtLimitSet = true;
				}
				else if (value == RCreditRestrictionsTypes.IssuingCreditLimit)
				{
					this.IsIssuingCreditLimitSet = true;
					this.IsDebtLimitSet = false;
				}
				else
				{
					this.IsIssuingCreditLimitSet = false;
					this.IsDebtLimitSet = false;
				}

				this.NotifyPropertyChanged(() => this.SumRestriction);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее идентификатор дерева правил для описания  условий предоставления льготного периода с баланса банка при выдаче кредита
		/// </summary>
		[RSavedProperty("T33GPCT", "p_nGPCT")]
		private decimal? GracePeriodChoiceTreeID
		{
			get
			{
				this.CheckLoad();
				return this.nGracePeriodSchemaChoiceTreeID;
			}
			set
			{
				this.nGracePeriodSchemaChoiceTreeID = value;
				this.objGracePeriodSchemaChoiceTree = null;
				this.NotifyPropertyChanged(() => this.GracePeriodSchemaChoiceTree);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее дерево правил для описания  условий предоставления льготного периода с баланса банка при выдаче кредита
		/// </summary>
		public RNamedListOfChoice GracePeriodSchemaChoiceTree
		{
			get
			{
				// The tree is fetched through RBusinessObjectFactory by ID only when nothing is
				// cached and the ID is above zero. GetReferencesOnUsedObjects can trigger this
				// fetch.
				if (this.objGracePeriodSchemaChoiceTree == null && this.GracePeriodChoiceTreeID > 0 && this.GracePeriodChoiceTreeID != null)
					this.objGracePeriodSchemaChoiceTree = RBusinessObjectFactory.Current.GetObject<RNamedListOfChoice>(this.GracePeriodChoiceTreeID.Value);

				return this.objGracePeriodSchemaChoiceTree;
			}
			set
			{
				// The ID field is written directly, so the tree just given becomes the cache.
				// Assigning the cached reference again does nothing.
				if (this.objGracePeriodSchemaChoiceTree != value)
				{
					this.objGracePeriodSchemaChoiceTree = value;
					if (this.objGracePeriodSchemaChoiceTree == null)
						this.nGracePeriodSchemaChoiceTreeID = null;
					else
						this.nGracePeriodSchemaChoiceTreeID = this.objGracePeriodSchemaChoiceTree.ID;

					this.NotifyPropertyChanged(() => this.GracePeriodSchemaChoiceTree);
				}
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее идентификатор дерева условий для описания условий получения прибыли по кредитному договору 
		/// </summary>
		[RSavedProperty("T33CPCT", "p_nCPCT")]
		private decimal? CompulsoryPaymentChoiceTreeID
		{
			get
			{
				this.CheckLoad();
				return this.nCompulsoryPaymentChoiceTreeID;
			}
			set
			{
				this.nCompulsoryPaymentChoiceTreeID = value;
				this.objCompulsoryPaymentChoiceTree = null;
				this.NotifyPropertyChanged(() => this.CompulsoryPaymentChoiceTree);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее дерево условий для описания условий получения прибыли по кредитному договору 
		/// </summary>
		public RNamedListOfChoice CompulsoryPaymentChoiceTree
		{
			get
			{
				// The same lazy factory lookup as GracePeriodSchemaChoiceTree, applied to the
				// compulsory payment tree.
				if (this.objCompulsoryPaymentChoiceTree == null && this.CompulsoryPaymentChoiceTreeID > 0 && this.CompulsoryPaymentChoiceTreeID != null)
					this.objCompulsoryPaymentChoiceTree = RBusinessObjectFactory.Current.GetObject<RNamedListOfChoice>(this.CompulsoryPaymentChoiceTreeID.Value);

				return this.objCompulsoryPaymentChoiceTree;
			}
			set
			{
				if (this.objCompulsoryPaymentChoiceTree != value)
				{
					this.objCompulsoryPaymentChoiceTree = value;
					if (this.objCompulsoryPaymentChoiceTree == null)
						this.nCompulsoryPaymentChoiceTreeID = null;
					else
						this.nCompulsoryPaymentChoiceTreeID = this.objCompulsoryPaymentChoiceTree.ID;

					this.NotifyPropertyChanged(() => this.CompulsoryPaymentChoiceTree);
				}
			}
		}
		/// <summary>
		///  Свойство возвращающее или устанавливающее идентификатор способа вычисления срока на который устанавливается период кредитования.
		/// </summary>
		[RSavedProperty("T33DPSI", "p_nDPSI")]
		private decimal? DebtRepaymentPeriodSchemeID
		{
			get
			{
				this.CheckLoad();
				return this.nDebtRepaymentPeriodSchemeID;
			}
			set
			{
				this.nDebtRepaymentPeriodSchemeID = value;
				this.objDebtRepaymentPeriodScheme = null;
				this.NotifyPropertyChanged(() => this.DebtRepaymentPeriodScheme);
			}
		}
		/// <summary>
		///  Свойство возвращающее или устанавливающее способ вычисления срока на который устанавливается период кредитования.
		/// </summary>
		public INamedValue DebtRepaymentPeriodScheme
		{
			get
			{
				// The scheme is resolved from the PossibleValues of this property's own metadata
				// attribute, read through the indexer. If the attribute is missing or no value
				// matches, the cache stays null and the lookup repeats on the next read.
				if (this.objDebtRepaymentPeriodScheme == null)
				{
					if (this.DebtRepaymentPeriodSchemeID != null)
					{
						var attribute = this["DebtRepaymentPeriodScheme"];
						if (attribute != null)
						{
							// Both sides are compared through Convert.ToInt32, which rounds to the
							// nearest integer, so a stored 2.4 matches an option with value 2. The
							// first match wins.
							IList<INamedValue> collection = attribute.PossibleValues.Where(entry => Convert.ToInt32(entry.Value) == Convert.ToInt32(this.DebtRepaymentPeriodSchemeID)).ToList();
							if (collection.Count() > 0)
								this.objDebtRepaymentPeriodScheme = collection[0];
						}
					}
				}

				return this.objDebtRepaymentPeriodScheme;
			}
			set
			{
				// The value is stored only when it is boxed as a decimal; the as conversion yields
				// null for any other boxed type.
				if (value != null)
					this.nDebtRepaymentPeriodSchemeID = value.Value as decimal?;
				else
					this.nDebtRepaymentPeriodSchemeID = null;

				// The cache is cleared rather than set to the value, so the next read re-resolves
				// the scheme from the attribute's possible values.
				this.objDebtRepaymentPeriodScheme = null;
				this.NotifyPropertyChanged(() => this.DebtRepaymentPeriodScheme);
			}
		}
		/// <summary>
		///  Свойство возвращающее или устанавливающее идентификатор способа вычисления срока на который устанавливается период кредитования
		/// </summary>
		[RSavedProperty("T33IRPS", "p_nIRPS")]
		private decimal? InterestRepaymentPeriodSchemeID
		{
			get
			{
				this.CheckLoad();
				return this.nInterestRepaymentPeriodSchemeID;
			}
			set
			{
				this.nInterestRepaymentPeriodSchemeID = value;
				this.objInterestRepaymentPeriodScheme = null;
				this.NotifyPropertyChanged(() => this.InterestRepaymentPeriodScheme);
			}
		}
		/// <summary>
		///  Свойство возвращающее или устанавливающее способ вычисления срока на который устанавливается период кредитования процентов
		/// </summary>
		public INamedValue InterestRepaymentPeriodScheme
		{
			get
			{
				// The same lookup through the attribute's PossibleValues as
				// DebtRepaymentPeriodScheme, applied to the interest scheme.
				if (this.objInterestRepaymentPeriodScheme == null)
				{
					if (this.InterestRepaymentPeriodSchemeID != null)
					{
						var attribute = this["InterestRepaymentPeriodScheme"];
						if (attribute != null)
						{
							IList<INamedValue> collection = attribute.PossibleValues.Where(entry => Convert.ToInt32(entry.Value) == Convert.ToInt32(this.InterestRepaymentPeriodSchemeID)).ToList();
							if (collection.Count() > 0)
								this.objInterestRepaymentPeriodScheme = collection[0];
						}
					}
				}

				return this.objInterestRepaymentPeriodScheme;
			}
			set
			{
				if (value != null)
					this.nInterestRepaymentPeriodSchemeID = value.Value as decimal?;
				else
					this.nInterestRepaymentPeriodSchemeID = null;

				this.objInterestRepaymentPeriodScheme = null;
				this.NotifyPropertyChanged(() => this.InterestRepaymentPeriodScheme);
			}
		}
		/// <summary>
		///  Свойство, возвращающее или устанавливающее строку для свойств продукта по умолчанию
		/// </summary>
		[RSavedProperty("P_sOPTIONS", "", "", LoadOraType = DbParameterType.Varchar2, LoadDirection = ParameterDirection.Input)]
		private string XMLOPtionString
		{
			get
			{
				// When the part has no option string of its own, it takes the owner's current
				// string on read. This getter does not call CheckLoad.
				if (String.IsNullOrEmpty(this.sXmlOptionString) && !String.IsNullOrEmpty(this.OwnerProduct.XMLOPtionString))
					this.sXmlOptionString = this.OwnerProduct.XMLOPtionString;

				return this.sXmlOptionString;
			}
			set
			{
				this.sXmlOptionString = value;
				this.NotifyPropertyChanged(() => this.XMLOPtionString);
			}
		}
		/// <summary>
		///  Свойство, возвращающее объекты периодов ссудной задолженности из набора периодов организуемого для кредитной линии "от и до"
		/// </summary>
		public RPeriodOfRepaymentCreditsCollection PeriodOfRepaymentCreditList
		{
			get
			{
				// On first read, the collection is built for the owner product and loaded. If the
				// product is not a credit line and nothing was loaded, a default period is added,
				// using the same values as IsOverdraft and IsCredit.
				if (this.objPeriodOfRepaymentCreditList == null)
				{
					this.objPeriodOfRepaymentCreditList = new RPeriodOfRepaymentCreditsCollection(this.OwnerProduct);
					this.objPeriodOfRepaymentCreditList.Load();

					if (this.IsCreditLine == false && this.objPeriodOfRepaymentCreditList.Count() == 0)
					{
						RPeriodOfRepaymentCredits objDefaultNewPeriodCredits = new RPeriodOfRepaymentCredits(this.OwnerProduct, true);
						objDefaultNewPeriodCredits.DebtAmount = 0;
						objDefaultNewPeriodCredits.DebtRepaymentPeriodDayOffset = null;
						objDefaultNewPeriodCredits.DebtRepaymentPeriodUnitCount = 1;
						objDefaultNewPeriodCredits.DebtRepaymentPeriodUnitType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TimeUnits).FindByID("D");

						this.objPeriodOfRepaymentCreditList.Add(objDefaultNewPeriodCredits);
					}
				}

				return this.objPeriodOfRepaymentCreditList;
			}
			set
			{
				this.objPeriodOfRepaymentCreditList = value;
				this.NotifyPropertyChanged(() => this.PeriodOfRepaymentCreditList);
			}
		}
		/// <summary>
		///  Свойство, возвращающее объекты условий формирования МОП ссуды из набора условий, определяющих особенности расчета и формирования МОП суммы ссуды
		/// </summary>
		public RConditionsForMOPCollection ConditionsForMOPCollection
		{
			get
			{
				if (this.objConditionsForMOPCollection == null)
				{
					// The collection is keyed by the owner product, as the repayment periods are,
					// and loaded on first read.
					this.objConditionsForMOPCollection = new RConditionsForMOPCollection(this.OwnerProduct);
					this.objConditionsForMOPCollection.Load();
				}

				return this.objConditionsForMOPCollection;
			}
			set
			{
				this.objConditionsForMOPCollection = value;
				this.NotifyPropertyChanged(() => this.ConditionsForMOPCollection);
			}
		}
		/// <summary>
		///  Свойство, возвращающее объекты условий формирования 376 МОП для подтверждения получения запрошенного кредита, с указанием требуемого значения параметра в задании, относящиеся к данному Договору1.
		/// </summary>
		public RSettignUpRepaymentOnCreditCollection SettignUpRepaymentOnCreditCollection
		{
			get
			{
				if (this.objSettignUpRepaymentOnCreditCollection == null)
				{
					// Unlike the other two collections, this one is built with the part itself
					// rather than the owner product.
					this.objSettignUpRepaymentOnCreditCollection = new RSettignUpRepaymentOnCreditCollection(this);
					this.objSettignUpRepaymentOnCreditCollection.Load();
				}

				return objSettignUpRepaymentOnCreditCollection;
			}
			set
			{
				this.objSettignUpRepaymentOnCreditCollection = value;
				this.NotifyPropertyChanged(() => this.SettignUpRepaymentOnCreditCollection);
			}
		}
		#endregion

		/// <summary>
		/// Reading each collection property here creates and loads it if needed, so FullLoad also
		/// brings in collections that were never touched before.
		/// </summary>
		protected override void VirtFullLoad()
		{
			base.VirtFullLoad();

			this.PeriodOfRepaymentCreditList.FullLoad();
			this.ConditionsForMOPCollection.FullLoad();
			this.SettignUpRepaymentOnCreditCollection.FullLoad();
		}

		/// <summary>
		/// Only the two choice trees are reported. Reading them may fetch them through the factory
		/// if their IDs are set.
		/// </summary>
		public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
		{
			List<IBDObjectReference> retVal = new List<IBDObjectReference>();

			if(this.CompulsoryPaymentChoiceTree != null)
				retVal.Add(this.CompulsoryPaymentChoiceTree);

			if(this.GracePeriodSchemaChoiceTree != null)
				retVal.Add(this.GracePeriodSchemaChoiceTree);

			return retVal;
		}

		/// <summary>
		/// Only method objects that are already cached get validated. A method stored only as an ID
		/// that was never read through its property is not checked here.
		/// </summary>
		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			IErrorCollection errors = base.VirtValidateBeforeSaving(provider);

			if (this.objInterestFixPeriodStartMethod != null)
			{
				errors.AddRange(this.objInterestFixPeriodStartMethod.Validate());
			}

			if (this.objLoanFixPeriodStartMethod != null)
			{
				errors.AddRange(this.objLoanFixPeriodStartMethod.Validate());
			}

			return errors;
		}

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection retVal = base.VirtCheckValue(propName, propValue);

			// Property names are compared case-insensitively, and each branch adds errors only for
			// its own property. Names not listed get only the base checks.
			if (String.Compare(propName, "CreditDurationUnitCount", true) == 0)
			{
				// Zero and negative durations are rejected; null passes, because comparisons with
				// null are false.
				decimal? nAmount = propValue as decimal?;
				if (nAmount <= 0 && nAmount != null)
				{
					retVal.Add(new RError("TEXT", "Не указан срок кредита"));
				}
			}
			else if (String.Compare(propName, "SumRestriction", true) == 0)
			{
				// propValue must be a boxed RCreditRestrictionsTypes value. For an overdraft
				// outside category 19, IssuingCreditLimit and None are rejected. For single credit
				// or category 19, only None is accepted. A credit line gets no rule here.
				RCreditRestrictionsTypes? nValue = (RCreditRestrictionsTypes)propValue;
				if (this.MethodOfCredit == RMethodOfCreditTypes.Overdraft && (decimal?)this.OwnerProduct.TypicalAgreeCategoryID != 19)
				{
					if(nValue == RCreditRestrictionsTypes.IssuingCreditLimit || nValue == RCreditRestrictionsTypes.None)
						retVal.Add(new RError("TEXT", "Выбранное ограничение не доступно для данного метода кредитования"));
				}
				else if(this.MethodOfCredit == RMethodOfCreditTypes.Credit || (decimal?)this.OwnerProduct.TypicalAgreeCategoryID == 19)
				{
					if(nValue != RCreditRestrictionsTypes.None)
						retVal.Add(new RError("TEXT", "Выбранное ограничение не доступно для данного метода кредитования"));
				}
			}
			else if (String.Compare(propName, "MethodOfCredit", true) == 0)
			{
				// Only None is rejected, so any of the three real methods passes.
				RMethodOfCreditTypes? nValue = (RMethodOfCreditTypes)propValue;
				if (nValue == RMethodOfCreditTypes.None)
				{
					retVal.Add(new RError("TEXT", "Не выбран метод кредитования"));
				}
			}
			else if (String.Compare(propName, "CreditDurationUnitType", true) == 0)
			{
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				if (objValue == null)
				{
					// A missing unit type is an error only when a duration count has been entered.
					if (this.CreditDurationUnitCount != null)
					{
						retVal.Add(new RError("TEXT", "Не указан срок кредита"));
					}
				}
			}
			else if (String.Compare(propName, "CreditDurationAdditionDays", true) == 0)
			{
				// Negative days are rejected, while zero and null pass.
				decimal? nAmount = propValue as decimal?;
				if (nAmount < 0 && nAmount != null)
				{
					retVal.Add(new RError("TEXT", "Дополнительное количество дней к сроку договора должно быть положительным"));
				}
			}
			else if (String.Compare(propName, "ScheduleTypeOfLoanRepayment", true) == 0)
			{
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				// A missing loan schedule type is an error except for a credit line, which clears
				// the schedule type itself.
				if (objValue == null && !this.IsCreditLine)
				{
					retVal.Add(new RError("TEXT", "Не выбран тип графика погашения основного долга"));
				}
			}
			else if (String.Compare(propName, "LoanRepayPeriodMaxMinLength", true) == 0)
			{
				// Only values below 1 are rejected here; null passes.
				decimal? nValue = propValue as decimal?;
				if (nValue < 1 && nValue != null)
				{
					retVal.Add(new RError("TEXT", "Ограничение на длину периода должно быть в диапазоне от 1 до 99999"));
				}
			}
			else if (String.Compare(propName, "AdvancedRepaymentOrderType", true) == 0)
			{
				RAdvancedRepaymentOrderTypes? nValue = (RAdvancedRepaymentOrderTypes)propValue;
				// An order of None is an error only while advanced repayment is allowed. The
				// allowed setter resets the order to None when it is turned off.
				if (this.IsAdvancedRepaymentAllowed && nValue == RAdvancedRepaymentOrderTypes.None)
				{
					retVal.Add(new RError("TEXT", "Не выбран порядок досрочного погашения"));
				}
			}
			else if (String.Compare(propName, "AdvancedRepaymentProhibPeriodCount", true) == 0)
			{
				decimal? nValue = propValue as decimal?;
				// Only negative counts are rejected; null and zero pass.
				if (nValue < 0 && nValue != null)
				{
					retVal.Add(new RError("TEXT", "Количество периодов запрета досрочного погашения должно быть в диапазоне от 0 до 999999"));
				}
			}
			else if (String.Compare(propName, "LoanFixPeriodUnitCount", true) == 0)
			{
				// The current property is read instead of propValue. A count below 1 is an error
				// only when a loan schedule is set and its ID is not 1.
				if (this.LoanFixPeriodUnitCount < 1 && this.LoanFixPeriodUnitCount != null && this.ScheduleTypeOfLoanRepayment != null && this.ScheduleTypeOfLoanRepayment.ID != 1)
				{
					retVal.Add(new RError("TEXT", "Количество периодов фиксации ссудной задолженности должно быть в диапазоне от 1 до 99999"));
				}
			}
			else if (String.Compare(propName, "LoanFixPeriodUnitNumber", true) == 0)
			{
				// Because && binds before ||, the test reads as (negative and not null) or
				// (greater than the count). With count 2, a number of 3 fails, and with a null
				// count the second comparison is false.
				if (this.LoanFixPeriodUnitNumber < 0 && this.LoanFixPeriodUnitNumber != null || this.LoanFixPeriodUnitNumber > this.LoanFixPeriodUnitCount)
				{
					retVal.Add(new RError("TEXT", "Номер периода фиксации тольже быть >= 0 и <= " + this.LoanFixPeriodUnitCount));
				}
			}
			else if (String.Compare(propName, "RepayProhibPeriodUnitCount", true) == 0)
			{
				// Only negative counts are rejected; null and zero pass.
				decimal? nValue = propValue as decimal?;
				if (nValue < 0 && nValue != null)
				{
					retVal.Add(new RError("TEXT", "Количество периодов запрета погашения ссуды должно быть в диапазоне от 0 до 99999"));
				}
			}
			else if (String.Compare(propName, "RepayProhibPeriodUnitType", true) == 0)
			{
				// The check runs only while no loan schedule item is cached in the field and no unit
				// type is chosen.
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				if (this.objScheduleTypeOfLoanRepayment == null && objValue == null)
				{
					// The loan schedule getter may look the item up even though the cached field
					// was null. The error needs a non-zero or null count, a found schedule item,
					// and either schedule ID 1 or overdraft mode.
					if ((this.RepayProhibPeriodUnitCount != 0 || this.RepayProhibPeriodUnitCount == null) && this.ScheduleTypeOfLoanRepayment != null && (this.ScheduleTypeOfLoanRepayment.ID == 1 || this.IsOverdraft))
					{
						retVal.Add(new RError("TEXT", "Не выбран тип периода запрета погашения ссудной задолженности"));
					}
				}
			}
			else if (String.Compare(propName, "ScheduleTypeOfInterestRepayment", true) == 0)
			{
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				// A missing interest schedule type is an error except for a credit line.
				if (objValue == null && !this.IsCreditLine)
				{
					retVal.Add(new RError("TEXT", "Не выбран тип графика погашения процентов по ссуде"));
				}
			}
			else if (String.Compare(propName, "InterestFixPeriodUnitCount", true) == 0)
			{
				decimal? nAmount = propValue as decimal?;
				// Once a fixation unit type is selected, a count that is null or below 1 is an
				// error. Without a unit type, any count passes.
				if ((nAmount < 1 && nAmount != null || nAmount == null) && this.InterestFixPeriodUnitType != null)
				{
					retVal.Add(new RError("TEXT", "Количество периодов фиксации процентов по ссудной задолженности должно быть в диапазоне от 1 до 99999"));
				}
			}
			else if (String.Compare(propName, "InterestFixPeriodUnitType", true) == 0)
			{
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				// The unit type is required only for interest schedules whose ID is not 1, 4 or 6,
				// which matches the IDs that get no fixation method.
				if (objValue == null && this.ScheduleTypeOfInterestRepayment != null && this.ScheduleTypeOfInterestRepayment.ID != 1 && this.ScheduleTypeOfInterestRepayment.ID != 4 && this.ScheduleTypeOfInterestRepayment.ID != 6)
				{
					retVal.Add(new RError("TEXT", "Не выбран тип периода фиксации процентов по ссудной задолженности"));
				}
			}
			else if (String.Compare(propName, "InterestFixPeriodStartType", true) == 0)
			{
				RAccrualStartTypes? nValue = (RAccrualStartTypes)propValue;
				// A start type of None is an error only while a fixation unit type is selected.
				if (nValue == RAccrualStartTypes.None && this.InterestFixPeriodUnitType != null)
				{
					retVal.Add(new RError("TEXT", "Не выбрано начало отсчета периода начисления процентов по ссудной задолженности"));
				}
			}
			else if (String.Compare(propName, "InterestRepayPeriodUnitCount", true) == 0)
			{
				decimal? nValue = propValue as decimal?;
				// With a repayment unit type selected, null and negative counts are rejected,
				// while zero passes.
				if ((nValue < 0 && nValue != null || nValue == null) && this.InterestRepayPeriodUnitType != null)
				{
					retVal.Add(new RError("TEXT", "Количество периодов погашения процентов по ссудной задолженности должно быть в диапазоне от 1 до 99999"));
				}
			}
			else if (String.Compare(propName, "InterestRepayPeriodUnitType", true) == 0)
			{
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				if (objValue == null && this.ScheduleTypeOfInterestRepayment != null && this.ScheduleTypeOfInterestRepayment.ID != 1 && this.ScheduleTypeOfInterestRepayment.ID != 4 && this.ScheduleTypeOfInterestRepayment.ID != 6)
				{
					retVal.Add(new RError("TEXT", "Не выбран тип периода погашения процентов по ссудной задолженности"));
				}
			}
			else if (String.Compare(propName, "InterestRepayPeriodStartType", true) == 0)
			{
				RRepayStartTypes nValue = (RRepayStartTypes)propValue;
				// propValue is unboxed without a nullable, so it must be a boxed RRepayStartTypes
				// value. None fails only for interest schedules whose ID is not 1, 4 or 6.
				if (nValue == RRepayStartTypes.None && this.ScheduleTypeOfInterestRepayment != null && this.ScheduleTypeOfInterestRepayment.ID != 1 && this.ScheduleTypeOfInterestRepayment.ID != 4 && this.ScheduleTypeOfInterestRepayment.ID != 6)
				{
					retVal.Add(new RError("TEXT", "Не выбрано начало отсчета периодов погашения процентов по ссудной задолженности"));
				}
			}
			else if (String.Compare(propName, "InterestRepayPeriodMaxMinLength", true) == 0)
			{
				decimal? nValue = propValue as decimal?;
				// Values below 1 are rejected; null passes.
				if (nValue < 1 && nValue != null)
				{
					retVal.Add(new RError("TEXT", "Ограничение на длину периода должно быть в диапазоне от 1 до 99999"));
				}
			}
			else if (String.Compare(propName, "InterestRepayPeriodProhibCount", true) == 0)
			{
				decimal? nValue = propValue as decimal?;
				// Negative counts are rejected; null and zero pass.
				if (nValue < 0 && nValue != null)
				{
					retVal.Add(new RError("TEXT", "Количество периодов отсрочки погашения процентов по ссуде должно быть в диапазоне от 0 до 99999"));
				}
			}
			else if (String.Compare(propName, "DifferentialPaymentMethod", true) == 0)
			{
				// The current property is read instead of propValue. Only the both-bits-set state,
				// which decodes to None, fails.
				if (this.DifferentialPaymentMethod == RDifferentialPaymentMethod.None)
				{
					retVal.Add(new RError("TEXT", "Не выбрана формула платежа!"));
				}
			}

			return retVal;
		}

		#endregion

		#region Сохранение
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// The part is saved first. Each collection is then saved on the same provider only if
			// it was loaded and reports a change.
			base.VirtSave(pConnection);

			if (this.objPeriodOfRepaymentCreditList != null && this.objPeriodOfRepaymentCreditList.Changed)
				this.objPeriodOfRepaymentCreditList.Save(pConnection);

			if (this.objConditionsForMOPCollection != null && this.objConditionsForMOPCollection.Changed)
				this.objConditionsForMOPCollection.Save(pConnection);

			if (this.objSettignUpRepaymentOnCreditCollection != null && this.objSettignUpRepaymentOnCreditCollection.Changed)
				this.objSettignUpRepaymentOnCreditCollection.Save(pConnection);
		}

		public override bool NeedToSave
		{
			get
			{
				// A change in any loaded collection marks the part as needing a save, even when
				// its own fields are unchanged. This keeps NeedToSave in step with what VirtSave
				// writes.
				if (base.NeedToSave)
					return true;

				if (this.objPeriodOfRepaymentCreditList != null && this.objPeriodOfRepaymentCreditList.Changed)
					return true;

				if (this.objConditionsForMOPCollection != null && this.objConditionsForMOPCollection.Changed)
					return true;

				if (this.objSettignUpRepaymentOnCreditCollection != null && this.objSettignUpRepaymentOnCreditCollection.Changed)
					return true;

				return false;
			}
		}
		#endregion
	}
}
