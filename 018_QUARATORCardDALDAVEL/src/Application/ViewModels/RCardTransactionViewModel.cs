/*
 * Wraps one card transaction business object, fetched by id and loaded, and exposes its fields as
 * bindable properties for an editable phase view. The constructor gets the object from the
 * environment's business object factory, flags it as not new, loads it, and then picks the view
 * model's edit mode from the requested mode of work and, for mode 3, from the loaded SCDE value.
 * Every property setter writes straight into FinancialMessage and then raises a change
 * notification. The property name for that notification comes from a lambda expression, so
 * renaming a property also renames its notification. The view model keeps almost no state of its
 * own: reads and writes all go to the shared business object, so any other holder of that object
 * sees the same values.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Card;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Calls the base class's SetEditMode and RaisePropertyChanged. The constructor requires an
    /// activity, a mode-of-work code and the transaction id, and it passes the activity to the
    /// base.
    /// </summary>
    internal class RCardTransactionViewModel : RBaseEditablePhaseViewModel
    {
        #region Properties

        #region RTTransaction Properties

        /// <summary>
        /// The wrapped business object. It can be replaced only inside this class, and only the
        /// constructor assigns it. The constructor rethrows any failure, and a null result from the
        /// factory fails at the New assignment or at Load. So any instance that finishes
        /// constructing holds a loaded object here, which every property below dereferences.
        /// </summary>
        public ICardTransaction FinancialMessage { get; private set; }

        /// <summary>
        /// Pattern shared by every settable property below: the getter returns the business
        /// object's field directly, with no cached copy. The setter stores the value first and then
        /// raises the notification, so a listener that re-reads the property on notification sees
        /// the new value.
        /// </summary>
        public decimal MBID
        {
            get
            {
                return FinancialMessage.MBID;
            }

            set
            {
                FinancialMessage.MBID = value;
                // There is no equality check before notifying, so assigning the value the property
                // already holds still raises a change event.
                RaisePropertyChanged(() => MBID);
            }


        }

        /// <summary>
        /// Nullable field. Assigning null stores null in the business object unchanged, and the
        /// change is still raised.
        /// </summary>
        public decimal? BTCH
        {
            get
            {
                return FinancialMessage.BTCH;
            }

            set
            {
                FinancialMessage.BTCH = value;
                RaisePropertyChanged(() => BTCH);
            }

        }

        public decimal BMSN
        {
            get
            {
                return FinancialMessage.BMSN;
            }

            set
            {
                FinancialMessage.BMSN = value;
                RaisePropertyChanged(() => BMSN);
            }

        }

        /// <summary>
        /// Value-type field, so the getter never returns null. A default of 0 cannot be told apart
        /// from a stored 0 at this level.
        /// </summary>
        public int P011
        {
            get
            {
                return FinancialMessage.P011;
            }

            set
            {
                FinancialMessage.P011 = value;
                RaisePropertyChanged(() => P011);
            }
        }

        /// <summary>
        /// Nullable date passed through as is. Nothing here clamps it, converts its kind or checks
        /// it against the other date properties.
        /// </summary>
        public DateTime? P012
        {
            get
            {
                return FinancialMessage.P012;
            }

            set
            {
                FinancialMessage.P012 = value;
                RaisePropertyChanged(() => P012);
            }
        }

        public decimal P032
        {
            get
            {
                return FinancialMessage.P032;
            }

            set
            {
                FinancialMessage.P032 = value;
                RaisePropertyChanged(() => P032);
            }
        }

        public int MTID
        {
            get
            {
                return FinancialMessage.MTID;
            }

            set
            {
                FinancialMessage.MTID = value;
                RaisePropertyChanged(() => MTID);
            }

        }

        /// <summary>
        /// String field stored without trimming or length checks. Null and empty strings both reach
        /// the business object as given.
        /// </summary>
        public String P002
        {
            get
            {
                return FinancialMessage.P002;
            }

            set
            {
                FinancialMessage.P002 = value;
                RaisePropertyChanged(() => P002);
            }

        }

        public decimal? P013
        {
            get
            {
                return FinancialMessage.P013;
            }

            set
            {
                FinancialMessage.P013 = value;
                RaisePropertyChanged(() => P013);
            }

        }

        public decimal? P014
        {
            get
            {
                return FinancialMessage.P014;
            }

            set
            {
                FinancialMessage.P014 = value;
                RaisePropertyChanged(() => P014);
            }
        }

        public int P024
        {
            get
            {
                return FinancialMessage.P024;
            }

            set
            {
                FinancialMessage.P024 = value;
                RaisePropertyChanged(() => P024);
            }
        }

        public decimal? P003
        {
            get
            {
                return FinancialMessage.P003;
            }

            set
            {
                FinancialMessage.P003 = value;
                RaisePropertyChanged(() => P003);
            }
        }

        /// <summary>
        /// Returns the business object's sum reference itself. Changing members of the returned
        /// ISum in place does not pass through this setter, so no notification is raised from here
        /// for such edits.
        /// </summary>
        public QUARATOR.Business.Money.ISum TransactionSum
        {
            get
            {
                return FinancialMessage.TransactionSum;
            }

            set
            {
                FinancialMessage.TransactionSum = value;
                RaisePropertyChanged(() => TransactionSum);
            }
        }

        /// <summary>
        /// Replacing the sum here swaps the reference held by the business object. The notification
        /// covers only this property, not TransactionSum.
        /// </summary>
        public QUARATOR.Business.Money.ISum SubmissionTransactionSum
        {
            get
            {
                return FinancialMessage.SubmissionTransactionSum;
            }

            set
            {
                FinancialMessage.SubmissionTransactionSum = value;
                RaisePropertyChanged(() => SubmissionTransactionSum);
            }
        }

        public string ESH9
        {
            get
            {
                return FinancialMessage.ESH9;
            }

            set
            {
                FinancialMessage.ESH9 = value;
                RaisePropertyChanged(() => ESH9);
            }


        }

        public decimal? FTPN
        {
            get
            {
                return FinancialMessage.FTPN;
            }

            set
            {
                FinancialMessage.FTPN = value;
                RaisePropertyChanged(() => FTPN);
            }


        }

        public decimal P009
        {
            get
            {
                return FinancialMessage.P009;
            }

            set
            {
                FinancialMessage.P009 = value;
                RaisePropertyChanged(() => P009);
            }

        }

        public DateTime? P016
        {
            get
            {
                return FinancialMessage.P016;
            }

            set
            {
                FinancialMessage.P016 = value;
                RaisePropertyChanged(() => P016);
            }
        }

        public String P031
        {
            get
            {
                return FinancialMessage.P031;
            }

            set
            {
                FinancialMessage.P031 = value;
                RaisePropertyChanged(() => P031);
            }

        }

        public DateTime? P017
        {
            get
            {
                return FinancialMessage.P017;
            }

            set
            {
                FinancialMessage.P017 = value;
                RaisePropertyChanged(() => P017);
            }
        }

        public int? P026
        {
            get
            {
                return FinancialMessage.P026;
            }

            set
            {
                FinancialMessage.P026 = value;
                RaisePropertyChanged(() => P026);
            }

        }

        public String P037
        {
            get
            {
                return FinancialMessage.P037;
            }

            set
            {
                FinancialMessage.P037 = value;
                RaisePropertyChanged(() => P037);
            }

        }

        public String P038
        {
            get
            {
                return FinancialMessage.P038;
            }

            set
            {
                FinancialMessage.P038 = value;
                RaisePropertyChanged(() => P038);
            }

        }

        public String P043
        {
            get
            {
                return FinancialMessage.P043;
            }

            set
            {
                FinancialMessage.P043 = value;
                RaisePropertyChanged(() => P043);

            }

        }

        public String P022
        {
            get
            {
                return FinancialMessage.P022;
            }

            set
            {
                FinancialMessage.P022 = value;
                RaisePropertyChanged(() => P022);
            }

        }

        public String P041
        {
            get
            {
                return FinancialMessage.P041;
            }

            set
            {
                FinancialMessage.P041 = value;
                RaisePropertyChanged(() => P041);
            }

        }

        public decimal? IIDC
        {
            get
            {
                return FinancialMessage.IIDC;
            }

            set
            {
                FinancialMessage.IIDC = value;
                RaisePropertyChanged(() => IIDC);
            }

        }

        /// <summary>
        /// Currency object reference. Setting it notifies only CCRC. Sum properties such as
        /// TransactionSum that may carry their own currency are not refreshed by this setter.
        /// </summary>
        public QUARATOR.Business.Money.ICurrency CCRC
        {
            get
            {
                return FinancialMessage.CCRC;
            }

            set
            {
                FinancialMessage.CCRC = value;
                RaisePropertyChanged(() => CCRC);
            }

        }

        public String TRNT
        {
            get
            {
                return FinancialMessage.TRNT;
            }

            set
            {
                FinancialMessage.TRNT = value;
                RaisePropertyChanged(() => TRNT);
            }

        }

        /// <summary>
        /// The constructor reads this value after Load when the mode of work is 3, to choose
        /// between Reversal and View. Setting it later raises a change but does not re-run that
        /// choice.
        /// </summary>
        public decimal SCDE
        {
            get
            {
                return FinancialMessage.SCDE;
            }

            set
            {
                FinancialMessage.SCDE = value;
                RaisePropertyChanged(() => SCDE);
            }

        }

        public String P042
        {
            get
            {
                return FinancialMessage.P042;
            }

            set
            {
                FinancialMessage.P042 = value;
                RaisePropertyChanged(() => P042);
            }

        }

        public decimal P023
        {
            get
            {
                return FinancialMessage.P023;
            }

            set
            {
                FinancialMessage.P023 = value;
                RaisePropertyChanged(() => P023);
            }

        }

        /// <summary>
        /// Another ISum pass-through. The same in-place mutation caveat as TransactionSum applies.
        /// </summary>
        public QUARATOR.Business.Money.ISum CRFE
        {
            get
            {
                return FinancialMessage.CRFE;
            }

            set
            {
                FinancialMessage.CRFE = value;
                RaisePropertyChanged(() => CRFE);
            }

        }

        public QUARATOR.Business.Money.ISum TMFA
        {
            get
            {
                return FinancialMessage.TMFA;
            }

            set
            {
                FinancialMessage.TMFA = value;
                RaisePropertyChanged(() => TMFA);
            }

        }

        public QUARATOR.Business.Money.ISum TCCA
        {
            get
            {
                return FinancialMessage.TCCA;
            }

            set
            {
                FinancialMessage.TCCA = value;
                RaisePropertyChanged(() => TCCA);
            }

        }

        /// <summary>
        /// Nullable int. Null is a stored state distinct from 0.
        /// </summary>
        public int? TPRF
        {
            get
            {
                return FinancialMessage.TPRF;
            }

            set
            {
                FinancialMessage.TPRF = value;
                RaisePropertyChanged(() => TPRF);
            }

        }

        public decimal? OPRI
        {
            get
            {
                return FinancialMessage.OPRI;
            }

            set
            {
                FinancialMessage.OPRI = value;
                RaisePropertyChanged(() => OPRI);
            }
        }

        public decimal? BMTP
        {
            get
            {
                return FinancialMessage.BMTP;
            }

            set
            {
                FinancialMessage.BMTP = value;
                RaisePropertyChanged(() => BMTP);
            }
        }

        public String ERRS
        {
            get
            {
                return FinancialMessage.ERRS;
            }

            set
            {
                FinancialMessage.ERRS = value;
                RaisePropertyChanged(() => ERRS);
            }
        }

        /// <summary>
        /// Nullable decimal pass-through with the same null handling as the other nullable fields.
        /// </summary>
        public decimal? ABIN
        {
            get
            {
                return FinancialMessage.ABIN;
            }

            set
            {
                FinancialMessage.ABIN = value;
                RaisePropertyChanged(() => ABIN);
            }
        }

        /// <summary>
        /// The one property without a setter, so bindings can only read it. It is virtual, so a
        /// derived view model may override how the value is obtained. The base version returns the
        /// business object's field.
        /// </summary>
        public virtual decimal? OPID
        {
            get
            {
                return FinancialMessage.OPID;
            }
        }

        /// <summary>
        /// Nullable date pass-through. Like every date here, it is not kept consistent with the
        /// other dates by this class.
        /// </summary>
        public DateTime? PRCD
        {
            get
            {
                return FinancialMessage.PRCD;
            }

            set
            {
                FinancialMessage.PRCD = value;
                RaisePropertyChanged(() => PRCD);
            }
        }

        public QUARATOR.Business.Money.ISum COTA
        {
            get
            {
                return FinancialMessage.COTA;
            }

            set
            {
                FinancialMessage.COTA = value;
                RaisePropertyChanged(() => COTA);
            }
        }

        /// <summary>
        /// Non-nullable decimal pass-through.
        /// </summary>
        public decimal AMTI
        {
            get
            {
                return FinancialMessage.AMTI;
            }

            set
            {
                FinancialMessage.AMTI = value;
                RaisePropertyChanged(() => AMTI);
            }
        }
        public String P123
        {
            get
            {
                return FinancialMessage.P123;
            }

            set
            {
                FinancialMessage.P123 = value;
                RaisePropertyChanged(() => P123);
            }
        }
        public DateTime? FPDT
        {
            get
            {
                return FinancialMessage.FPDT;
            }

            set
            {
                FinancialMessage.FPDT = value;
                RaisePropertyChanged(() => FPDT);
            }
        }

        public QUARATOR.Business.Money.ISum P006
        {
            get
            {
                return FinancialMessage.P006;
            }

            set
            {
                FinancialMessage.P006 = value;
                RaisePropertyChanged(() => P006);
            }
        }
        public decimal? TRDI
        {
            get
            {
                return FinancialMessage.TRDI;
            }

            set
            {
                FinancialMessage.TRDI = value;
                RaisePropertyChanged(() => TRDI);
            }
        }

        public decimal? AGID
        {
            get
            {
                return FinancialMessage.AGID;
            }

            set
            {
                FinancialMessage.AGID = value;
                RaisePropertyChanged(() => AGID);
            }
        }

        /// <summary>
        /// Country object reference. Setting ICON does not touch ACON, even though both have the
        /// same type.
        /// </summary>
        public QUARATOR.Business.Address.ICountry ICON
        {
            get
            {
                return FinancialMessage.ICON;
            }

            set
            {
                FinancialMessage.ICON = value;
                RaisePropertyChanged(() => ICON);
            }
        }

        /// <summary>
        /// Changing ACON raises only its own notification, separate from ICON.
        /// </summary>
        public QUARATOR.Business.Address.ICountry ACON
        {
            get
            {
                return FinancialMessage.ACON;
            }

            set
            {
                FinancialMessage.ACON = value;
                RaisePropertyChanged(() => ACON);
            }
        }

        public String SH06
        {
            get
            {
                return FinancialMessage.SH06;
            }

            set
            {
                FinancialMessage.SH06 = value;
                RaisePropertyChanged(() => SH06);
            }
        }
        public String ADCI
        {
            get
            {
                return FinancialMessage.ADCI;
            }

            set
            {
                FinancialMessage.ADCI = value;
                RaisePropertyChanged(() => ADCI);
            }
        }

        /// <summary>
        /// Nullable decimal pass-through.
        /// </summary>
        public decimal? OP32
        {
            get
            {
                return FinancialMessage.OP32;
            }

            set
            {
                FinancialMessage.OP32 = value;
                RaisePropertyChanged(() => OP32);
            }
        }

        /// <summary>
        /// ISum pass-through. Bindings that show values inside the sum refresh only when the whole
        /// reference is replaced here.
        /// </summary>
        public QUARATOR.Business.Money.ISum P054
        {
            get
            {
                return FinancialMessage.P054;
            }

            set
            {
                FinancialMessage.P054 = value;
                RaisePropertyChanged(() => P054);
            }
        }

        private decimal? nILVC;

        /// <summary>
        /// The only property with an RSavedProperty attribute. Its getter and setter still go
        /// through FinancialMessage like the others, not through the field declared just above.
        /// </summary>
        [RSavedProperty("s01ilvc", "p_nILVC")]
        public decimal? ILVC
        {
            get
            {
                return FinancialMessage.ILVC;
            }

            set
            {
                FinancialMessage.ILVC = value;
                RaisePropertyChanged(() => ILVC);
            }
        }

        /// <summary>
        /// String pass-through with no validation in this class.
        /// </summary>
        public String ECSL
        {
            get
            {
                return FinancialMessage.ECSL;
            }

            set
            {
                FinancialMessage.ECSL = value;
                RaisePropertyChanged(() => ECSL);
            }
        }

        public String INFO
        {
            get
            {
                return FinancialMessage.INFO;
            }

            set
            {
                FinancialMessage.INFO = value;
                RaisePropertyChanged(() => INFO);
            }
        }

        /// <summary>
        /// String pass-through.
        /// </summary>
        public String P063
        {
            get
            {
                return FinancialMessage.P063;
            }

            set
            {
                FinancialMessage.P063 = value;
                RaisePropertyChanged(() => P063);
            }
        }
        public String TRMT
        {
            get
            {
                return FinancialMessage.TRMT;
            }

            set
            {
                FinancialMessage.TRMT = value;
                RaisePropertyChanged(() => TRMT);
            }
        }
        /// <summary>
        /// Last field pass-through, non-nullable decimal.
        /// </summary>
        public decimal PRFL
        {
            get
            {
                return FinancialMessage.PRFL;
            }

            set
            {
                FinancialMessage.PRFL = value;
                RaisePropertyChanged(() => PRFL);
            }
        }
        #endregion


        #endregion


        #region Constructor

        /// <summary>
        /// modeOfWork arrives as a decimal and is converted with decimal.ToInt32, which truncates
        /// toward zero. For example, 1.7 becomes 1, which gives Edit, and 3.9 becomes 3, which
        /// gives the SCDE-based choice. A value outside the int range makes ToInt32 throw an
        /// OverflowException, which the catch blocks rethrow. s01Id is used only as the key for the
        /// factory lookup.
        /// </summary>
        public RCardTransactionViewModel(IActivity activity, decimal modeOfWork, decimal s01Id)
            : base(activity)
        {
            // Both catch blocks rethrow every exception from loading and mode selection, so a
            // failure in the factory or Load reaches the caller instead of leaving FinancialMessage
            // null or partly loaded with the edit mode unset.
            try
            {
                // The factory returns the business object for this id. The Load call below, not
                // this lookup, fills its fields.
                FinancialMessage = REnvironment.Current.BusinessObjectFactory.GetObject<ICardTransaction>(s01Id);

                // Set before Load so the object is already flagged as not new when it loads.
                FinancialMessage.New = false;
                // Must run before the switch, because case 3 decides on the loaded SCDE value.
                FinancialMessage.Load();

                // Only codes 0, 1, 3 and 4 have their own branches. Code 2, negatives and every
                // other value fall to the default and open in Edit mode.
                switch (decimal.ToInt32(modeOfWork))
                {
                    case 0:
                        // Code 0 opens the transaction for viewing only.
                        SetEditMode(ViewModelEditMode.View);
                        break;
                    case 1:
                        SetEditMode(ViewModelEditMode.Edit);
                        break;
                    case 3:
                        // Reversal is offered only when the loaded SCDE is below 2. For example,
                        // SCDE 0, 1 or 1.5 gives Reversal, while 2 or 5 gives View, so the same
                        // mode code can open either way depending on the record.
                        SetEditMode(FinancialMessage.SCDE < 2 ? ViewModelEditMode.Reversal : ViewModelEditMode.View);
                        break;
                    case 4:
                        // Code 4 selects Copy mode. Note that New was still set to false above.
                        SetEditMode(ViewModelEditMode.Copy);
                        break;
                    default:
                        // Unlisted codes open the record editable rather than failing.
                        SetEditMode(ViewModelEditMode.Edit);
                        break;
                }

                // Raised after loading and after the mode is set, so views bound to the whole
                // object refresh once. The individual field properties are not raised one by one
                // here.
                RaisePropertyChanged(() => FinancialMessage);
            }
            catch (RGeneralException)
            {
                // A plain throw with no operand keeps the original stack trace. The
                // RGeneralException clause comes first because C# requires a more specific catch
                // to precede the general Exception one.
                throw;
            }
            catch (Exception)
            {
                throw;
            }

        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The base implementation does nothing. A derived view model overrides it to save its own
        /// data through the provided IRSaveProvider. Without an override, calling it has no effect.
        /// </summary>
        protected virtual void OnSaveCardTransaction(IRSaveProvider pConnection)
        { }

        #endregion
    }
}
