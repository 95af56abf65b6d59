/*
 * A card program record whose properties are mapped to stored columns by RSavedProperty
 * attributes, with the class attribute naming the procedure that loads it. Every getter calls
 * CheckLoad before returning its field. Every setter stores the value, notifies for the property
 * itself and then raises a second notification named "Changed". ID is also declared as the input
 * parameter of the load, so it is the key a load is run with. RCardProgramCollectionPull keeps the
 * loaded set of programs, and RPaymentSystem groups them by PaymentSystem.
 */
using System;
using System.Data;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using System.Linq.Expressions;

namespace QUARATOR.Card.Model.Implementation
{
    [RLoadProcedureAttribute("rcard_net.CardProgram_GetCRS", ThisOnly = true)]
    [RSavedProcedureAttribute("DUMMY", ThisOnly = true)]
    [RDeleteProcedureAttribute("DUMMY", ThisOnly = true)]
    public class RCardProgramm : RBaseObject, ICardProgram 
    {

        #region ICardProgram Members

        /// <summary>
        /// Backing field for ID; no property with this field's name exists.
        /// </summary>
        private string processingClass;
        /// <summary>
        /// The first mapping ties ID to a column; the second binds it as an input string parameter
        /// of the load procedure, which makes ID the load key.
        /// </summary>
        [RSavedProperty("B73ESH9")]
        [RSavedProperty("p_sESH9", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.String)]
        public string ID
        {
            get
            {
                // As in every getter of this class, CheckLoad runs before the field is read.
                CheckLoad();
                return processingClass;
            }
            set
            {
                processingClass = value;
                NotifyPropertyChanged(() => ID);
                // Besides the property's own notification, each setter raises "Changed", so one
                // listener on that name hears about an edit to any field of the record.
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal procCenterId;
        [RSavedProperty("B73PCID", "ProcCenterId")]
        public decimal ProcCenterId
        {
            get
            {
                CheckLoad();
                return procCenterId;
            }
            set
            {
                procCenterId = value;
                NotifyPropertyChanged(() => ProcCenterId);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// RCardProgramCollectionPull and RPaymentSystem group and filter programs by this value.
        /// </summary>
        private string paymentSystem;
        [RSavedProperty("B73PSFL", "PaymentSystemFlag")]
        public string PaymentSystem
        {
            get
            {
                CheckLoad();
                return paymentSystem;
            }
            set
            {
                paymentSystem = value;
                NotifyPropertyChanged(() => PaymentSystem);
                NotifyPropertyChanged("Changed");
            }
        }

        private string procClassDescript;
        [RSavedProperty("B73PSDS", "ProcClassDescript")]
        public string ProcClassDescript
        {
            get
            {
                CheckLoad();
                return procClassDescript;
            }
            set
            {
                procClassDescript = value;
                NotifyPropertyChanged(() => ProcClassDescript);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal currCode;
        [RSavedProperty("B73CURC", "CurrCode")]
        public decimal CurrCode
        {
            get
            {
                CheckLoad();
                return currCode;
            }
            set
            {
                currCode = value;
                NotifyPropertyChanged(() => CurrCode);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Held as a decimal, the same type the column mapping uses, not as a date type.
        /// </summary>
        private decimal archDate;
        [RSavedProperty("B73_ARH", "ArchDate")]
        public decimal ArchDate
        {
            get
            {
                CheckLoad();
                return archDate;
            }
            set
            {
                archDate = value;
                NotifyPropertyChanged(() => ArchDate);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal amountTrMax;
        [RSavedProperty("B73ATMX", "AmountTrMax")]
        public decimal AmountTrMax
        {
            get
            {
                CheckLoad();
                return amountTrMax;
            }
            set
            {
                amountTrMax = value;
                NotifyPropertyChanged(() => AmountTrMax);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal amountExponentMax;
        [RSavedProperty("B73AEMX", "AmountExponentMax")]
        public decimal AmountExponentMax
        {
            get
            {
                CheckLoad();
                return amountExponentMax;
            }
            set
            {
                amountExponentMax = value;
                NotifyPropertyChanged(() => AmountExponentMax);
                NotifyPropertyChanged("Changed");
            }
        }

        private string servTimeCondition;
        [RSavedProperty("B73STMC", "ServTimeCondition")]
        public string ServTimeCondition
        {
            get
            {
                CheckLoad();
                return servTimeCondition;
            }
            set
            {
                servTimeCondition = value;
                NotifyPropertyChanged(() => ServTimeCondition);
                NotifyPropertyChanged("Changed");
            }
        }

        #endregion

        #region  Constructor      
        /// <summary>
        /// Leaves the New flag as the base class sets it.
        /// </summary>
        public RCardProgramm() {
        }

        /// <summary>
        /// Passes the new-or-existing choice straight to the base.
        /// </summary>
        public RCardProgramm(bool isNew)
            : base(isNew)
        {
        }

        /// <summary>
        /// Writes the backing field directly, so no notifications fire, and marks the object New;
        /// later property reads still go through CheckLoad.
        /// </summary>
        public RCardProgramm(string Id)
        {

            processingClass = Id;
            New = true;
        }
        #endregion
    }
}
