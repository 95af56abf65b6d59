/*
 * Represents one tranche entry in a credit line's funding scheme, loaded, saved and deleted
 * through the stored procedures named on the class, with the New and Deleted flags sent as numeric
 * inputs. Every stored property getter calls CheckLoad before reading its backing field, and
 * setters raise change notifications. Derived objects are cached and rebuilt when their key field
 * changes: the sum in the agreement currency, the duration period, the base agreement, the
 * sub-agreement and the product. The duration period subscribes back to this object, so edits made
 * on it are written into the stored fields and recompute EndDate from DateEffective.
 * VirtCheckValue checks dates and sums against the base agreement.
 */
using System;
using System.Data;
using System.ComponentModel;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.ExportOUT;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Query;
using QUARATOR.Core.RC.QueryEntities.DataProviders;
using QUARATOR.Core.RC.QueryEntities.RS;
using QUARATOR.Core.SimpleFilter;
using QUARATOR.Core.SimpleFilter.FactoryGenerators;

namespace QUARATOR.Business.Agree
{
	/// <summary>
	/// Способ представления финансирования по КЛ
	/// </summary>
	[RLoadProcedure("Agreend.GetTrunshGraphForCreditLine", ThisOnly = true)]	// procedure load this object
	[RSavedClassProperty("", "IsDeleted", "IsDeleted", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
	[RSavedProcedure("Agreend.SaveTrunshGraphForCreditLine", ThisOnly = true)]	// save this object	
	[RDeleteProcedure("Agreend.DeleteTrunshForCreditLine", ThisOnly = true)]
	[RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
	public class RTranshGraphForCreditLineAgree : RBaseObject
	{
		#region Constructor
		/// <param name="baseAgree">базовый договор</param>
		/// <param name="trunshCount">количество траншей</param>
		/// <param name="subagreeBankProductCategory">категория банковского продукта = способу предоставления транша</param>
		public RTranshGraphForCreditLineAgree(RBaseAgree baseAgree, decimal trunshCount, decimal subagreeBankProductCategory, bool isNew = false)
		{
			// Keeps both the ID and the passed instance, so BaseAgree returns this instance while
			// the IDs match instead of fetching it again; baseAgree must not be null because its
			// ID is read here.
			this.d_baseAgreeID = baseAgree.ID;
			this.u_baseAgree = baseAgree;
			this.d_TranshCount = trunshCount;
			this.d_bankingAccomodationType = subagreeBankProductCategory;
			this.New = isNew;
		}

		/// <param name="tgid">ИД транша</param>
		public RTranshGraphForCreditLineAgree(decimal tgid)
		{
			// Only the sub-agreement ID is set; the object is marked as not new so it is treated
			// as an existing record.
			this.SubAgreeID = tgid;			// идентификатор загружаемого транша
			this.New = false;
		}

		public RTranshGraphForCreditLineAgree()
		{ }
		#endregion Constructor

		#region Properties
		/// <summary>
		/// Besides being saved, a value of 1 makes DateEffective validation require the date to lie
		/// in the base agreement's overdraft period, and Equals compares it when neither side has a
		/// SubAgreeID.
		/// </summary>
		private decimal? d_TranshCount = null;											// !TranshCount
		/// <summary>Количество траншей в данном способе предоставления</summary>
		[RSavedProperty("N58TCNT", "TranshCount", DeleteName = "TranshCount")]
		[RSavedProperty("N58TCNT_", "", LoadDirection = ParameterDirection.Input)]
		public decimal? TranshCount
		{
			get { CheckLoad(); return d_TranshCount; }
			set { d_TranshCount = value; RaisePropertyChanged(() => TranshCount); }
		}

		
		private DateTime? dt_DateEffective = null;						// !DateEffective
		[RSavedProperty("N58DTEF", "DateEffective")]
		[RValidateProperty()]
		public DateTime? DateEffective
		{
			get { CheckLoad(); return dt_DateEffective; }
			set
			{
				// EndDate is recomputed only for a changed, non-null date and a complete period
				// (positive count and a type other than None); clearing the date leaves EndDate as
				// it was.
				if (dt_DateEffective != value)
				{
					if (value.HasValue)
					{
						if (DurationPeriod.NumberOfPeriods > 0 &&
							DurationPeriod.NumberOfPeriods != null &&
							DurationPeriod.PeriodTypeCode != RPeriodCode.None)
						{
							this.EndDate = DurationPeriod.GetFinishPeriodDate(value.Value);
						}
					}
				}
				// The field is assigned and the notification raised even when the value is
				// unchanged.
				dt_DateEffective = value;
				RaisePropertyChanged(() => DateEffective);
			}
		}

		private decimal? d_TranshSumm = null;												// ?TranshSumm
		/// <summary>Сумма транша или доли транша</summary>
		[RValidateProperty()]
		[RSavedProperty("N58SUMM", "TranshSumm")]
		public decimal? TranshSumm
		{
			get { CheckLoad(); return d_TranshSumm; }
			set
			{
				// Dropping the cached RSum makes TranshSum rebuild it from the new amount on the
				// next read.
				d_TranshSumm = value;
				u_transhSum = null;
				NotifyPropertyChanged("Changed");
				RaisePropertyChanged(() => TranshSum);
				RaisePropertyChanged(() => TranshSumm);
			}
		}

		private QUARATOR.Business.Money.RSum u_transhSum = null;
		/// <summary>Сумма транша или доли транша</summary>
		public Business.Money.RSum TranshSum
		{
			get
			{
				// A null amount yields a null sum; otherwise one RSum in the base agreement's
				// currency is built and reused until TranshSumm changes.
				if (TranshSumm == null) return null;
				if (u_transhSum == null)
				{
					u_transhSum = new Money.RSum(this.BaseAgree.AgreeCurrency, this.TranshSumm.Value);
				}
				return u_transhSum;
			}
			set
			{
				if (value == null)
				{ this.TranshSumm = null; return; }
				// The TranshSumm setter called next clears u_transhSum again, so the next read
				// builds a new RSum from TranshSumm rather than returning the assigned instance.
				u_transhSum = value;
				this.TranshSumm = value.Amount / this.BaseAgree.AgreeCurrency.CRCF;
			}
		}

		private decimal? d_operationDocumentID = null;										// ?OperationDocumentID
		/// <summary>Идентификатор проводки документом;определяет факт выдачи.</summary>
		[RSavedProperty("N58SEID", "OperationDocumentID")]
		public decimal? OperationDocumentID
		{
			get { CheckLoad(); return d_operationDocumentID; }
			set { d_operationDocumentID = value; RaisePropertyChanged(() => OperationDocumentID); }
		}
		
		private decimal? d_PeriodsNumberOfActionDaterange = null;						// !PeriodsNumberOfActionDaterange
		/// <summary>Количество периодов;продолжительность в блоке Период действия;точный срок действия</summary>
		[RSavedProperty("N58OVDT", "PeriodsNumberOfActionDaterange")]
		public decimal? PeriodsNumberOfActionDaterange
		{
			get { CheckLoad(); return d_PeriodsNumberOfActionDaterange; }
			// Each of the three period fields' setters detaches the handler from the cached
			// duration and discards it, so the next DurationPeriod read rebuilds it from the
			// current fields and the old object can no longer write back into this one.
			set { d_PeriodsNumberOfActionDaterange = value; if (u_durationPeriod != null) u_durationPeriod.PropertyChanged -= u_durationPeriod_PropertyChanged; u_durationPeriod = null; RaisePropertyChanged(() => DurationPeriod); RaisePropertyChanged(() => PeriodsNumberOfActionDaterange); }
		}

		private string s_PeriodsTypeOfActionDaterange = null;							// ?PeriodsTypeOfActionDaterange
		/// <summary>Тип периода;точный срок действия</summary>
		[RSavedProperty("N58DTTP", "PeriodsTypeOfActionDaterange")]
		public string PeriodsTypeOfActionDaterange
		{
			// A null type is replaced by an empty string and stored, so callers never get null.
			get { CheckLoad(); if (string.IsNullOrEmpty(s_PeriodsTypeOfActionDaterange)) s_PeriodsTypeOfActionDaterange = string.Empty; return s_PeriodsTypeOfActionDaterange; }
			set { s_PeriodsTypeOfActionDaterange = value; if (u_durationPeriod != null) u_durationPeriod.PropertyChanged -= u_durationPeriod_PropertyChanged; u_durationPeriod = null; RaisePropertyChanged(() => DurationPeriod); RaisePropertyChanged(() => PeriodsTypeOfActionDaterange); }
		}

		private decimal? d_additionalDaysCount = null;									// ?AdditionalDaysCount
		/// <summary>Дополнительное число дней</summary>
		[RSavedProperty("N58OFDT", "AdditionalDaysCount")]
		public decimal? AdditionalDaysCount
		{
			get { CheckLoad(); return d_additionalDaysCount; }
			set { d_additionalDaysCount = value; if (u_durationPeriod != null) u_durationPeriod.PropertyChanged -= u_durationPeriod_PropertyChanged; u_durationPeriod = null; RaisePropertyChanged(() => DurationPeriod); RaisePropertyChanged(() => AdditionalDaysCount); }
		}
		private QUARATOR.Common.RDatePeriodDuration u_durationPeriod = null;
		/// <summary>Интервал доступности</summary>
		[RValidateProperty()]
		public RDatePeriodDuration DurationPeriod
		{
			get
			{
				// The stored type symbol is converted to a number with RUnitToDays.Symbol2Number
				// before the duration is built; the subscription is what carries edits on the
				// duration back into this object.
				if (u_durationPeriod == null)
				{ u_durationPeriod = new RDatePeriodDuration(RUnitToDays.Symbol2Number(PeriodsTypeOfActionDaterange), PeriodsNumberOfActionDaterange, AdditionalDaysCount); u_durationPeriod.PropertyChanged += new PropertyChangedEventHandler(u_durationPeriod_PropertyChanged); }
				return u_durationPeriod;
			}
		}
		/// <summary>
		/// Writes the changed part straight into its backing field rather than through the setter,
		/// because the setters would discard the very duration object raising this event; then
		/// recomputes EndDate when the date is known and the period is complete.
		/// </summary>
		private void u_durationPeriod_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "NumberOfPeriods":
					this.d_PeriodsNumberOfActionDaterange = this.DurationPeriod.NumberOfPeriods;
					if (DateEffective != null && DurationPeriod.NumberOfPeriods > 0 && DurationPeriod.NumberOfPeriods != null && DurationPeriod.PeriodTypeCode != RPeriodCode.None)
						EndDate = DurationPeriod.GetFinishPeriodDate(DateEffective.Value);

					RaisePropertyChanged(() => DurationPeriod); break;
				case "AdditionDays":
					this.d_additionalDaysCount = this.DurationPeriod.AdditionDays;
					if (DateEffective != null && DurationPeriod.NumberOfPeriods > 0 && DurationPeriod.NumberOfPeriods != null && DurationPeriod.PeriodTypeCode != RPeriodCode.None)
						EndDate = DurationPeriod.GetFinishPeriodDate(DateEffective.Value);
					RaisePropertyChanged(() => DurationPeriod); break;
				case "PeriodTypeCode":
					// The numeric period type is converted back to its stored symbol with
					// RUnitToDays.Number2Symbol.
					this.s_PeriodsTypeOfActionDaterange = RUnitToDays.Number2Symbol(this.DurationPeriod.PeriodTypeCode);
					if (DateEffective != null && DurationPeriod.NumberOfPeriods > 0 && DurationPeriod.NumberOfPeriods != null && DurationPeriod.PeriodTypeCode != RPeriodCode.None)
						EndDate = DurationPeriod.GetFinishPeriodDate(DateEffective.Value);
					RaisePropertyChanged(() => DurationPeriod); break;
			}
		}
		
		private DateTime? endDate;								// EndDate
		/// <summary>Дата окончания транша</summary>
		[RValidateProperty()]
		public DateTime? EndDate
		{
			get
			{
				// EndDate is computed only while no value is held; once it is set or computed,
				// later period changes update it only through the DateEffective setter or the
				// duration handler.
				if (!endDate.HasValue)
				{
					if (DateEffective != null && DurationPeriod.NumberOfPeriods > 0 && DurationPeriod.NumberOfPeriods != null && DurationPeriod.PeriodTypeCode != RPeriodCode.None)
						endDate = DurationPeriod.GetFinishPeriodDate(DateEffective.Value);
				}
				return endDate;
			}
			set
			{ endDate = value; RaisePropertyChanged(() => EndDate); RaisePropertyChanged(() => DurationPeriod); }
		}

		private decimal d_baseAgreeID = 0;											// !BaseAgreeID *Agree
		/// <summary>Ид базового договора, которому присуща Схема по предоставлению транша</summary>
		[RSavedProperty("N58AGID", "BaseAgreeID", DeleteName = "BaseAgreeID")]
		[RSavedProperty("N58AGID_", "", LoadDirection = ParameterDirection.Input)]
		public decimal BaseAgreeID
		{
			get { CheckLoad(); return d_baseAgreeID; }
			set { d_baseAgreeID = value; RaisePropertyChanged(() => BaseAgreeID); RaisePropertyChanged(() => BaseAgree); }
		}

		private RBaseAgree u_baseAgree = null;								// !BaseAgreeID *Agree
		/// <summary>Схема по предоставлению транша</summary>
		public RBaseAgree BaseAgree
		{
			get
			{
				// A positive ID loads the agreement once; a zero ID drops the cache; a differing
				// positive ID reloads it. A negative ID neither loads nor replaces the cached
				// instance.
				if (u_baseAgree == null)
				{
					if (this.BaseAgreeID > 0)
					{
						u_baseAgree = RBaseAgree.GetAgree(this.BaseAgreeID);
					}
				}
				else
				{
					if (this.BaseAgreeID == 0) u_baseAgree = null;
					else if (u_baseAgree.ID != BaseAgreeID)
						if (this.BaseAgreeID > 0)
						{
							u_baseAgree = RBaseAgree.GetAgree(this.BaseAgreeID);
						}
				}
				return u_baseAgree;
			}
			private set { u_baseAgree = value; }
		}

		private decimal? d_subAgreeID = null;										// ?SubAgreeID *Agree
		/// <summary>Ид субдоговора; присваивается при загрузке по договорам ссуды (транш кредитной линии)</summary>
		[RSavedProperty("N58TGID", "SubAgreeID", DeleteName = "SubAgreeID")]
		[RSavedProperty("N58TGID_", "", LoadDirection = ParameterDirection.Input)]
		public decimal? SubAgreeID
		{
			get { CheckLoad(); return d_subAgreeID; }
			set { d_subAgreeID = value; RaisePropertyChanged(() => SubAgreeID); RaisePropertyChanged(() => SubAgree); }
		}

		private RBaseAgree u_subAgree = null;
		/// <summary>Транш</summary>
		public RBaseAgree SubAgree
		{
			get
			{
				// A null SubAgreeID returns null without clearing the cache; otherwise the same
				// load, drop and reload rules as BaseAgree apply.
				if (SubAgreeID != null)
				{
					if (u_subAgree == null)
					{
						if (SubAgreeID.Value > 0)
						{
							u_subAgree = RBaseAgree.GetAgree(SubAgreeID.Value);
						}
					}
					else
					{
						if (SubAgreeID.Value == 0) u_subAgree = null;
						else if (u_subAgree.ID != SubAgreeID.Value)
							if (SubAgreeID.Value > 0)
							{
								u_subAgree = RBaseAgree.GetAgree(SubAgreeID.Value);
							}
					}
				}
				else
				{
					return null;
				}
				return u_subAgree;
			}
		}

		private decimal d_bankingAccomodationType = 0;										// !BankingAccomodationType
		/// <summary>Категория банковского продукта тип транша из справочника</summary>
		[RSavedProperty("N58BACP", "BankingAccomodationType", DeleteName = "BankingAccomodationType")]
		[RSavedProperty("N58BACP_", "", LoadDirection = ParameterDirection.Input)]
		public decimal BankingAccomodationType
		{
			get { CheckLoad(); return d_bankingAccomodationType; }
			set { d_bankingAccomodationType = value; NotifyPropertyChanged(() => BankingAccomodationType); NotifyPropertyChanged("Changed"); }
		}


		
		private decimal? d_productCode = null;											// ?ProductCode
		/// <summary>Банковский продукт, по которому выдается транш</summary>
		[RSavedProperty("N58AGTP", "ProductCode")]
		public decimal? ProductCode
		{
			get { CheckLoad(); return d_productCode; }
			set { d_productCode = value; NotifyPropertyChanged(() => ProductCode); RaisePropertyChanged(() => SubProduct); NotifyPropertyChanged("Changed"); }
		}

		private QUARATOR.BankProduct.Product.RProductBase u_subProduct;
		/// <summary>Банковский продукт, по которому выдается транш</summary>
		public QUARATOR.BankProduct.Product.RProductBase SubProduct
		{
			get
			{
				// A positive ProductCode builds the product once and rebuilds it when the cached
				// ID differs; a null code drops the cache, and a zero code drops it unless the
				// cached product's own ID is 0.
				if (u_subProduct == null)
				{
					if (ProductCode != null)
					{
						if (ProductCode > 0)
						{
							u_subProduct = new QUARATOR.BankProduct.Product.RProductBase(ProductCode.Value);
						}
					}
				}
				else
				{
					if (ProductCode == null) u_subProduct = null;
					else if (ProductCode.Value == 0)
					{
						if (u_subProduct.ID != 0) u_subProduct = null;
					}
					else if (u_subProduct.ID != ProductCode.Value) u_subProduct = new QUARATOR.BankProduct.Product.RProductBase(ProductCode.Value);
				}
				return u_subProduct;
			}
			set
			{
				// Only a product whose ID is 0 is cached as given. For another product only the
				// code changes: with a cached ID of 5 and a new product with ID 7, ProductCode
				// becomes 7, and the next read sees 5 ≠ 7 and builds a new product from 7 instead
				// of using the assigned instance.
				if (value == null) d_productCode = 0;
				else if (value.ID == 0) u_subProduct = value;
				else d_productCode = value.ID;
				RaisePropertyChanged(() => ProductCode);
				RaisePropertyChanged(() => SubProduct);
			}
		}

		/// <summary>
		/// Получить\установить значение, определяющее факт предоставления транша.
		/// True  - транш выдается (документом, планом, субдоговором);
		/// False - транш не выдается (информация введена только в рамках способа предоставления)
		/// </summary>
		public bool TrunshIsGiven
		{
			get
			{
				// A tranche counts as given when it is linked to a non-zero sub-agreement or to an
				// operation document.
				if (this.SubAgreeID != null && this.SubAgreeID != 0)
					return true;
				if (this.OperationDocumentID != null)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Получить\установить значение, определяющее факт предоставления транша.
		/// True  - транш выдан по плану;
		/// False - транш не выдван по плану
		/// </summary>
		public bool TrunshIsGivenByPlan
		{
			get
			{
				// A non-zero ProductCode marks the tranche as given by plan; this gates the
				// DurationPeriod checks and the missing-term error in VirtCheckValue.
				if (this.ProductCode != null && this.ProductCode != 0)
					return true;
				return false;
			}
		}
		#endregion Properties

		[RSavedProperty("", "IsNew")]
		public decimal IsNew
		{
			// Exposes the flags as 1 or 0 to match the Number-typed IsNew and IsDeleted
			// class-level save properties.
			get { return this.New ? 1 : 0; }
		}
		
		[RSavedProperty("", "IsDeleted")]
		public decimal IsDeleted
		{
			get
			{
				return this.Deleted ? 1 : 0;
			}
		}

		/// <summary>
		/// Plain stored value saved as IsByPlan; it is not derived from TrunshIsGivenByPlan.
		/// </summary>
		[RSavedProperty("", "IsByPlan")]
		public decimal ByPlan { get; set; }

		#region Methods
		/// <summary>
		/// Сохраняет траншевый график
		/// </summary>
		protected override void VirtSave(IRSaveProvider provider)
		{
			base.VirtSave(provider);
		}
		/// <summary>
		/// Валидация значений свойств
		/// </summary>
		/// <param name="propName">Имя проверяемого свойства</param>
		/// <param name="propValue">Значение проверяемого свойства</param>		
		protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			// Errors from the base check come first; the checks below only add to them.
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);

			switch (propName)
			{
				case "DurationPeriod":
					if (TrunshIsGivenByPlan)
					{
						if (this.PeriodsNumberOfActionDaterange == null || this.PeriodsNumberOfActionDaterange <= 0)
							errors.Add(new RError("TEXT", "Не задано число периодов срока действия"));
						if (string.IsNullOrEmpty(this.PeriodsTypeOfActionDaterange))
							errors.Add(new RError("TEXT", "Не задан тип периода срока действия"));
						// Lifted comparisons with a null date are false, so a missing agreement
						// end date or EndDate produces no error here.
						if (this.EndDate != null && this.EndDate >= this.BaseAgree.AgreeDeActivateDate)
							errors.Add(new RError("TEXT", $"Дата окончания периода транша '{this.EndDate:d}' превышает дату окончания действия договора"));
						if (this.DateEffective != null && this.DateEffective > this.EndDate)
							errors.Add(new RError("TEXT", $"Дата окончания периода транша '{this.EndDate:d}' меньше даты выдачи транша"));
					}
					break;
				case "TranshSumm":
					if (this.TranshSumm == null || this.TranshSumm <= 0)
						errors.Add(new RError("TEXT", $"Не задана планируемая сумма выдачи для транша"));
					break;
				case "DateEffective":
					if (this.DateEffective != null)
					{
						if (this.DateEffective >= this.BaseAgree.AgreeDeActivateDate)
							errors.Add(new RError("TEXT", "Дата выдачи транша превышает дату окончания действия договора"));
						// Both bounds are inclusive: a first tranche dated exactly on the
						// overdraft start or expiration passes.
						if (this.TranshCount == 1 && (this.DateEffective < this.BaseAgree.OverdraftDateEffective || this.DateEffective > this.BaseAgree.OverdraftDateExpiration))
							errors.Add(new RError("TEXT", $"Дата выдачи первого транша должна попадать в период с {this.BaseAgree.OverdraftDateEffective} по {this.BaseAgree.OverdraftDateExpiration}"));
						// With an incomplete period the end-date checks are skipped, and a missing
						// term is reported only for tranches given by plan.
						if (DurationPeriod.PeriodTypeCode != RPeriodCode.None &&
							DurationPeriod.NumberOfPeriods > 0 && DurationPeriod.NumberOfPeriods != null)
						{
							if (EndDate >= this.BaseAgree.AgreeDeActivateDate)
								errors.Add(new RError("TEXT", $"Дата окончания периода транша '{EndDate:d}' превышает дату окончания действия договора"));
							if (this.DateEffective > EndDate)
								errors.Add(new RError("TEXT", $"Даты выдачи транша превышает дату окончания периода транша '{EndDate:d}' "));
						}
						else if (this.TrunshIsGivenByPlan)
							errors.Add(new RError("TEXT", "Не задан срок действия договора транша"));
					}
					else
						errors.Add(new RError("TEXT", "Не задана дата выдачи транша"));
					break;
			}
			return errors;
		}

		/// <summary>
		/// Once either side has a SubAgreeID, only those IDs are compared. Without one on both
		/// sides, entries with BaseAgreeID 10, TranshCount 2 and BankingAccomodationType 3 are
		/// equal whatever their dates or sums.
		/// </summary>
		public override bool Equals(object obj)
		{
			RTranshGraphForCreditLineAgree transhGraph = obj as RTranshGraphForCreditLineAgree;
			if (transhGraph == null) return false;
			if (this.SubAgreeID != null)
				return this.SubAgreeID == transhGraph.SubAgreeID;
			else if (transhGraph.SubAgreeID != null)
				return this.SubAgreeID == transhGraph.SubAgreeID;
			else
			{ return (this.BaseAgreeID == transhGraph.BaseAgreeID && this.TranshCount == transhGraph.TranshCount && this.BankingAccomodationType == transhGraph.BankingAccomodationType); }
		}

		public override object Clone()
		{
			// MemberwiseClone shares the cached duration with the source, so the clone drops its
			// reference and builds its own from the copied fields on the next read; the other
			// cached objects stay shared.
			var transhGraph = (RTranshGraphForCreditLineAgree)base.MemberwiseClone();
			if (transhGraph.u_durationPeriod != null)
				transhGraph.u_durationPeriod.PropertyChanged -= transhGraph.u_durationPeriod_PropertyChanged;
			transhGraph.u_durationPeriod = null;
			return transhGraph;
		}
		#endregion Methods
	}
}
