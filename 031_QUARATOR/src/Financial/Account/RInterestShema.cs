/*
 * Represents one T40 row, an interest scheme, as an editable object with the same load and save
 * pattern as RInterestMethod. VirtLoad(IRSaveProvider) fetches the row by ID,
 * VirtLoad(IDataRecord) copies its columns into properties, and VirtSave hands the object to
 * SaveInterestShemaAdapter. It differs in two ways: it reads the ID back after saving, and it
 * links to an RInterestMethod through InterestMetodCode. The InterestMethod property builds that
 * object on demand from the code, and its setter writes the code back. Getters call CheckLoad
 * first, and setters raise a notification for the property and for "Changed".
 */
using System;
using System.Linq;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Financial.Account
{
    /// <summary>
    /// Loading and saving are supplied by the VirtLoad and VirtSave overrides in this class.
    /// </summary>
    [RSavedProcedure("Dummy")]
    [RLoadProcedure("Dummy")]
    public class RInterestShema : QUARATOR.Business.TypeManager.Report.RBaseViewObject
    {
        /// <summary>
        /// Leaves ID, New and _IsLoad as the base class sets them; the two-argument constructor
        /// sets all three.
        /// </summary>
        public RInterestShema()
        {
        }

        /// <summary>
        /// _IsLoad follows IsNew, so a new scheme starts flagged as loaded, while an existing one
        /// is left for CheckLoad.
        /// </summary>
        public RInterestShema(decimal ID, bool IsNew)
        {
            this.ID = ID;
            this.New = IsNew;
            _IsLoad = IsNew;
        }

        /// <summary>
        /// Selects all T40 columns for the row whose T40INSC equals the bound ID.
        /// </summary>
        private static string sSQL =
            @"Select * from T40 where T40INSC=:ID";

        /// <summary>
        /// Reads at most one row and passes it to Load. When the query returns nothing, it throws a
        /// plain Exception naming the ID. The reader is disposed either way.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            RBaseCommand BaseCommand = new RBaseCommand(sSQL);
            BaseCommand.Parameters.Add("ID", this.ID);

            using (IDataReader R = pConnection.ExecuteReader(BaseCommand.SQL, BaseCommand.Parameters))
            {
                if (R.Read())
                    Load(R);
                else
                    throw new Exception(string.Format("Ошибка загрузки  {0}", this.ID));
            }
        }

        /// <summary>
        /// The adapter is built from the current values each time a save runs.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            var service = new SaveInterestShemaAdapter(this);
            service.Execute(pConnection);

            // Copies the ID the adapter holds after Execute back into this object. An ID set by
            // the save call then becomes the scheme's ID for later loads.
            this.ID = service.ID;
        }
        /// <summary>
        /// Backing fields; Name is kept in the base class instead.
        /// </summary>
        private decimal currCode;
        /// <summary>
        /// _interestMetodCode is the saved link to a T41 row, and _interestMethod is its cached
        /// object, which the InterestMethod getter fills from the code.
        /// </summary>
        private decimal _interestMetodCode;
        private RInterestMethod _interestMethod;
        private string balanceTermUnitOfTimeMeasure;
        private decimal baseRateType;
        private decimal agreementID;
        private decimal balanceTermDefinitionMethod;
        private string interestPeriodUnitOfTimeMeasure;
        private string shortInterestPeriodUnitOfTimeMeasure;
        private decimal fileID;
        private decimal sourceID;
        private decimal baseRateUsingType;
        private string interestPeriodShortBenchmark;
        private decimal bankingAccomodationCategory;
        private decimal annualSwitchInterestRate;
        private decimal mSInterestRate;
        private string interestRateSelectionSum;

        /// <summary>
        /// Shares its storage with base.Name; the getter still calls CheckLoad first.
        /// </summary>
        [RSavedPropertyAttribute("", "Name")]
        public string Name
        {
            get
            {
                this.CheckLoad();
                return base.Name;
            }
            set
            {
                base.Name = value;
                this.NotifyPropertyChanged(() => this.Name);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "CurrCode")]
        public decimal CurrCode
        {
            get
            {
                this.CheckLoad();
                return this.currCode;
            }
            set
            {
                this.currCode = value;
                this.NotifyPropertyChanged(() => this.CurrCode);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Holds the key of the linked interest method. Zero means there is none, because the
        /// InterestMethod getter then returns null.
        /// </summary>
        [RSavedPropertyAttribute("", "InterestMetodCode")]
        public decimal InterestMetodCode
        {
            get
            {
                this.CheckLoad();
                return this._interestMetodCode;
            }
            set
            {
                this._interestMetodCode = value;
                this.NotifyPropertyChanged(() => this.InterestMetodCode);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Not marked with RSavedPropertyAttribute; only InterestMetodCode carries the link into
        /// saving.
        /// </summary>
        public RInterestMethod InterestMethod
        {
            get
            {
                // Creates the method only when none is cached and the code is nonzero. Example:
                // with code 7 and an empty cache, the first read builds RInterestMethod(7, false),
                // an object whose own VirtLoad would query T41 where T41INMC = 7, and later reads
                // return that same instance. With code 0 the result is null.
                if (this._interestMethod == null && InterestMetodCode != 0)
                {
                    // IsNew is false here, so the created object starts with _IsLoad false.
                    this._interestMethod = new RInterestMethod(InterestMetodCode, false);
                }
                return this._interestMethod;
            }
            set
            {
                // value must not be null, since its ID is read at once. The code is written to the
                // backing field directly, and only InterestMetodCode is notified, not "Changed".
                this._interestMethod = value;
                this._interestMetodCode = _interestMethod.ID;
                this.NotifyPropertyChanged(() => this.InterestMetodCode);
            }
        }

        /// <summary>
        /// From here on, each string and decimal property follows one pattern: the getter calls
        /// CheckLoad, and the setter stores the value and raises two notifications.
        /// </summary>
        [RSavedPropertyAttribute("", "BalanceTermUnitOfTimeMeasure")]
        public string BalanceTermUnitOfTimeMeasure
        {
            get
            {
                this.CheckLoad();
                return this.balanceTermUnitOfTimeMeasure;
            }
            set
            {
                this.balanceTermUnitOfTimeMeasure = value;
                this.NotifyPropertyChanged(() => this.BalanceTermUnitOfTimeMeasure);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "BaseRateType")]
        public decimal BaseRateType
        {
            get
            {
                this.CheckLoad();
                return this.baseRateType;
            }
            set
            {
                this.baseRateType = value;
                this.NotifyPropertyChanged(() => this.BaseRateType);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// AgreementID, FileID and SourceID are kept as plain decimals; unlike InterestMetodCode,
        /// nothing here resolves them to objects.
        /// </summary>
        [RSavedPropertyAttribute("", "AgreementID")]
        public decimal AgreementID
        {
            get
            {
                this.CheckLoad();
                return this.agreementID;
            }
            set
            {
                this.agreementID = value;
                this.NotifyPropertyChanged(() => this.AgreementID);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "BalanceTermDefinitionMethod")]
        public decimal BalanceTermDefinitionMethod
        {
            get
            {
                this.CheckLoad();
                return this.balanceTermDefinitionMethod;
            }
            set
            {
                this.balanceTermDefinitionMethod = value;
                this.NotifyPropertyChanged(() => this.BalanceTermDefinitionMethod);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Loaded from T40IPUM as text.
        /// </summary>
        [RSavedPropertyAttribute("", "InterestPeriodUnitOfTimeMeasure")]
        public string InterestPeriodUnitOfTimeMeasure
        {
            get
            {
                this.CheckLoad();
                return this.interestPeriodUnitOfTimeMeasure;
            }
            set
            {
                this.interestPeriodUnitOfTimeMeasure = value;
                this.NotifyPropertyChanged(() => this.InterestPeriodUnitOfTimeMeasure);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "ShortInterestPeriodUnitOfTimeMeasure")]
        public string ShortInterestPeriodUnitOfTimeMeasure
        {
            get
            {
                this.CheckLoad();
                return this.shortInterestPeriodUnitOfTimeMeasure;
            }
            set
            {
                this.shortInterestPeriodUnitOfTimeMeasure = value;
                this.NotifyPropertyChanged(() => this.ShortInterestPeriodUnitOfTimeMeasure);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Loaded from T40FRID through Convert.ToDecimal.
        /// </summary>
        [RSavedPropertyAttribute("", "FileID")]
        public decimal FileID
        {
            get
            {
                this.CheckLoad();
                return this.fileID;
            }
            set
            {
                this.fileID = value;
                this.NotifyPropertyChanged(() => this.FileID);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "SourceID")]
        public decimal SourceID
        {
            get
            {
                this.CheckLoad();
                return this.sourceID;
            }
            set
            {
                this.sourceID = value;
                this.NotifyPropertyChanged(() => this.SourceID);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "BaseRateUsingType")]
        public decimal BaseRateUsingType
        {
            get
            {
                this.CheckLoad();
                return this.baseRateUsingType;
            }
            set
            {
                this.baseRateUsingType = value;
                this.NotifyPropertyChanged(() => this.BaseRateUsingType);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "InterestPeriodShortBenchmark")]
        public string InterestPeriodShortBenchmark
        {
            get
            {
                this.CheckLoad();
                return this.interestPeriodShortBenchmark;
            }
            set
            {
                this.interestPeriodShortBenchmark = value;
                this.NotifyPropertyChanged(() => this.InterestPeriodShortBenchmark);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Loaded from T40BACT; zero when the column was null on a new object.
        /// </summary>
        [RSavedPropertyAttribute("", "BankingAccomodationCategory")]
        public decimal BankingAccomodationCategory
        {
            get
            {
                this.CheckLoad();
                return this.bankingAccomodationCategory;
            }
            set
            {
                this.bankingAccomodationCategory = value;
                this.NotifyPropertyChanged(() => this.BankingAccomodationCategory);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "AnnualSwitchInterestRate")]
        public decimal AnnualSwitchInterestRate
        {
            get
            {
                this.CheckLoad();
                return this.annualSwitchInterestRate;
            }
            set
            {
                this.annualSwitchInterestRate = value;
                this.NotifyPropertyChanged(() => this.AnnualSwitchInterestRate);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "MSInterestRate")]
        public decimal MSInterestRate
        {
            get
            {
                this.CheckLoad();
                return this.mSInterestRate;
            }
            set
            {
                this.mSInterestRate = value;
                this.NotifyPropertyChanged(() => this.MSInterestRate);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Last text property, loaded from T40IRSS.
        /// </summary>
        [RSavedPropertyAttribute("", "InterestRateSelectionSum")]
        public string InterestRateSelectionSum
        {
            get
            {
                this.CheckLoad();
                return this.interestRateSelectionSum;
            }
            set
            {
                this.interestRateSelectionSum = value;
                this.NotifyPropertyChanged(() => this.InterestRateSelectionSum);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Copies each T40 column into its property through the setter and skips DBNull, so the
        /// property keeps its earlier value. For example, a null T40AGID leaves AgreementID at 0 on
        /// a new object.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            object obj;
            obj = row["T40INSC"];
            if (obj != DBNull.Value)
            {
                // The stored key replaces the ID given to the constructor.
                this.ID = Convert.ToDecimal(obj);
            }
            obj = row["T40INSD"];
            if (obj != DBNull.Value)
            {
                // Name comes from T40INSD; this class has no separate description field.
                this.Name = obj.ToString();
            }
            obj = row["T40ISCC"];
            if (obj != DBNull.Value)
            {
                this.CurrCode = Convert.ToDecimal(obj);
            }
            obj = row["T40INMC"];
            if (obj != DBNull.Value)
            {
                // Sets only the link key. _interestMethod is not built here, so no T41 object is
                // created during this load.
                this.InterestMetodCode = Convert.ToDecimal(obj);
            }
            obj = row["T40BTUM"];
            if (obj != DBNull.Value)
            {
                this.BalanceTermUnitOfTimeMeasure = obj.ToString();
            }
            obj = row["T40BRTP"];
            if (obj != DBNull.Value)
            {
                this.BaseRateType = Convert.ToDecimal(obj);
            }
            obj = row["T40AGID"];
            if (obj != DBNull.Value)
            {
                this.AgreementID = Convert.ToDecimal(obj);
            }
            obj = row["T40BTDM"];
            if (obj != DBNull.Value)
            {
                this.BalanceTermDefinitionMethod = Convert.ToDecimal(obj);
            }
            obj = row["T40IPUM"];
            if (obj != DBNull.Value)
            {
                this.InterestPeriodUnitOfTimeMeasure = obj.ToString();
            }
            obj = row["T40SPUM"];
            if (obj != DBNull.Value)
            {
                this.ShortInterestPeriodUnitOfTimeMeasure = obj.ToString();
            }
            obj = row["T40FRID"];
            if (obj != DBNull.Value)
            {
                this.FileID = Convert.ToDecimal(obj);
            }
            obj = row["T40SOID"];
            if (obj != DBNull.Value)
            {
                this.SourceID = Convert.ToDecimal(obj);
            }
            obj = row["T40BRUT"];
            if (obj != DBNull.Value)
            {
                this.BaseRateUsingType = Convert.ToDecimal(obj);
            }
            obj = row["T40IPSB"];
            if (obj != DBNull.Value)
            {
                this.InterestPeriodShortBenchmark = obj.ToString();
            }
            obj = row["T40BACT"];
            if (obj != DBNull.Value)
            {
                this.BankingAccomodationCategory = Convert.ToDecimal(obj);
            }
            obj = row["T40ASRT"];
            if (obj != DBNull.Value)
            {
                this.AnnualSwitchInterestRate = Convert.ToDecimal(obj);
            }
            obj = row["T40MSRT"];
            if (obj != DBNull.Value)
            {
                this.MSInterestRate = Convert.ToDecimal(obj);
            }
            obj = row["T40IRSS"];
            if (obj != DBNull.Value)
            {
                this.InterestRateSelectionSum = obj.ToString();
            }
            // Called after all columns are copied, so SetDinProp sees the full loaded state.
            this.SavedPropColl.SetDinProp(this);
        }
    }
}
