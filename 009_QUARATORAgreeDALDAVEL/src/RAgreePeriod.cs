/*
 * Keeps an agreement's signing, start and end dates in line with the term rules of its bank
 * product, and checks them. The view binds to the date properties, which read and write straight
 * through to the wrapped agreement. SetDefDateEnd runs from the constructor and whenever the start
 * date changes. It picks the allowed end range, the end-date text and the visibility flags from
 * the product's ContractTerm, and it may fill in a default end date. Every end-date write goes
 * through CheckWorkDay, which may move the date to a working day before storing it. VirtCheckValue
 * checks a proposed date against the same term rules, and database functions supply the
 * multiple-term periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using QUARATOR.Business.Agree;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.TypeManager;
using System.Windows;
using QUARATOR.View.Core.Mdi;

using QUARATOR.Agree.Services;
using QUARATOR.BankProduct.Product;

using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Address;
using QUARATOR.Collection;
using System.Globalization;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Raises onDatesAgreePeriodChanged when the start or end date changes to a value whose checks
    /// give only warnings, so listeners can recalculate things that depend on the dates.
    /// </summary>
    public class RAgreePeriod : RValidateableObject
    {
        public delegate void AgreeActivateDateChangedEventHandler(object sender);

        public event AgreeActivateDateChangedEventHandler onDatesAgreePeriodChanged;

		/// <summary>
		/// The order matters. If the agreement has no start date, the AgreeActivateDate setter runs
		/// SetDefDateEnd before BankProductOption and IsEditableMode are assigned. The explicit
		/// SetDefDateEnd call at the end then runs again with the product option in place. No
		/// handlers can be attached yet, so the date event does not fire here.
		/// </summary>
		public RAgreePeriod(RBaseAgree rAgree, bool isViewMode = true)
		{
            Agree = rAgree;
            // Writes only when the agreement has no start date, because the setter does nothing
            // when the value is unchanged.
            AgreeActivateDate = Agree.AgreeActivateDate ?? REnvironment.Current.OperDate;
            AgreeSubscriptionDate = Agree.AgreeSubscriptionDate ?? REnvironment.Current.OperDate;
            BankProductOption = rAgree.BankProductOption;
            IsEditableMode = !isViewMode;
            SetDefDateEnd();
		}

        public bool IsEditableMode { get; set; }

        private RBaseAgree agree;
        /// <summary>
        /// Also notifies AgreeDeActivateDate, since that property reads straight from the wrapped
        /// agreement.
        /// </summary>
        public RBaseAgree Agree {
            get { return agree; }
            set {
                agree = value;
                NotifyPropertyChanged(() => Agree);
                NotifyPropertyChanged(() => AgreeDeActivateDate);
            }
        }
        
        
		[RValidateProperty]
		public DateTime? AgreeSubscriptionDate { 
            get { return Agree.AgreeSubscriptionDate; } 
            set {
                Agree.AgreeSubscriptionDate = value;
                NotifyPropertyChanged(() => AgreeSubscriptionDate);
            }
        }
		[RValidateProperty]
		public DateTime? AgreeActivateDate { 
            get { return Agree.AgreeActivateDate; } 
            set {
                // Skipping an unchanged value keeps SetDefDateEnd from running again, which could
                // otherwise refill the end date.
                if (Agree.AgreeActivateDate != value) {
                    Agree.AgreeActivateDate = value;
                    NotifyPropertyChanged(() => AgreeActivateDate);
                    // The value is already stored, so the check sees the new date. Listeners are
                    // told before SetDefDateEnd recalculates DateFrom_, DateTo_ and the default
                    // end date.
                    if (value != null && onDatesAgreePeriodChanged != null && VirtCheckValue("AgreeActivateDate", value).ContainsOnlyWarnings)
                    {
                        onDatesAgreePeriodChanged(this);
                    }
                    SetDefDateEnd();
                }
            }
        }
        
		public RProductOption BankProductOption { get; set; }
      
		public static readonly DependencyProperty BankProductOptionProperty;
        
		bool isSetFromProductOption = false;
        public bool IsSetFromProductOption {
            get {
				return isSetFromProductOption;
			}
			set {
				isSetFromProductOption = value;
				RaisePropertyChanged(()=> IsSetFromProductOption);
			}
         
		}
        
		/// <summary>
		/// Cache of the allowed terms. Outside the product-option branch it is built only while
		/// still null, so changing the signing date later does not rebuild it unless the setter is
		/// used.
		/// </summary>
		List<INamedValue> lst_MultiplePeriod;

		public List<INamedValue> MultiplePeriod
		{
			get
			{
				double checkDec;
				// When the product option carries a numeric AgreeTerm, its possible values win
				// over the product's own settings. In that case the list is rebuilt on every read
				// and the cache is bypassed.
				if (BankProductOption != null && BankProductOption["AgreeTerm"] != null && !BankProductOption["AgreeTerm"].IsEmpty 
                    && double.TryParse(((INamedValue)BankProductOption["AgreeTerm"]).Value.ToString(), out checkDec))
				{
					//Был выбран продукт с ограничениями - получаем срок из ProductOption, если есть
					lst_MultiplePeriod = new List<INamedValue>();
					lst_MultiplePeriod = ((IHavePossibleValues)BankProductOption["AgreeTerm"]).PossibleValues.ToList();
					return lst_MultiplePeriod;
				}

				if (Agree != null && Agree.BankProduct != null && lst_MultiplePeriod == null)
				{
					//Срок  - выбор из list-а (значения параметров заранее вбиты в продукт)
					if (Agree.BankProduct.ContractTerm == RContractTerms.Кратный)
					{
						lst_MultiplePeriod = new List<INamedValue>();
						var StartPeriod = Agree.BankProduct.MinimalPeriodOfAgree;
						var EndPeriod = Agree.BankProduct.MaximalPeriodOfAgree;
						var Addti_day = Agree.BankProduct.AdditionDaysForPeriod;
						var multiple = Agree.BankProduct.MultiplicityOfChangesAgreePeriod;

						// If the multiplicity count is zero or the signing date is missing, the
						// result stays an empty list rather than null, so callers that count
						// entries still work.
						if (multiple != null && multiple.PeriodUnitCount > 0)
						{
                            if (Agree.AgreeSubscriptionDate != null)
                            {
                                // The periods are counted from the signing date. The allowed end
                                // range in SetDefDateEnd is counted from the start date instead.
                                lst_MultiplePeriod = GetMultiplePeriod(Agree.AgreeSubscriptionDate.Value, StartPeriod.PeriodUnitCount, EndPeriod.PeriodUnitCount, EndPeriod.PeriodUnitTypeID, Addti_day);
								
                                RaisePropertyChanged(() => MultiplePeriod);
							}
						}
					}
					else if (Agree.BankProduct.ContractTerm == RContractTerms.LimitedListValues)
					{
						// GetAgreeTermsList returns null when the product has no AgreeTerms value,
						// and then this getter returns null.
						lst_MultiplePeriod = new List<INamedValue>();
						lst_MultiplePeriod = GetAgreeTermsList(Agree.BankProduct);
						RaisePropertyChanged(() => MultiplePeriod);
					}
				}
				return lst_MultiplePeriod;
			}

			set
			{
				lst_MultiplePeriod = value;
				RaisePropertyChanged(() => MultiplePeriod);
			}
		}

        INamedValue selectedMultiplePeriod;
		/// <summary>
		/// Choosing a term sets the end date by adding that term to the start date. The start date
		/// must have a value for either branch.
		/// </summary>
		public INamedValue SelectedMultiplePeriod
		{
			get
			{
				return selectedMultiplePeriod;
			}
			set
			{
				selectedMultiplePeriod = value;

                if (Agree.BankProduct != null)
                {
                    if (Agree.BankProduct.ContractTerm == RContractTerms.LimitedListValues)
                    {
                        // Limited-list entries hold two parts split by '^'. The first part is
                        // passed where the unit type goes and the second is the count, as in the
                        // multiple-term branch below.
                        string[] str_Span = value.Value.ToString().Split('^');
                        decimal i = Convert.ToDecimal(str_Span[1]);
                        string s = str_Span[0];
                        var serv = new CreditAddDisService(Agree.AgreeActivateDate.Value, i, s, 0, 0);
                        serv.Execute();
                        AgreeDeActivateDate = serv.Date;
                    }
                    else if (Agree.BankProduct.ContractTerm == RContractTerms.Кратный)
                    {
                        // For multiple terms the entry value is the count itself, and the unit
                        // comes from the product's multiplicity settings.
                        decimal i = (Decimal)value.Value;
                        string s = Agree.BankProduct.MultiplicityOfChangesAgreePeriod.PeriodUnitTypeID;
                        var serv = new CreditAddDisService(Agree.AgreeActivateDate.Value, i, s, 0, 0);
                        serv.Execute();
                        AgreeDeActivateDate = serv.Date;
                    }
                }
				RaisePropertyChanged(() => SelectedMultiplePeriod);
			}
		}

		/// <summary>
		/// Lower and upper bounds of the allowed end date, filled in only by the multiple-term
		/// branch of SetDefDateEnd. A bound whose period count is not positive keeps whatever value
		/// it had before.
		/// </summary>
		public DateTime? dateFrom;
		public DateTime? DateFrom_
		{
			get
			{
				return dateFrom;
			}
			protected set
			{
				dateFrom = value;
				RaisePropertyChanged(()=>DateFrom_);
			}
		}
		public DateTime? dateTo;

		public DateTime? DateTo_
		{
			get
			{
				return dateTo;
			}
			protected set
			{
				dateTo = value;
				RaisePropertyChanged(()=>DateTo_);

			}
		}

		public Visibility stepVisibility = Visibility.Collapsed;
		public Visibility StepVisibility
		{
			get
			{
				return stepVisibility;
			}
			set
			{
				stepVisibility = value;
				RaisePropertyChanged(() => StepVisibility);
			}
		}

        public Visibility RKOEndDateVisibility { get; set; }

        public bool isEnabledAgreeDeActivateDate;
        /// <summary>
        /// The stored flag is combined with IsEditableMode, so in view mode the end date can't be
        /// edited whatever SetDefDateEnd set.
        /// </summary>
        public bool IsEnabledAgreeDeActivateDate
        {
			get
			{
				return isEnabledAgreeDeActivateDate && IsEditableMode;
			}
			set
			{
				isEnabledAgreeDeActivateDate = value;
				NotifyPropertyChanged(() => IsEnabledAgreeDeActivateDate);
			}
         
		}
      
		public Visibility addSpecisVisibility;
        /// <summary>
        /// Always collapsed in view mode, so the manual range dialog can only be opened while
        /// editing.
        /// </summary>
        public Visibility AddSpecisVisibility {
			get {
				if (!IsEditableMode)
					return Visibility.Collapsed;
				else
					return addSpecisVisibility;
			}
			set {
				addSpecisVisibility = value;
				NotifyPropertyChanged(() => AddSpecisVisibility);
			}
         
		}
       
		[RValidateProperty]
		public DateTime? AgreeDeActivateDate
        {
            get { return Agree == null ? null : Agree.AgreeDeActivateDate; } 
            set
            {
                if (Agree != null)
                {
                    // Worked out before CheckWorkDay writes the new value. A null value never
                    // counts as a change, so clearing the date raises no event.
                    bool changed = (Agree.AgreeDeActivateDate != value) && value != null;

                    CheckWorkDay(value);

                    NotifyPropertyChanged(() => AgreeDeActivateDate);
                    // Validation uses the requested value, not the working-day date CheckWorkDay
                    // may have stored.
                    if (onDatesAgreePeriodChanged != null)
                    {
                        if (changed && VirtCheckValue("AgreeDeActivateDate", value).ContainsOnlyWarnings)
                        {
                            onDatesAgreePeriodChanged(this);
                        }
                    }
                }
            }
        }


		public DateTime? concreteTermDay;
		/// <summary>
		/// Computed lazily for Date-term products and kept once it is non-null. A later start-date
		/// change does not recompute it, because the start year feeds into the result only on the
		/// first read.
		/// </summary>
		public DateTime? ConcreteTermDay
		{
			get
			{
				if (concreteTermDay == null)
				{
					// For any other term this stays null. The Date branch of SetDefDateEnd reads
					// .Value on it.
					if (Agree != null && Agree.BankProduct != null && Agree.BankProduct.ContractTerm == RContractTerms.Date)
					{
						concreteTermDay = GetAgreeTerms(Agree.BankProduct);
						NotifyPropertyChanged(()=> AgreeDeActivateDate);
					}
				}
				return concreteTermDay;
			}

		}

        string endPeriodInfo;
        public string EndPeriodInfo { 
            get {
				return endPeriodInfo;
			}
			set {
				endPeriodInfo = value;
				NotifyPropertyChanged(()=> EndPeriodInfo);
			}
         
		}

        public bool? isWorkDay;
        public bool? IsWorkDay
        {
            get
            {
                return isWorkDay;
            }
            set
            {
                isWorkDay = value;
                NotifyPropertyChanged(() => IsWorkDay);
            }

        }

        public String dayTypeMsg;
        public String DayTypeMsg
        {
            get
            {
                return dayTypeMsg;
            }
            set
            {
                dayTypeMsg = value;
                NotifyPropertyChanged(() => DayTypeMsg);
            }
        }

        /// <summary>
        /// Cleared after the first correction, or for an existing agreement that already has an end
        /// date. After that, non-working dates are reported but no longer moved.
        /// </summary>
        bool needCorrectDateExp = true;
        /// <summary>
        /// Lazily loaded setting; null means not read yet.
        /// </summary>
        bool? correctDateExp = null;
        //Проверяет, нужно ли коректировать дату, если она не фиксированная
        private bool CorrectDateExp
        {
            get
            {
                // Correction is on unless the user collection has a CORRECT_DATE_EXP entry named
                // "N". The answer is read once and then cached for this object.
                if (correctDateExp == null)
                {
                    var collection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CMNSDefinitions_497);

                    var item = collection.Where(i => i.StringID == "CORRECT_DATE_EXP" && i.Name == "N");

                    correctDateExp = !item.Any();
                }

                return (correctDateExp == null) ? true : (bool)correctDateExp;
            }
        }

        /// <summary>
        /// Starts from the base class errors and adds the period rules. Callers only check whether
        /// the result holds just warnings.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var result = base.VirtCheckValue(propName, propValue);
            DateTime? newAgreeDeActivateDate = propValue as DateTime?;
            switch (propName)
            {
                // The signing and start cases compare the current property values and ignore
                // propValue. The setters store the new value before checking, so the results still
                // reflect it.
                case "AgreeSubscriptionDate":
                    if (AgreeSubscriptionDate == null)
                        result.Add(new RError("TEXT", "Не задана дата заключения договора"));
                    else if (AgreeActivateDate < AgreeSubscriptionDate)
                        result.Add(new RError("TEXT", "Дата заключения договора не может быть больше даты начала действия договора"));

                    break;
                case "AgreeActivateDate": 
                    if (AgreeActivateDate == null)
                        result.Add(new RError("TEXT", "Не задана дата начала действия договора"));
                    else if (AgreeActivateDate < AgreeSubscriptionDate)
                        result.Add(new RError("TEXT", "Дата начала действия договора не может быть меньше даты заключения договора"));

                    break;
                // End-date rules depend on the product term. With no agreement or no product, only
                // the base class checks apply.
                case "AgreeDeActivateDate":
                    if (Agree != null && Agree.BankProduct != null)
                    {
                        switch (Agree.BankProduct.ContractTerm)
                        {
                            case RContractTerms.NotLimited:
                                if (newAgreeDeActivateDate != null)
                                    result.Add(new RError("TEXT", "Договор бессрочный, дата окончания действия договора не должна задаваться"));
                                break;
                            case RContractTerms.Date:
                                // For a Date term, the end date must equal the date worked out
                                // from the product, which may itself be null.
                                if (ConcreteTermDay != newAgreeDeActivateDate)
                                    result.Add(new RError("TEXT", "Дата окончания действия договора не удовлетворяет календарной дате окончания (по банковскому продукту)"));
                                break;
                            case RContractTerms.ByMain:
                                // For ByMain, the end date must match the base agreement's end
                                // date. This is only checked when the agreement has a base
                                // agreement.
                                IDependentAgree _this = Agree as IDependentAgree;
                                if (_this != null && _this.BaseAgree != null)
                                {
                                    if (_this.BaseAgree.AgreeDeActivateDate != newAgreeDeActivateDate)
                                        result.Add(new RError("TEXT", "Дата закрытия отличается от даты закрытия основного договора"));
                                }
                                break;
                            case RContractTerms.Кратный:
                                // Comparisons between nullable dates are false when either side is
                                // null. So a missing bound, or a null end date, passes the range
                                // checks.
                                if (newAgreeDeActivateDate < DateFrom_)
                                    result.Add(new RError("TEXT", "Срок действия договора меньше допустимого"));
                                else if (newAgreeDeActivateDate > DateTo_)
                                    result.Add(new RError("TEXT", "Срок действия договора больше допустимого"));
                                // The database function returns the number of multiplicity steps
                                // the date matches, or a negative value when it matches none.
                                // GetMultiplePeriodByDate also gives -1 when no row or a null
                                // comes back.
                                if (Agree.BankProduct.MultiplicityOfChangesAgreePeriod.PeriodUnitCount > 0)
                                {
                                    decimal rez = GetMultiplePeriodByDate(newAgreeDeActivateDate, Agree.AgreeSubscriptionDate,
                                        Agree.BankProduct.MinimalPeriodOfAgree.PeriodUnitCount, Agree.BankProduct.MaximalPeriodOfAgree.PeriodUnitCount, Agree.BankProduct.MinimalPeriodOfAgree.PeriodUnitTypeID,
                                        Agree.BankProduct.AdditionDaysForPeriod, Agree.BankProduct.MultiplicityOfChangesAgreePeriod.PeriodUnitCount,
                                        Agree.BankProduct.MultiplicityOfChangesAgreePeriod.PeriodUnitTypeID, Agree.BankProduct.DateAlignment ? 1 : 0);
                                    if (rez < 0) { result.Add(new RError("TEXT", "Дата окончания действия договора не удовлетворяет условию кратности срока договора")); }
                                    else
                                    {
                                        // Writing the field and raising the change marks the
                                        // matching term in the list without running the
                                        // SelectedMultiplePeriod setter, which would recompute the
                                        // end date.
                                        selectedMultiplePeriod = MultiplePeriod.Find(i => (Decimal)i.Value == rez);
                                        RaisePropertyChanged(() => SelectedMultiplePeriod);
                                    }
                                }

                                break;
                            case RContractTerms.LimitedListValues:

                                bool isCorrectDate = false;

                                // Each allowed term is turned into an end date from the start
                                // date. The proposed date passes if it equals any of them, and an
                                // empty list always fails.
                                foreach (var mp in MultiplePeriod)
                                {

                                    string[] str_Span = mp.Value.ToString().Split('^');
                                    decimal i = Convert.ToDecimal(str_Span[1]);
                                    string s = str_Span[0];
                                    var serv = new CreditAddDisService(Agree.AgreeActivateDate.Value, i, s, 0, 0);
                                    serv.Execute();

                                    if (newAgreeDeActivateDate == serv.Date)
                                    {
                                        isCorrectDate = true;
                                        break;
                                    }
                                }

                                if (!isCorrectDate)
                                    result.Add(new RError("TEXT", "Дата окончания действия договора не удовлетворяет списку допустимых сроков договора по банковскому продукту"));

                                break;
                        }
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Reads the product's AgreeTerms attribute and keeps only the possible values whose value
        /// string is listed in the attribute's chosen List&lt;string&gt;. Returns null when the
        /// attribute is unset or empty.
        /// </summary>
        private List<INamedValue> GetAgreeTermsList(RProductBase product)
        {
            IType type = RTypePull.GetTypeDeclaration((decimal)product.TypeID);
            IAttribute attr = type.AllAttributes.FindBySystemName(AttributeSystemName.AgreeTerms);
            IAttributeValue value;
            if (product.TryGetValue(attr, out value) && !value.IsEmpty)
            {
                INamedValueCollection _collection = ((IHavePossibleValues)value).PossibleValues;
                return _collection.Where(i => ((List<string>)((INamedValue)value).Value).Any(x => i.Value.ToString() == x.ToString())).ToList();
            }
            return (null);
        }

		/// <summary>
		/// Calls the AGREE.GetMultiplePeriod table function and turns each row into a value from
		/// the first column and a name from the second. Rows with a null in either column are
		/// skipped. The multiplicity count and unit come from the product, not from the parameters.
		/// </summary>
		private List<INamedValue> GetMultiplePeriod(DateTime datefrom, decimal startPeriod, decimal endPeriod, string periodUnitTypeID, decimal additionalDays)
		{
			var commandText = "select * from table (cast (AGREE.GetMultiplePeriod(:p_Date,:p_StartPeriod,:p_EndPeriod,:p_PeriodType,:p_AddDay,:p_Multiple,:p_MultiplePeriod, :p_FLAG) AS MULTIPLE_PERIOD_T))";

			var command = new RBaseCommand(commandText);
			command.Parameters.Add("p_Date", datefrom);
			command.Parameters.Add("p_StartPeriod", startPeriod);
			command.Parameters.Add("p_EndPeriod", endPeriod);
			command.Parameters.Add("p_PeriodType", periodUnitTypeID);
			command.Parameters.Add("p_AddDay", additionalDays);
			command.Parameters.Add("p_Multiple", Agree.BankProduct.MultiplicityOfChangesAgreePeriod.PeriodUnitCount);
			command.Parameters.Add("p_MultiplePeriod", Agree.BankProduct.MultiplicityOfChangesAgreePeriod.PeriodUnitTypeID);
			command.Parameters.Add("p_FLAG", 0);

			List<INamedValue> list = new List<INamedValue>();
			using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
			using (var dr = provider.ExecuteReader(command.SQL, command.Parameters))
			{
				while (dr.Read())
				{
					if (dr[0] != DBNull.Value && dr[1] != DBNull.Value)
					{
						list.Add(new NamedValue(Convert.ToDecimal(dr[0]), Convert.ToString(dr[1])));
					}
				}
			}
            return list;
		}

        /// <summary>
        /// Calls the scalar AGREE.GetMultiplePeriodByDate function for one date. The flag is 1 when
        /// the product aligns dates and 0 otherwise.
        /// </summary>
        private decimal GetMultiplePeriodByDate(DateTime? checkedDate, DateTime? startDate, decimal startPeriod, decimal endPeriod, string periodUnitTypeID,
                                                          decimal additionalDays, decimal multiple, string multipleType, decimal flag)
        {

            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                var command = new RBaseCommand("select AGREE.GetMultiplePeriodByDate(:p_dtCheckedDate,:p_dtCurrentDate,:p_nStartPeriod,:p_nEndPeriod,:p_sPeriodType,:p_nAddDays,:p_nMultiple,:p_sMultipleType,:p_nFLAG) from dual");
                command.Parameters.Add("p_dtCheckedDate", checkedDate);
                command.Parameters.Add("p_dtCurrentDate", startDate);
                command.Parameters.Add("p_nStartPeriod", startPeriod);
                command.Parameters.Add("p_nEndPeriod", endPeriod);
                command.Parameters.Add("p_sPeriodType", periodUnitTypeID);
                command.Parameters.Add("p_nAddDays", additionalDays);
                command.Parameters.Add("p_nMultiple", multiple);
                command.Parameters.Add("p_sMultipleType", multipleType);
                command.Parameters.Add("p_nFLAG", flag);

                using (var dr = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    if (dr.Read() && dr[0] != DBNull.Value)
                    {
                        return Convert.ToDecimal(dr[0]);
                    }
                }
            }
            // Also reached when the function returns no row or a null. The caller treats any
            // negative result as a failed multiplicity check.
            return (-1);
        }


		/// <summary>
		/// The attribute holds a day and month as four digits. The start year is appended and the
		/// text parsed as ddMMyyyy, then moved one year on if it falls before the start date. For
		/// example, "0101" with a start in May gives the 1st of January, which is earlier, so the
		/// next year's 1st of January is returned.
		/// </summary>
		private DateTime? GetAgreeTerms(RProductBase product)
		{
			IType type = RTypePull.GetTypeDeclaration((decimal)product.TypeID);
			IAttribute attr = type.AllAttributes.FindByINCD(24);
			IAttributeValue value;
			if (product.TryGetValue(attr, out value) && !value.IsEmpty)
			{
                // Needs a start date. A value that is not exactly four ddMM digits makes
                // ParseExact throw.
                string strDate = ((INamedValue)value).Value.ToString() + AgreeActivateDate.Value.Year;

				var dateTime = DateTime.ParseExact(strDate, "ddMMyyyy", CultureInfo.InvariantCulture);
            
				if (dateTime < AgreeActivateDate) {
					dateTime = dateTime.AddYears(1);
				}
				return (DateTime?)dateTime;
			}
			return null;
		}

		/// <summary>
		/// Does nothing without an agreement, a product or a start date. Besides setting the end
		/// date, it fills EndPeriodInfo and the edit and visibility flags that the view binds to.
		/// </summary>
		public void SetDefDateEnd()
		{
			if (Agree != null && Agree.BankProduct != null)
			{
                if (AgreeActivateDate != null)
                {
                    // Writes Кратный into the product's own ContractTerm. Everything that later
                    // reads this product sees the multiple-term rules, including VirtCheckValue
                    // and the MultiplePeriod getter.
                    if (BankProductOption != null && BankProductOption["AgreeTerm"] != null && !BankProductOption["AgreeTerm"].IsEmpty)
                        Agree.BankProduct.ContractTerm = RContractTerms.Кратный;
                    
					switch (Agree.BankProduct.ContractTerm)
					{
						case RContractTerms.ByMain:
							IDependentAgree _this = Agree as IDependentAgree;
							if (_this != null && _this.BaseAgree != null)
							{
								if (_this.BaseAgree.AgreeDeActivateDate != null)
                                {
                                    // Only new agreements get the base agreement's end date, and
                                    // only when the product allows auto-fill. The text describing
                                    // the date is set in either case.
                                    if (!Agree.BankProduct.IsNotAutoFillExpirationDate && Agree.New)
                                    {
                                        AgreeDeActivateDate = _this.BaseAgree.AgreeDeActivateDate;
                                    }

									EndPeriodInfo = "Дата завершения определяется по дате завершения базового договора: " + _this.BaseAgree.AgreeDeActivateDate.Value.ToShortDateString();
								}
							}
							break;
						case RContractTerms.Кратный:
							{
								// Reading MultiplePeriod here may build and cache the list, and
								// the step list is shown only when the list has entries.
								IsEnabledAgreeDeActivateDate = true;
								AddSpecisVisibility = Visibility.Visible;

								if (MultiplePeriod.Count > 0)
									StepVisibility = Visibility.Visible;
								RTypicalAgreePeriod from = Agree.BankProduct.MinimalPeriodOfAgree;
								RTypicalAgreePeriod to = Agree.BankProduct.MaximalPeriodOfAgree;
								decimal additionalDays = Agree.BankProduct.AdditionDaysForPeriod;
								// For these two categories, a planned tranche with a number of
								// periods sets its own range instead of the product's. It runs
								// from 1 to that number of the tranche's period units, plus the
								// tranche's additional days.
								if (Agree.BankProduct.TypicalAgreeCategoryID == 15 || Agree.BankProduct.TypicalAgreeCategoryID == 26)
								{
									var _lineTransh = Agree as RCreditTranshLineAgreeBase;
									if (_lineTransh != null && _lineTransh.b_transhIsPlaned)
									{
										if (_lineTransh.TrushForCreditLine.PeriodsNumberOfActionDaterange != null)
										{
											from = new RTypicalAgreePeriod(_lineTransh.TrushForCreditLine.PeriodsTypeOfActionDaterange, 1);
											to = new RTypicalAgreePeriod(_lineTransh.TrushForCreditLine.PeriodsTypeOfActionDaterange, (decimal)_lineTransh.TrushForCreditLine.PeriodsNumberOfActionDaterange);
											additionalDays = (decimal)_lineTransh.TrushForCreditLine.AdditionalDaysCount;
										}
									}
								}

								// Both bounds are counted from the start date. The product's
								// DateAlignment chooses which of two alignment codes is passed.
								if (from != null && from.PeriodUnitCount > 0)
								{
									var fromRow = new CreditAddDisService(AgreeActivateDate.Value, from.PeriodUnitCount, from.PeriodUnitTypeID, additionalDays, 0, AgreeActivateDate.Value, Agree.BankProduct.DateAlignment ? "1M0" : "1D0");
									fromRow.Execute();
									DateFrom_ = fromRow.Date;
								}
								if (to != null && to.PeriodUnitCount > 0)
								{
									var toRow = new CreditAddDisService(AgreeActivateDate.Value, to.PeriodUnitCount, to.PeriodUnitTypeID, additionalDays, 0, AgreeActivateDate.Value, Agree.BankProduct.DateAlignment ? "1M0" : "1D0");
									toRow.Execute();
									DateTo_ = toRow.Date;
								}
								// A dependent agreement can't end after its base agreement, so the
								// upper bound is capped at the base end date.
								var _this2 = Agree as IDependentAgree;
								if (_this2 != null && _this2.BaseAgree != null)
								{
									if (_this2.BaseAgree.AgreeDeActivateDate != null)
									{
										if (DateTo_ > _this2.BaseAgree.AgreeDeActivateDate)
											DateTo_ = _this2.BaseAgree.AgreeDeActivateDate;
									}
								}

                                // A new agreement defaults to the earliest allowed end, and
                                // CheckWorkDay may move it to a working day.
                                if (!Agree.BankProduct.IsNotAutoFillExpirationDate && Agree.New)
                                {
                                    AgreeDeActivateDate = DateFrom_;
                                }
                                
								// Without either bound the product sets no range, so there is nothing to show.
								if (DateFrom_ == null && DateTo_ == null)
									EndPeriodInfo = null;
								else if (DateFrom_ == null)
									EndPeriodInfo = "Допустимый срок окончания действия: до " + DateTo_.Value.ToShortDateString();
								else if (DateTo_ == null)
									EndPeriodInfo = "Допустимый срок окончания действия: после " + DateFrom_.Value.ToShortDateString();
								else if (DateTo_ == DateFrom_)
									EndPeriodInfo = "Допустимый срок окончания действия: " + DateFrom_.Value.ToShortDateString();
								else
									EndPeriodInfo = "Допустимый срок окончания действия: c " + DateFrom_.Value.ToShortDateString() + " до " + DateTo_.Value.ToShortDateString();
								break;
							}
						case RContractTerms.LimitedListValues:
							// For a limited list, the manual range dialog is hidden. Choosing the
							// first term for a new agreement goes through the setter, which
							// computes and stores the end date.
							if (MultiplePeriod.Count > 0)
							{
								AddSpecisVisibility = Visibility.Collapsed;
								StepVisibility = Visibility.Visible;

                                if (!Agree.BankProduct.IsNotAutoFillExpirationDate && Agree.New)
                                {
                                    SelectedMultiplePeriod = MultiplePeriod[0];
                                }
                            }
                            break;
						case RContractTerms.Date:
							{
								IsEnabledAgreeDeActivateDate = false;
								AddSpecisVisibility = Visibility.Collapsed;

                                // Unlike the other branches, this fills the end date only while it
                                // is empty. It ignores the product's no-auto-fill setting.
                                if (AgreeDeActivateDate == null && Agree.New)
                                {
                                    AgreeDeActivateDate = ConcreteTermDay;
                                }

                                EndPeriodInfo = "Допустимая дата окончания действия: " + ConcreteTermDay.Value.ToShortDateString();
								break;
							}
						case RContractTerms.NotLimited:
							IsEnabledAgreeDeActivateDate = false;
							AddSpecisVisibility = Visibility.Collapsed;
							EndPeriodInfo = "Договор является бессрочным";
							break;
						case RContractTerms.None:
							break;
					}

                    // An existing agreement's stored end date is only classified as a working day
                    // or not. Clearing needCorrectDateExp first stops CheckWorkDay from moving it.
                    if (!Agree.New)
                    {
                        if (AgreeDeActivateDate != null)
                        {
                            needCorrectDateExp = false;
                            CheckWorkDay(AgreeDeActivateDate);
                        }
                    }

                }
            }
        }
        
        private ICommand _AddSpecislCommand;
        /// <summary>
        /// Created once and then reused for every later binding.
        /// </summary>
        public ICommand AddSpecislCommand
        {
            get
            {
                if (_AddSpecislCommand == null)
                    _AddSpecislCommand = new RDelegateCommand(() => pr_AddSpecisl());
                return _AddSpecislCommand;

            }
        }

        /// <summary>
        /// Opens the date-range dialog. If it is accepted, sets the end date to the start date plus
        /// the entered days, then months, then years. The order matters at month ends, because
        /// AddMonths falls back to the last day of a shorter month. The result goes through the
        /// AgreeDeActivateDate setter, so the working-day check and the events apply.
        /// </summary>
        private void pr_AddSpecisl()
        {
            QUARATOR.Agree.DALDAVEL.Agree.AgreeEditView.SetDateRange v = new QUARATOR.Agree.DALDAVEL.Agree.AgreeEditView.SetDateRange();
            if (v.ShowDialog() ?? false)
            {
                if (Agree.AgreeActivateDate != null)
                {
                    var FromDate = Agree.AgreeActivateDate.Value;
                    FromDate = FromDate.AddDays((double)v.DaysCount);
                    FromDate = FromDate.AddMonths(v.MonthesCount);
                    FromDate = FromDate.AddYears(v.YearsCount);
                    AgreeDeActivateDate = FromDate;
                }
            }

        }

        /// <summary>
        /// Finds a calendar from the department, then its parent department, then a fixed calendar
        /// object. It sets IsWorkDay and DayTypeMsg and stores the date, possibly moved. IsWorkDay
        /// is true for a working day, false when a non-working day is kept, and null when the date
        /// was moved or the move failed.
        /// </summary>
        private void CheckWorkDay(DateTime? verifiableDate)
        {
            if (verifiableDate != null)
            {
                #region Проверка является ли дата рабочим днем

                RCalendar workCalendar = (REnvironment.Current.Department as RDepartment).WorkDaysCalendar;
                if (workCalendar == null || workCalendar == RCalendar.Empty)
                {
                    //Если в отделения календарь не определен, то смотрим календарь у родительского отделения
                    workCalendar = (REnvironment.Current.Department as RDepartment).ParentWorkDaysCalendar;
                }

                if (workCalendar == null || workCalendar == RCalendar.Empty)
                {
                    //Если в родительском отделении не определен календарь, то ходим в базовый СДОК - оттуда берём вкалендарь
                    workCalendar = RBusinessObjectFactory.Current.GetObject<RCalendar>(14m);
                }

                if (workCalendar != null && workCalendar != RCalendar.Empty)
                {
                    if (workCalendar.IsWorkDay((DateTime)verifiableDate))
                    {
                        IsWorkDay = true;
                        DayTypeMsg = "рабочий день";
                    }
                    else
                    {

                        // A non-working date is moved to the next working day at most once per
                        // object, and only when the setting allows it.
                        if ((needCorrectDateExp) && CorrectDateExp)
                        {
                            try
                            {
                                // Cleared before the lookup, so a failing lookup also uses up the
                                // single correction.
                                needCorrectDateExp = false;

                                verifiableDate = RCalendar.GetNextWorkDate((DateTime)verifiableDate, workCalendar.ID, 1);
                                IsWorkDay = null;
                                DayTypeMsg = "ближайший рабочий день";
                            }
                            catch (Exception)
                            {
                                // If the lookup throws, the original date is kept and the message
                                // reports the day as undetermined.
                                IsWorkDay = null;
                                DayTypeMsg = "неопределённый день";
                            }
                        }
                        else
                        {
                            IsWorkDay = false;
                            DayTypeMsg = "нерабочий день";
                        }
                    }
                }

                #endregion
            }
            // Runs in every case, including a null date or no calendar found, so the agreement
            // always receives the value that was passed in or the corrected one.
            this.Agree.AgreeDeActivateDate = verifiableDate; 
        }
    }
}
